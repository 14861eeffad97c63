/*
 * Shows a clan crate that is fired from a cannon, idles until tapped, then bursts and drops coins.
 * Awake adds the crate to ClanShipController.cratesOnScreen, asks that controller to collect older
 * crates, places the sprite above the ground and hooks up the tap. LaunchCrate plays the cannon
 * effects and the enter animation, followed by the idle animation. Init records whether a clan
 * member sent the crate and who sent it, which sets the coin amount and the name shown. A tap
 * plays Explode; its start callback drops the coins and its end callback hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrateButtonScript : MonoBehaviour {

    public TouchableButton button;
    public BoxCollider b;
    public LWFSprite lwf;
    public ParticleSystem ps, smokePS, cannonExplodePS;
    public GameObject cannon, EventPS;
    /// <summary>
    /// Stops a second tap from replaying the burst, the sounds and the event progress.
    /// </summary>
    bool opened;
    bool fromClan;
    string userName;

	// Use this for initialization
	void Awake () {
        
        //Information for the game model.
        Singleton<ClanShipController>.instance.cratesOnScreen.Add(this);

        //This collects any previous ones that weren't collected yet.
        Singleton<ClanShipController>.instance.CollectExtraCrates();
        // The offset is added to the ground height, so the crate sits at the same height above the
        // ground wherever the ground is.
        lwf.transform.localPosition = new Vector3(-1.95f, 5.768480f + Singleton<BackgroundModel>.instance.GetGroundPos().y);
        button.OnClick += HandleButtonClick;
    }

    public void LaunchCrate()
    {
        StartCoroutine("SmokePS");
        Singleton<AudioController>.instance.PlaySound(SoundEnum.CrateLaunch, AudioGroupEnum.SoundEffects, 1);
        lwf.PlayAnimation("Enter", LWFAnimationClipType.PlayOnce);
        lwf.QueueAnimation("Idle", LWFAnimationClipType.Loop);
    }

    public void Init(bool fromClan, string userName)
    {
        this.fromClan = fromClan;
        this.userName = userName;
    }

    /// <summary>
    /// Runs as a coroutine so the smoke can start at the cannon muzzle and then, one frame later,
    /// move to ground level beside the crate.
    /// </summary>
    IEnumerator SmokePS()
    {
        smokePS.transform.position = new Vector3(cannon.transform.position.x + 0.7f, cannon.transform.position.y - 0.5f, gameObject.transform.position.z);
        cannonExplodePS.transform.position = new Vector3(cannon.transform.position.x + 0.7f, cannon.transform.position.y - 0.5f, gameObject.transform.position.z);
        cannonExplodePS.Play();
        smokePS.Play();
        // The one-frame wait lets both systems start at the muzzle before the smoke emitter is
        // moved.
        yield return null;
        smokePS.transform.position = new Vector3(1.2f + transform.position.x, Singleton<BackgroundModel>.instance.GetGroundPos().y - 2, gameObject.transform.position.z);
    }

    public void HandleButtonClick()
    {
        if (!opened)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Sparkle, AudioGroupEnum.SoundEffects, 1);
            Singleton<AudioController>.instance.PlaySound(SoundEnum.ClanCrateOpen, AudioGroupEnum.SoundEffects, 1);
            Singleton<AudioController>.instance.PlaySound(SoundEnum.CollectCoin2, AudioGroupEnum.SoundEffects, 1);
            lwf.PlayAnimation("Explode", LWFAnimationClipType.PlayOnce, 0, AnimationStart, AnimationEnd);
            GameObject t = Instantiate(EventPS, new Vector3(0, 0, 0), Quaternion.identity);
            t.transform.position = new Vector3(gameObject.transform.position.x + 2.5f, gameObject.transform.position.y, gameObject.transform.position.z);
            // Each active in-effect global event gets one unit of ClanCratesSentReceived progress
            // for each opened crate.
            foreach(GlobalEventType t1 in Singleton<GlobalEventsModel>.instance.GetActiveInEffectGlobalEvents())
            {
                Singleton<GlobalEventsController>.instance.GlobalEventTaskAddProgress (t1, GlobalEventTaskType.ClanCratesSentReceived, 1.0);
            }
            opened = true;
        }
        // Runs on every tap, opened or not, so a tapped crate always leaves the on-screen list.
        Singleton<ClanShipController>.instance.cratesOnScreen.Remove(this);
    }

    void AnimationStart()
    {
        ps.Play();
        // A crate from the clan drops the small make-it-rain amount and names the sender; any
        // other crate drops the total amount and names the local player.
        if (fromClan)
        {
            Singleton<NotificationModel>.instance.AddCrateNotification(userName, 5f);
            // Coins land 0.8 units below the ground position, shifted right by the collider
            // centre's x.
            CoinsQueue.DropInGame(Singleton<PerkModel>.instance.GetSmallClanMakeItRainAmount(), Singleton<BackgroundModel>.instance.GetGroundPos() - Vector3.up * 0.8f + b.center.x*Vector3.right, 45);
        }
        else
        {
            Singleton<NotificationModel>.instance.AddCrateNotification(Singleton<AccountModel>.instance.displayName, 5f);
            CoinsQueue.DropInGame(Singleton<PerkModel>.instance.GetTotalClanMakeItRainAmount(), Singleton<BackgroundModel>.instance.GetGroundPos() - Vector3.up * 0.8f + b.center.x*Vector3.right, 45);
        }
    }

    void AnimationEnd()
    {
        gameObject.SetActive(false);
    }

    public Crate GetCrateInfo()
    {
        // Packs the two values stored by Init into a new Crate.
        return new Crate(fromClan, userName);
    }
}
