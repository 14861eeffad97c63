/*
 * Drives the on-screen clan button. Tapping it opens the clan or chat panel, it shows a capped
 * count of unread clan messages, and it signals when a clan quest free play becomes available.
 * Awake subscribes to panel and controller events. Start then calls
 * DetermineIfCheckNextFreePlayTimeShouldRun, which fetches dungeon contribution data and, while
 * the player is in a clan, polls availability every two seconds. The canPlay, lastTime and
 * nextStartTime fields are written by server callbacks and by ClanDungeonPanel's event, and read
 * by the availability check and the click handler. A failed fetch is retried after 60 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ClanButtonScript : MonoBehaviour 
{
	/// <summary>
	/// Invoked with true once when availability begins, and with false when it lapses after having
	/// been signalled as true.
	/// </summary>
	public Action<bool> ClanQuestAvailableStatusChangedDelegate;

	public tk2dUIItem clanButton;
	public tk2dSprite clanButtonSprite;
	public GameObject clanMessagesNumber;
	public TMPro.TextMeshPro clanMessagesNumberText;
	public tk2dSprite clanQuestIcon;
	public bool hasPulsatedClanQuestButton { get; set; }

	private bool canPlay = false;
	/// <summary>
	/// MinValue means "never contributed". ClanQuestFreePlayAvailable then reports free play as
	/// available at once whenever canPlay is true.
	/// </summary>
	private DateTime lastTime = DateTime.MinValue;
	private DateTime nextStartTime;
	/// <summary>
	/// Keeps the flash and the true notification to one per availability window. It is cleared when
	/// availability lapses or polling stops.
	/// </summary>
	private bool hasPlayedFlash = false;
	/// <summary>
	/// Becomes true only after a fetch succeeds and polling starts, so it is still false while the
	/// first request is outstanding.
	/// </summary>
	private bool checkNextFreePlayTimeIsRunning = false;
	private Coroutine fallOffRefreshMessagesCoroutine;

	void Awake()
    {
		clanButton.OnClick += ClanButtonClickedHandler;
		// These event and singleton subscriptions are undone in OnDestroy, so the singletons and
		// the static event stop calling into a destroyed button.
		ClanDungeonPanel.UpdateNextFreePlay += UpdateNextFreePlayHandler;
		Singleton<ClanController>.instance.newMessagesReceivedDelegate += ClanGetMessages_Callback;
		Singleton<ClanController>.instance.clanQuestCompletionMessageReceivedDelegate += UpdateDungeonContributions;

		hasPulsatedClanQuestButton = false;
		checkNextFreePlayTimeIsRunning = false;
	}

	void Start()
    {
		DetermineIfCheckNextFreePlayTimeShouldRun();
	}

	void OnDestroy()
    {
		ClanDungeonPanel.UpdateNextFreePlay -= UpdateNextFreePlayHandler;
		Singleton<ClanController>.instance.newMessagesReceivedDelegate -= ClanGetMessages_Callback;
		Singleton<ClanController>.instance.clanQuestCompletionMessageReceivedDelegate -= UpdateDungeonContributions;
	}

	/// <summary>
	/// With a clan, polling is started unless it already runs. Without one, polling stops and the
	/// icon is reset.
	/// </summary>
	public void DetermineIfCheckNextFreePlayTimeShouldRun()
    {
		if (Singleton<ClanModel>.instance.myClan != null)
		{
			// make sure it's running
			if (!checkNextFreePlayTimeIsRunning)
			{
				StartCheckNextFreePlayTime();
			}
		}
		else
		{
			// make sure it's off
			StopCheckNextFreePlayTime();
		}
	}

	void StartCheckNextFreePlayTime()
    {
		// Cancels any earlier repeat before fetching, so a restart does not leave two polling
		// loops running.
		CancelInvoke("CheckNextFreePlayTime");

		ServerAPI.DungeonContributions((response) =>
		{
			if (response.IsSuccess)
			{
				// Missing keys fall back to false and new DateTime(), which equals
				// DateTime.MinValue. A missing start_time therefore makes free play read as
				// available when canPlay is false.
				canPlay = response.GetValueOrDefault("active", false);
				lastTime = response.GetValueOrDefault("last_time_contributed", new DateTime());
				nextStartTime = response.GetValueOrDefault("start_time", new DateTime());

				// The first check runs immediately, with zero delay, and then every 2 seconds.
				InvokeRepeating("CheckNextFreePlayTime", 0, 2);
				checkNextFreePlayTimeIsRunning = true;
			}
			else
			{
				StartCoroutine(RetryStartCheckNextFreePlayTime());
			}
		});
	}

	IEnumerator RetryStartCheckNextFreePlayTime()
    {
		yield return new WaitForSeconds(60f);

		// Retries only if the player is still in a clan, so leaving during the wait ends the retry
		// chain.
		if (Singleton<ClanModel>.instance.myClan != null)
        {
			StartCheckNextFreePlayTime();
        }
	}

	void StopCheckNextFreePlayTime()
    {
		CancelInvoke("CheckNextFreePlayTime");
		hasPulsatedClanQuestButton = false;
		hasPlayedFlash = false;
		// Restores the normal icon, because FlashClanQuestIcon ends by switching to the
		// quest-available sprite.
		clanButtonSprite.SetSprite("clanIcon");
		checkNextFreePlayTimeIsRunning = false;
	}

	public void HideClanMessagesNumber()
	{
		// Hides the badge only when nothing is unread. Otherwise the badge stays visible.
		if (Singleton<ClanModel>.instance.numberOfNewMessages == 0)
		{
			clanMessagesNumber.SetActive(false);
		}
	}

	void ClanGetMessages_Callback(List<ClanMessage> newClanMessages)
	{
		if (Singleton<ClanModel>.instance.numberOfNewMessages > 0)
		{
			clanMessagesNumber.SetActive(true);
			Singleton<LocalizationModel>.instance.SetFont(clanMessagesNumberText, LocalizationModel.currentLanguage);
			// Caps the shown count at 99. For example, 150 unread messages display as "99".
			clanMessagesNumberText.text = Math.Min(99, Singleton<ClanModel>.instance.numberOfNewMessages).ToString();
		}
		else
		{
			clanMessagesNumber.SetActive(false);
		}
	}

	void ClanButtonClickedHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);

		// Without a clan, a pending kicked alert is shown first and the clan main panel opens from
		// its yes button. With a clan, the cached free-play state is passed to the chat panel.
		if (Singleton<ClanModel>.instance.myClan == null)
		{
			if (Singleton<ClanModel>.instance.shouldShowKickedPanel)
            {
				Singleton<ClanModel>.instance.ShowKickedPanel((PanelScript panelScript) =>
				{ 
					Singleton<PanelModel>.instance.CreateClanMainPanel(); 
				});
            } else
            {
				Singleton<PanelModel>.instance.CreateClanMainPanel();
			}
		}
		else
		{
			Singleton<PanelModel>.instance.CreateClanChatPanel(canPlay, lastTime, nextStartTime);
		}
	}

	/// <summary>
	/// Takes fresh state pushed by ClanDungeonPanel, so the button stays in step without another
	/// server call.
	/// </summary>
	void UpdateNextFreePlayHandler(bool canPlay, DateTime lastTime, DateTime nextStartTime)
	{
		this.canPlay = canPlay;
		this.lastTime = lastTime;
		this.nextStartTime = nextStartTime;
	}

	/// <summary>
	/// Example: canPlay is true, lastTime is 10:00 and clanDungoenBetweenFreePlayTime is 60, so
	/// this returns true from 11:00 UTC. When canPlay is false, it returns true once the current
	/// UTC time reaches nextStartTime.
	/// </summary>
	public bool ClanQuestFreePlayAvailable()
	{
		if (canPlay)
		{
			return (lastTime == DateTime.MinValue || lastTime.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) <= GHTime.currentTimeUTC);
		}
		else
		{
			return (GHTime.currentTimeUTC >= nextStartTime);
		}
	}

	/// <summary>
	/// Runs every 2 seconds through InvokeRepeating. Acting only on changes through hasPlayedFlash,
	/// it flashes and notifies once when availability starts and notifies false once when it ends.
	/// </summary>
	void CheckNextFreePlayTime()
	{
		if (ClanQuestFreePlayAvailable())
		{
			if (!hasPlayedFlash)
			{
				hasPlayedFlash = true;

				StartCoroutine(FlashClanQuestIcon());
				if (ClanQuestAvailableStatusChangedDelegate != null)
				{
					ClanQuestAvailableStatusChangedDelegate(true);
				}
			}
		}
		else
		{
			if (hasPlayedFlash && ClanQuestAvailableStatusChangedDelegate != null)
			{
				ClanQuestAvailableStatusChangedDelegate(false);
			}

			hasPlayedFlash = false;
			clanButtonSprite.SetSprite("clanIcon");
		}
	}

	/// <summary>
	/// Plays five pulses. Each pulse scales the icon to 2x while fading it out over 0.5 s, then
	/// snaps it back and pauses 0.1 s; the last pulse gets no snap-back. This takes about 2.9 s in
	/// all, then the icon hides and the button switches to the quest-available sprite.
	/// </summary>
	IEnumerator FlashClanQuestIcon()
	{
		clanQuestIcon.gameObject.SetActive(true);

        WaitForSeconds waitTime = new WaitForSeconds(0.5f);
        int numberOfTimes = 5;

        for (int i = 1; i <= numberOfTimes; i++)
        {
            GHTool.ScaleTo(clanQuestIcon.gameObject, new Vector3(2f, 2f, 1f), 0.5f, 0f, LeanTweenType.linear, null);
            GHTool.FadeTo(clanQuestIcon.gameObject, new Color(1f, 1f, 1f, 0f), 0.5f, 0f, false, null);

            yield return waitTime;

            if (i != numberOfTimes)
            {
                GHTool.ScaleTo(clanQuestIcon.gameObject, new Vector3(1f, 1f, 1f));
                GHTool.FadeTo(clanQuestIcon.gameObject, new Color(1f, 1f, 1f, 1f));

                yield return new WaitForSeconds(0.1f);
            }
        }

        clanQuestIcon.gameObject.SetActive(false);
		clanButtonSprite.SetSprite("clanIconClanQuestAvailable");
	}

	/// <summary>
	/// Refetches the state after a quest completion message. The next polling tick picks up the
	/// change, and a failed request keeps the old values.
	/// </summary>
	void UpdateDungeonContributions()
	{
		ServerAPI.DungeonContributions(delegate (ServerResponse response)
		{
			if (response.IsSuccess)
			{
				canPlay = response.GetValueOrDefault("active", false);
				lastTime = response.GetValueOrDefault("last_time_contributed", new DateTime());
				nextStartTime = response.GetValueOrDefault("start_time", new DateTime());
			}
		});
	}
}
