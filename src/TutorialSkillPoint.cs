/*
 * Once the player-tab tutorial is done and the player has a skill point, guides them to the player
 * tab and then its skill tree button, completing on that click. Activate uses one handler variable
 * for both steps: the tab-click delegate reassigns it to the skill-tree delegate. If the player
 * tab is already open, the first step is invoked directly instead of waiting for a click.
 */
using UnityEngine;
using System;

public class SkillPointTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.SkillPoint; } }
	
	public override void Init()
	{
		base.Init();
		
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
		
		if (PlayerModel.instance.skillPoints > 0) {
			Activate();
		}
		else {
			System.Action<int> skillPointChangedHandler = null;
			// Using += on the null delegate just assigns it, so this behaves like plain
			// assignment.
			skillPointChangedHandler += delegate(int skillPoints) {
				if (skillPoints > 0) {
					PlayerModel.instance.SkillPointChangedDelegate -= skillPointChangedHandler;
					Activate();
				}
			};
			PlayerModel.instance.SkillPointChangedDelegate += skillPointChangedHandler;
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		TutorialFingerScript finger = null;
		
		System.Action tabClickedHandler = null;
		
		tabClickedHandler = delegate() {
			Singleton<MenuBar>.instance.tab1TabButton.OnClick -= tabClickedHandler;
			if (finger != null) finger.Destroy();
			
			// Scrolls the list to its top (1 is top) before the skill tree button position is read
			// for the finger.
			Singleton<MenuBar>.instance.scrollRect.verticalNormalizedPosition = 1.0f;
			
			PlayerTabScript tabScript = PlayerTabScript.instance;
			finger = TutorialModel.instance.CreateTutorialFinger(tabScript.skillTreeButton.transform.position + new Vector3(0, -0.3f, -2), Vector3.forward * 180, false, true, tabScript.skillTreeButton.transform);
			
			// Reassigned only after tab 1 has dropped the first delegate. The skill tree button
			// later removes this new delegate through the same variable. When step one was invoked
			// directly, the removal from tab 1 above finds nothing to remove.
			tabClickedHandler = delegate() {
				tabScript.skillTreeButton.OnClick -= tabClickedHandler;
				if (finger != null) finger.Destroy();
				Complete();
			};
			
			tabScript.skillTreeButton.OnClick += tabClickedHandler;
		};
		
		if (Singleton<MenuBar>.instance.activeTab == Tab.TabPlayer) {
			tabClickedHandler();
		}
		else {
			Singleton<MenuBar>.instance.tab1TabButton.OnClick += tabClickedHandler;
			finger = TutorialModel.instance.CreateTutorialFinger(Singleton<MenuBar>.instance.tab1TabButton.transform.position + new Vector3(0, 0.5f, -1), Vector3.forward * 340, true, true);
		}
		
		
		return true;
	}
}
