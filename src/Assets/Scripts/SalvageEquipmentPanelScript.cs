/*
 * Confirmation panel that lists the equipment about to be salvaged and the diamonds it returns.
 * InitPanel builds the description, one SalvageEquipmentListItem per entry and the diamond total.
 * The Yes button runs EquipmentController.SalvageExcessEquipment. No and both close buttons call
 * EquipmentDropScript.DropEquipment(false) before the base handler.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SalvageEquipmentPanelScript : PanelScript
{
	#region Variables
	private List<int> removeList = new List<int>();
	#endregion Variables

	#region Serialized
	public Canvas canvas;
	public Transform scrollListParent;
	public GameObject listItem;
	public TextMeshPro diamondText;
	public GameObject diamondIcon;
	#endregion Serialized

	#region Properties
	#endregion Properties

	#region Unity Methods

	private void Start()
	{
		// Points the canvas at the HUD camera so that it renders in the HUD view.
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}

	#endregion Unity Methods

	#region Methods

	public void InitPanel(List<int> iRemoveList)
	{
		int currentEquipmentCount = Singleton<EquipmentModel>.instance.GetBackpackCount();
		int totalUncollectedEquipment = Singleton<EquipmentModel>.instance.GetUncollectedEquipments();
		int salvageCount = iRemoveList.Count;

		// Arguments in order: uncollected equipment count, free backpack slots (maxEquipmentSlots
		// minus the current count) and the number of items to salvage.
		string descriptionString = GHTool.Format(LocalizationModel.GetLocalizedString("SALVAGE_EQUIPMENT_DESC"),
																																						new object[]{
																																						totalUncollectedEquipment,
																																						ServerVarsModel.maxEquipmentSlots - currentEquipmentCount,
																																						salvageCount
																																						}
																																						);
		this.description.text = descriptionString;

		int totalDiamonds = 0;

		EquipmentModel equipmentModel = Singleton<EquipmentModel>.instance;
		for (int i = 0; i < iRemoveList.Count; ++i)
		{
			// Each entry is resolved through GetBackpackIndex before the info is read. Its
			// GetDiamondsForFeeding value is added to the total, and a row is instantiated under
			// scrollListParent.
			EquipmentInfo item = equipmentModel.GetBackpackInfo(equipmentModel.GetBackpackIndex(iRemoveList[i]));
			totalDiamonds += item.GetDiamondsForFeeding();

			GameObject prefab = Instantiate(listItem, scrollListParent.position, Quaternion.identity, scrollListParent);
			prefab.GetComponent<SalvageEquipmentListItem>().Init(item);
		}

		diamondText.text = GHTool.Format(LocalizationModel.GetLocalizedString("SALVAGE_DIAMOND_REWARD"), totalDiamonds);

		Vector3 diamondPos = diamondIcon.transform.localPosition;
		// Places the icon right of the text by an estimated half width: fontSize 4 with 10
		// characters gives 4*10*0.6/2 + 0.2 = 12.2 units past the text's x.
		diamondPos.x = diamondText.transform.localPosition.x + diamondText.fontSize * diamondText.text.Length * 0.6f / 2 + 0.2f;
		diamondIcon.transform.localPosition = diamondPos;
	}

	protected override void YesButtonHandler()
	{
		Singleton<EquipmentController>.instance.SalvageExcessEquipment();
		base.YesButtonHandler();
	}

	protected override void NoButtonHandler()
	{
		EquipmentDropScript.DropEquipment(false);
		base.NoButtonHandler();
	}

	protected override void SmallCloseButtonHandler()
	{
		EquipmentDropScript.DropEquipment(false);
		base.SmallCloseButtonHandler();
	}

	protected override void BigCloseButtonHandler()
	{
		EquipmentDropScript.DropEquipment(false);
		base.BigCloseButtonHandler();
	}

	#endregion Methods
}
