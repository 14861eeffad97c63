/*
 * Once the highest stage reached exceeds the server transmorph requirement, leads the player to
 * the equipment tab. It then opens an equipped item's salvage panel and points at its morph
 * button. Activate either waits for the equipment tab click or goes straight to that step if the
 * tab is open. The tutorial completes as soon as the morph finger is shown, or at once when no
 * equipped item exists. A later morph click only removes the finger.
 */
using UnityEngine;
using System;

public class TransmorphTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.Transmorph; } }
	
	public override void Init()
	{
		base.Init();
		
		// Strictly greater: with a requirement of 50, the max stage must be at least 51.
		if (PlayerModel.instance.GetMaxStageReached() > ServerVarsModel.transmorphStageRequirement) {
			Activate();
		}
		else {
			System.Action<StageType> stageChangedHandler = null;
			stageChangedHandler = delegate(StageType stageType) {
				if (PlayerModel.instance.GetMaxStageReached() > ServerVarsModel.transmorphStageRequirement) {
					StageLogicController.instance.StageChangedDelegate -= stageChangedHandler;
					Activate();
				}
			};
			StageLogicController.instance.StageChangedDelegate += stageChangedHandler;
		}
	}
	
	public override bool Activate() {
		if (!base.Activate()) return false;
		
		if (Singleton<MenuBar>.instance.activeTab != Tab.TabEquipment) {
			TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(Singleton<MenuBar>.instance.tab3TabButton.transform.position + new Vector3(0, 0.5f, -1), Vector3.forward * 340, true, true);
			
			System.Action equipmentTabClickedHandler = null;
			equipmentTabClickedHandler = delegate() {
				Singleton<MenuBar>.instance.tab3TabButton.OnClick -= equipmentTabClickedHandler;
				if (finger != null) finger.Destroy();
				ActivateWithinEquipmentScrollList();
			};
			Singleton<MenuBar>.instance.tab3TabButton.OnClick += equipmentTabClickedHandler;
		}
		else {
			ActivateWithinEquipmentScrollList();
		}
		
		return true;
	}
	
	private void ActivateWithinEquipmentScrollList() {
		EquipmentListItemScript equippedEquipmentListItem = Singleton<EquipmentScrollListScript>.instance.GetAnEquippedListItem();
		if (equippedEquipmentListItem != null) {
			// Bring up the salvage/look panel
			equippedEquipmentListItem.SalvageHandler();
			EquipmentSalvagePanel equipmentSalvagePanel = equippedEquipmentListItem.equipmentSalvagePanel;
			
			// If an item exists but its panel or morph button is missing, no finger is shown and
			// Complete is not called.
			if (equipmentSalvagePanel != null && equipmentSalvagePanel.morphButton != null) {
				TutorialFingerScript finger = null;
				
				// Point to the morph button
				finger = TutorialModel.instance.CreateTutorialFinger(equipmentSalvagePanel.morphButton.transform.position + new Vector3(0, 0, -0.6f), Vector3.forward * 180, false, true, equipmentSalvagePanel.morphButton.transform);
				// Inverts the morph button's x and y scale, so the finger, created with that
				// button's transform, is counter-scaled. For example, button scale 0.5 gives
				// finger scale 2. A scale of zero or below uses 1 to avoid dividing by it.
				finger.transform.localScale = new Vector3(1.0f / (equipmentSalvagePanel.morphButton.transform.localScale.x > 0 ? equipmentSalvagePanel.morphButton.transform.localScale.x : 1.0f), 1.0f / (equipmentSalvagePanel.morphButton.transform.localScale.y > 0 ? equipmentSalvagePanel.morphButton.transform.localScale.y : 1.0f), 1);
				
				System.Action transmorphButtonClickedHandler = null;
				transmorphButtonClickedHandler = delegate() {
					equipmentSalvagePanel.morphButton.OnClick -= transmorphButtonClickedHandler;
					if (finger != null) finger.Destroy();
				};
				
				equipmentSalvagePanel.morphButton.OnClick += transmorphButtonClickedHandler;
				
				Complete();
			}
		}
		else {
			// With no equipped item there is nothing to point at, so it completes at once.
			Complete();
		}
	}
	
	public override bool Complete()
	{
		return base.Complete();
	}
}
