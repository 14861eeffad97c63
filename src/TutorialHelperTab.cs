/*
 * Unlocks the helper tab once the player can afford the first helper's upgrade. After that helper
 * is upgraded, it unlocks the remaining menu tabs. It waits for the player-tab tutorial to finish
 * by re-running Init from a completion handler. Activate enables and recolours tab 2, points at
 * it, and on click moves the finger to the first helper's list item and waits for that helper's
 * upgrade. Complete enables tabs 3 to 6 and the black bar background.
 */
using UnityEngine;

public class HelperTabTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.HelperTab; } }
	
	public override void Init()
	{
		base.Init();
		
		// Until the player-tab tutorial is completed, nothing else is set up. The handler removes
		// itself before re-running Init, so each re-run starts with no leftover subscription.
		if (TutorialModel.instance.GetTutorialStatus(TutorialID.PlayerTab) != TutorialStatus.Completed)
		{
			System.Action<TutorialID> tutorialCompleteHandler = null;
			tutorialCompleteHandler = delegate(TutorialID id) {
				if (id == TutorialID.PlayerTab) {
					TutorialModel.instance.TutorialCompleteDelegate -= tutorialCompleteHandler;
					Init();
				}
			};
			TutorialModel.instance.TutorialCompleteDelegate += tutorialCompleteHandler;
			return;
		}
		
		// The trigger is the upgrade cost, for argument 1, of the helper first in unlock order. It
		// is read once here, and the gold handler compares against this captured value rather than
		// re-reading the cost.
		double triggerAmount = HelperModel.instance.GetHelperInfoFromUnlockOrder(0).GetUpgradeCost(1);
		
		if (PlayerModel.instance.gold >= triggerAmount) {
			Activate();
		}
		else {
			System.Action<double> goldChangedHandler = null;
			goldChangedHandler = delegate(double gold) {
				// Checks the model's current gold rather than the event argument. For example,
				// with a cost of 50, the handler stays subscribed at 49 gold and activates at 50.
				if (PlayerModel.instance.gold >= triggerAmount) {
					PlayerModel.instance.GoldChangedDelegate -= goldChangedHandler;
					Activate();
				}
			};
			PlayerModel.instance.GoldChangedDelegate += goldChangedHandler;
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		// Makes the helper tab visible, clickable through its collider, blue-sprited and with a
		// white icon.
		Singleton<MenuBar>.instance.tab2TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab2TabButton.GetComponent<BoxCollider>().enabled = true;
		Singleton<MenuBar>.instance.tab2TabButton.GetComponent<tk2dSlicedSprite>().SetSprite("tabBlue");
		Singleton<MenuBar>.instance.tab2TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = Color.white;
		
		TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(Singleton<MenuBar>.instance.tab2TabButton.transform.position + new Vector3(0, 0.5f, -1), Vector3.forward * 340, true, true);
		System.Action helperTabClickedHandler = null;
		helperTabClickedHandler = delegate() {
			Singleton<MenuBar>.instance.tab2TabButton.OnClick -= helperTabClickedHandler;
			if (finger != null) finger.Destroy();
			
			// Uses unlock-order index 0, the same helper whose cost set the trigger amount.
			HelperID firstHelperID = HelperModel.instance.GetHelperIDFromUnlockOrder(0);
			HelperPanelListItem helperPanelListItem = HelperTabScript.instance.GetHelperListItem(firstHelperID);
			// If no list item is found, no second finger appears, but the upgrade handler is still
			// attached, so upgrading that helper still completes the tutorial.
			if (helperPanelListItem != null) {
				finger = TutorialModel.instance.CreateTutorialFinger(helperPanelListItem.buttonSprite.transform.position + new Vector3(-1, 0, -1), Vector3.forward * 90, false, true, helperPanelListItem.transform);
			}
			
			System.Action<HelperInfo> helperUpgradeHandler = null;
			helperUpgradeHandler = delegate(HelperInfo info) {
				// Only an upgrade of the first helper completes. Upgrades of other helpers leave
				// the handler subscribed.
				if (info.ID == firstHelperID) {
					HelperModel.instance.HelperUpgradeDelegate -= helperUpgradeHandler;
					if (finger != null) finger.Destroy();
					Complete();
				}
			};
			HelperModel.instance.HelperUpgradeDelegate += helperUpgradeHandler;
		};
		Singleton<MenuBar>.instance.tab2TabButton.OnClick += helperTabClickedHandler;
		
		HelperModel.instance.RefreshAllHelperUIInfo();
		
		HUD.instance.ShowAnnouncementButton(true);
		
		return true;
	}
	
	public override bool Complete()
	{
		if (!base.Complete()) return false;
		
		// Tabs 3 to 6 each get the same four steps used for tab 2 in Activate, each with its own
		// sprite name.
		Singleton<MenuBar>.instance.tab3TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab3TabButton.GetComponent<BoxCollider>().enabled = true;
		Singleton<MenuBar>.instance.tab3TabButton.GetComponent<tk2dSlicedSprite>().SetSprite("tabYellow");
		Singleton<MenuBar>.instance.tab3TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = Color.white;
		
		Singleton<MenuBar>.instance.tab4TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab4TabButton.GetComponent<BoxCollider>().enabled = true;
		Singleton<MenuBar>.instance.tab4TabButton.GetComponent<tk2dSlicedSprite>().SetSprite("tabGreen");
		Singleton<MenuBar>.instance.tab4TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = Color.white;
		
		Singleton<MenuBar>.instance.tab5TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab5TabButton.GetComponent<BoxCollider>().enabled = true;
		Singleton<MenuBar>.instance.tab5TabButton.GetComponent<tk2dSlicedSprite>().SetSprite("tabPurple");
		Singleton<MenuBar>.instance.tab5TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = Color.white;
		
		Singleton<MenuBar>.instance.tab6TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab6TabButton.GetComponent<BoxCollider>().enabled = true;
		Singleton<MenuBar>.instance.tab6TabButton.GetComponent<tk2dSlicedSprite>().SetSprite("tabTurquoise");
		Singleton<MenuBar>.instance.tab6TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = Color.white;
		
		Singleton<MenuBar>.instance.blackBarBG.SetActive(true);
		
		return true;
	}
}
