/*
 * Shows a single collectable skill point on the ground and collects it on click. DropItem creates
 * the prefab only when no instance is alive. The instance is kept in a static field that Unity's
 * null check treats as empty again once the object is destroyed. Stage changes shorten the rise,
 * apex and fall sequence so the item lands. A click during Idle syncs server time, then asks
 * PlayerModel to collect, and destroys the item on success. The static serverLock blocks further
 * clicks until one of the three callbacks clears it.
 */
using UnityEngine;

public class SkillPointDroppedItem : MonoBehaviour {
    private static SkillPointDroppedItem instance;

    public SkillPointLWFSprite lwfSprite;
    public TouchableButton touchableButton;
    public tk2dSprite noConnectionIcon;

    /// <summary>
    /// Recomputed on each new drop from the background's ground position.
    /// </summary>
    private static float GROUND_Y = -0.8f;

    public static bool serverLock;

    public static void DropItem(bool doAnimation = true) {
        if (instance == null) {
            float offset = 1.533f;
            // For example, a ground y of 0.7 puts the item at about -0.833.
            GROUND_Y = Singleton<BackgroundModel>.instance.GetGroundPos().y - offset;
            Vector3 pos = new Vector3(-2.75f, GROUND_Y, -19f);

            GameObject panelGO = Instantiate(Resources.Load("Prefabs/SkillPointDropPrefab"), pos, Quaternion.identity) as GameObject;
            instance = panelGO.GetComponent<SkillPointDroppedItem>();
            // Without animation, the item appears already resting in its looped Idle.
            if (doAnimation) {
                instance.lwfSprite.PlayAnimation(SkillPointAnimations.Rise, LWFAnimationClipType.PlayOnce);
                instance.lwfSprite.QueueAnimation(SkillPointAnimations.Apex, LWFAnimationClipType.PlayOnce);
                instance.lwfSprite.QueueAnimation(SkillPointAnimations.Fall, LWFAnimationClipType.PlayOnce);
                instance.lwfSprite.QueueAnimation(SkillPointAnimations.Idle, LWFAnimationClipType.Loop);
            }
            else {
                instance.lwfSprite.PlayAnimation(SkillPointAnimations.Idle, LWFAnimationClipType.Loop);
            }
        }
    }

    private void Awake() {
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
        touchableButton.OnClick += OnClickHandler;
    }

    private void OnDestroy() {
        Singleton<StageLogicController>.instance.ThemeChangedDelegate -= ThemeChangedHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate -= StageChangedHandler;
    }

    private void StageChangedHandler(StageType stageType) {
        // While the item is still rising, the queued Apex is dropped so Fall follows Rise
        // directly. At Apex, Fall starts at once.
        if (lwfSprite.currentAnimation == SkillPointAnimations.Rise) {
            lwfSprite.ClearQueue();
            lwfSprite.QueueAnimation(SkillPointAnimations.Fall , LWFAnimationClipType.PlayOnce);
            lwfSprite.QueueAnimation(SkillPointAnimations.Idle, LWFAnimationClipType.Loop);
        }
        else if (lwfSprite.currentAnimation == SkillPointAnimations.Apex) {
            lwfSprite.PlayAnimation(SkillPointAnimations.Fall, LWFAnimationClipType.PlayOnce);
            lwfSprite.QueueAnimation(SkillPointAnimations.Idle, LWFAnimationClipType.Loop);
        }
    }

    private void ThemeChangedHandler(StageType stageType) {
        if (lwfSprite.currentAnimation == SkillPointAnimations.Rise || lwfSprite.currentAnimation == SkillPointAnimations.Apex) {
            lwfSprite.PlayAnimation(SkillPointAnimations.Fall, LWFAnimationClipType.PlayOnce);
            lwfSprite.QueueAnimation(SkillPointAnimations.Idle, LWFAnimationClipType.Loop);
        }
    }

    private void OnClickHandler() {
        // Clicks during any rise or fall are ignored.
        if (lwfSprite.currentAnimation != SkillPointAnimations.Idle) {
            return;
        }

        if (!serverLock) {
            serverLock = true;

            Singleton<GHTime>.instance.SyncServerTime(true, (time1) => {
                Singleton<PlayerModel>.instance.CollectSkillPoints(() => {
                    serverLock = false;
                    Destroy(gameObject);
                }, (errorCode) => {
                    serverLock = false;
                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", errorCode);
                });
            }, () => {
                // A failed time sync releases the lock and flashes the no-connection icon, leaving
                // the item in place to be clicked again.
                serverLock = false;
                GHTool.Fade(noConnectionIcon.gameObject, Color.white, Color.clear);
            });
        }
    }
}
