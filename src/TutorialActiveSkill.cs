/*
 * Waits for any active skill to reach level 1, then closes the menu tab and points a tutorial
 * finger at that skill's HUD button. Tapping the button removes the finger and completes the
 * tutorial. Both handlers remove themselves, so each fires at most once.
 */
using UnityEngine;

public class ActiveSkillTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.ActiveSkill; } }
	
	public override void Init()
	{
		base.Init();
		
		System.Action<ActiveSkillID, int> skillLevelChangedHandler = null;
		// Only level 1 triggers. The handler unsubscribes before activating, so later level-ups of
		// any skill do nothing.
		skillLevelChangedHandler = delegate(ActiveSkillID skillID, int level) {
			if (level == 1) {
				ActiveSkillModel.instance.skillLevelChangedDelegate -= skillLevelChangedHandler;
				Activate(skillID);
			}
		};
		ActiveSkillModel.instance.skillLevelChangedDelegate += skillLevelChangedHandler;
	}
	
	public bool Activate(ActiveSkillID skillID)
	{
		if (!base.Activate()) return false;
		
		Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, true);
		
		ActiveSkillButton skillButton = HUD.instance.GetActiveSkillButton(skillID);
		
		TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(skillButton.transform.position + new Vector3(0, 0.5f, -2), Vector3.forward * 0, true, true);
		
		System.Action buttonClickHandler = null;
		buttonClickHandler = delegate() {
			skillButton.button.OnClick -= buttonClickHandler;
			if (finger != null) finger.Destroy();
			Complete();
		};
		
		skillButton.button.OnClick += buttonClickHandler;
		
		return true;
	}
}
