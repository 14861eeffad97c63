/*
 * Shows or hides the daily reward button according to DailyRewardModel. StartDailyRewardTimer
 * starts a 15-second poll once: immediately in test mode, otherwise only after the player has
 * prestiged or reached the unlock stage. Each poll moves the button in or out, and tapping it
 * opens the reward panel, whose callback moves the button out.
 */
using UnityEngine;

public class DailyRewardButton : MonoBehaviour
{
    public tk2dUIItem dailyRewardButton;

    bool startedDailyRewardTimer;
    /// <summary>
    /// Nullable so that the first move always runs, because null equals neither true nor false.
    /// </summary>
    bool? buttonMovedIn;


    #region Starting Functions

    void Awake()
    {
        startedDailyRewardTimer = false;

        dailyRewardButton.OnClick += DailyRewardButtonClickHandler;
    }

	public void StartDailyRewardTimer ()
    {
        // Once the poll is running, later calls do nothing. If the unlock check fails, the flag
        // stays false so a later call can try again.
        if (!startedDailyRewardTimer)
        {
            if (GameModel.isTestMode)
            {
                startedDailyRewardTimer = true;
                // The first check runs at once, then every 15 seconds.
                InvokeRepeating("CheckDailyRewardsAvailable", 0, 15);
            }
            else
            {
                if (Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress > 0 || 
                        Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage).progress >= ServerVarsModel.unlockStageDailyRewards)
                {
                    startedDailyRewardTimer = true;
                    InvokeRepeating("CheckDailyRewardsAvailable", 0, 15);
                }
            }
        }
    }

    #endregion


    #region Daily Reward Logic

    void CheckDailyRewardsAvailable()
    {
        DailyRewardState dailyRewardState = Singleton<DailyRewardModel>.instance.GetCollected();

        // A missed day still shows the button, and ERROR hides it just as COLLECTED_TODAY does.
        switch (dailyRewardState)
        {
            case DailyRewardState.CAN_COLLECT_TODAY:
            case DailyRewardState.MISSED_COLLECT_RESET:
                MoveDailyRewardButton(true);
                break;

            case DailyRewardState.COLLECTED_TODAY:
            case DailyRewardState.ERROR:
                MoveDailyRewardButton(false);
                break;
        }
    }

    void DailyRewardButtonClickHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);

        Singleton<PanelModel>.instance.CreateDailyRewardPanel(() =>
            {
                MoveDailyRewardButton(false);
            });
    }

    void MoveDailyRewardButton(bool moveIn)
    {
        if (buttonMovedIn == moveIn)
        {
            return;
        }
        buttonMovedIn = moveIn;

        GHTool.MoveUI(dailyRewardButton.gameObject, moveIn, true);

        // The sound plays only after the game has loaded, so the first placement is silent.
        if (GameController.isGameLoaded)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects, 1.0f);
        }
    }

    #endregion
}
