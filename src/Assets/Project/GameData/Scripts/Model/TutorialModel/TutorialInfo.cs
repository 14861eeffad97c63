/*
 * Defines the base tutorial state machine and one concrete tutorial. The base moves a tutorial
 * from Incomplete (set by Init) to Active (Activate) to Completed (Complete), logging analytics on
 * start and finish and notifying TutorialModel's completion delegate. PlayerTabTutorial hides the
 * menu tabs at Init and waits until gold reaches GetUpgradeCost(1). It then shows only the first
 * tab as usable and points a finger at it, moves the finger to the player list item once the tab
 * is clicked, and completes on the next player level change. Each handler in this chain
 * unsubscribes itself, so each step runs at most once per activation.
 */
using System;
using UnityEngine;

public class TutorialInfo
{
	/// <summary>
	/// Changes made through Activate and Complete also fire analytics and the completion delegate;
	/// direct writes, such as those made by TutorialModel when loading, do not.
	/// </summary>
	public TutorialStatus tutorialStatus;
	
	/// <summary>
	/// Define the id of the tutorial
	/// </summary>
	public virtual TutorialID tutorialID { get { return TutorialID.None; } }

	/// <summary>
	/// These do nothing by default; TutorialModel stores whatever an override writes under "data"
	/// and passes it back on load.
	/// </summary>
	public virtual void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{}

	public virtual void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{}

	public virtual void Init()
	{
		// Always resets to Incomplete, so a tutorial saved as Active starts again from Incomplete
		// when TutorialModel calls this after loading.
		tutorialStatus = TutorialStatus.Incomplete;
	}

	public virtual bool Activate()
	{
		// Only an Incomplete tutorial can activate; calls while Active, Completed or any other
		// status return false with no side effects.
		if(tutorialStatus == TutorialStatus.Incomplete)
		{
			tutorialStatus = TutorialStatus.Active;

			Singleton<AnalyticsModel>.instance.LogTutorialStart(this.tutorialID);
			return true;
		}
		return false;
	}
	
	public virtual bool Complete()
	{
		// Accepts Incomplete as well as Active, so a tutorial can be completed without ever being
		// activated; any other status returns false and fires nothing.
		if(tutorialStatus == TutorialStatus.Incomplete || tutorialStatus == TutorialStatus.Active)
		{
			tutorialStatus = TutorialStatus.Completed;

			if(Singleton<TutorialModel>.instance.TutorialCompleteDelegate != null)
			{
				Singleton<TutorialModel>.instance.TutorialCompleteDelegate(this.tutorialID);
			}

			Singleton<AnalyticsModel>.instance.LogTutorialFinished(this.tutorialID);
			return true;
		}
		return false;
	}
}

public class PlayerTabTutorial : TutorialInfo
{
	public override TutorialID tutorialID{ get { return TutorialID.PlayerTab; } }

	public override void Init ()
	{
		base.Init ();
		// Hides all six tabs and the bar background until activation.
		Singleton<MenuBar>.instance.tab1TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.tab2TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.tab3TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.tab4TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.tab5TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.tab6TabButton.gameObject.SetActive(false);
		Singleton<MenuBar>.instance.blackBarBG.SetActive(false);

		// The threshold is computed once here and captured by the handler below, so later changes
		// in the cost do not move it.
		double triggerAmount = Singleton<PlayerModel>.instance.GetUpgradeCost(1);
		if(Singleton<PlayerModel>.instance.gold >= triggerAmount)
		{
			Activate();
		}else{
			Action<double> goldChangedHandler = null;
			// Compares the model's current gold rather than the handler argument, and detaches
			// itself before activating so it fires only once.
			goldChangedHandler = (gold) => {
				if(Singleton<PlayerModel>.instance.gold >= triggerAmount)
				{
					Singleton<PlayerModel>.instance.GoldChangedDelegate -= goldChangedHandler;
					Activate();
				}
			};
			Singleton<PlayerModel>.instance.GoldChangedDelegate += goldChangedHandler;
		}
	}

	public override bool Activate ()
	{
		// The base refuses unless the status is Incomplete, so the UI setup and subscriptions
		// below happen only on an Incomplete-to-Active transition.
		if(!base.Activate()) return false;

		Color darkenedColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

		Singleton<MenuBar>.instance.blackBarBG.SetActive(true);
		Singleton<MenuBar>.instance.tab1TabButton.gameObject.SetActive(true);
		
		Singleton<MenuBar>.instance.tab2TabButton.gameObject.SetActive(true);
		// Tabs 2 to 6 are shown but cannot be clicked because their colliders are disabled, and
		// they look inactive through the black sprite and a half-transparent black icon.
		Singleton<MenuBar>.instance.tab2TabButton.GetComponent<BoxCollider>().enabled = false;
		Singleton<MenuBar>.instance.tab2TabButton.GetComponent<tk2dSlicedSprite>().SetSprite( "tabBlack" );
		Singleton<MenuBar>.instance.tab2TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = darkenedColor;

		Singleton<MenuBar>.instance.tab3TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab3TabButton.GetComponent<BoxCollider>().enabled = false;
		Singleton<MenuBar>.instance.tab3TabButton.GetComponent<tk2dSlicedSprite>().SetSprite( "tabBlack" );
		Singleton<MenuBar>.instance.tab3TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = darkenedColor;

		Singleton<MenuBar>.instance.tab4TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab4TabButton.GetComponent<BoxCollider>().enabled = false;
		Singleton<MenuBar>.instance.tab4TabButton.GetComponent<tk2dSlicedSprite>().SetSprite( "tabBlack" );
		Singleton<MenuBar>.instance.tab4TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = darkenedColor;

		Singleton<MenuBar>.instance.tab5TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab5TabButton.GetComponent<BoxCollider>().enabled = false;
		Singleton<MenuBar>.instance.tab5TabButton.GetComponent<tk2dSlicedSprite>().SetSprite( "tabBlack" );
		Singleton<MenuBar>.instance.tab5TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = darkenedColor;

		Singleton<MenuBar>.instance.tab6TabButton.gameObject.SetActive(true);
		Singleton<MenuBar>.instance.tab6TabButton.GetComponent<BoxCollider>().enabled = false;
		Singleton<MenuBar>.instance.tab6TabButton.GetComponent<tk2dSlicedSprite>().SetSprite( "tabBlack" );
		Singleton<MenuBar>.instance.tab6TabButton.transform.FindChild("Icon").GetComponent<tk2dSprite>().color = darkenedColor;

		// The finger is placed 0.5 above tab 1 and 1 unit toward negative z, rotated 340 degrees
		// about z, mirrored, on the HUD layer and without a parent.
		TutorialFingerScript finger = Singleton<TutorialModel>.instance.CreateTutorialFinger(Singleton<MenuBar>.instance.tab1TabButton.transform.position + new Vector3(0.0f, 0.5f, -1.0f), Vector3.forward * (340), true, true, null);

		Action playerTabClickedHandler = null;
		playerTabClickedHandler = () => {
			// Unsubscribing first stops a second tap from stacking another level handler. Both
			// closures share the finger variable, so the level handler destroys the finger that
			// was moved onto the list item.
			Singleton<MenuBar>.instance.tab1TabButton.OnClick -= playerTabClickedHandler;
			if(finger != null)
				finger.Destroy();

			SwordMasterListItemScript playerListItem = Singleton<PlayerTabScript>.instance.playerListItem;
			// The second finger is parented to the player list item so it moves with it, offset 1
			// unit left and rotated 90 degrees.
			finger = Singleton<TutorialModel>.instance.CreateTutorialFinger(playerListItem.buttonSprite.transform.position + new Vector3(-1.0f, 0.0f, -1.0f), Vector3.forward * (90), false, true, playerListItem.transform);

			Action<int> playerLevelChangedHandler = null;
			playerLevelChangedHandler = (level) => {
				// Any level change completes the tutorial, whatever the new level is.
				Singleton<PlayerModel>.instance.LevelChangedDelegate -= playerLevelChangedHandler;
				if(finger != null)
					finger.Destroy();

				Complete();
			};
			Singleton<PlayerModel>.instance.LevelChangedDelegate += playerLevelChangedHandler;
		};
		Singleton<MenuBar>.instance.tab1TabButton.OnClick += playerTabClickedHandler;

		return true;
	}

	public override bool Complete ()
	{
		return base.Complete ();
	}
}
