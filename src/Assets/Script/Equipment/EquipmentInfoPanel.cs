/*
 * Lets the player choose a cosmetic look for the item equipped in one category. InitLookPanel
 * hides the salvage panel and builds rows of icon slots from a prefab. Slot 0 holds the category
 * default and the following slots hold the looks from GetAllLooksIn. Tapping an icon calls
 * UpdateLookPanel, which moves the highlight and applies the look to EquipmentModel right away.
 * Closing through the blocker sends the change to the server only when it differs from the look at
 * open time, and restores the old look locally if the request fails.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EquipmentInfoPanel : MonoBehaviour
{
	public GameObject panelContainer;
	public tk2dUIItem closingBlocker;

	public Color rareColor;
	public Color legendaryColor;



	[Header("Look Panel")]
	public GameObject lookPanel;
	public TextMeshPro equipmentName;
	public tk2dSprite currentLookIcon;
	public Canvas canvas;

	public Transform container;
	public GameObject lookRowPrefab;

	bool initialized = false;
	EquipmentID originalLook;
	EquipmentID finalLook;
	EquipmentCategory currentCategory = EquipmentCategory.None;

	EquipmentLookIconScript currentSelected;

	GameObject salvagePanelGO;

	/// <summary>
	/// True from the first InitLookPanel until ClosePanel; while set, InitLookPanel only shows the
	/// panel again and ignores its arguments.
	/// </summary>
	bool isInit = false;

	List<EquipmentLookIconScript> iconList;

	void Awake()
	{
		closingBlocker.OnClick += ClosePanel;
	}





	public void InitLookPanel(GameObject salvagePanel, EquipmentCategory category)
	{
		if (isInit)
		{
			lookPanel.SetActive(true);
			panelContainer.SetActive(true);
		}
		else
		{
			isInit = true;

			salvagePanelGO = salvagePanel;
			salvagePanelGO.SetActive(false);
			lookPanel.SetActive(true);
			panelContainer.SetActive(true);
			currentCategory = category;
			canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

			// The equipped item is dereferenced just below, so the category must have an item
			// equipped.
			EquipmentInfo info = Singleton<EquipmentModel>.instance.GetEquippedInfo(currentCategory);

			Singleton<LocalizationModel>.instance.SetFont(equipmentName, LocalizationModel.currentLanguage);
			equipmentName.text = GHTool.Format(LocalizationModel.GetLocalizedString("CHANGE_LOOK"), "<#FFA030>" + LocalizationModel.GetLocalizedString(info.equipmentID.ToString()) + "</color>");
			currentLookIcon.SetSprite(info.equipmentID.ToString());

			List<EquipmentID> looks = Singleton<EquipmentModel>.instance.GetAllLooksIn(currentCategory);

			// Rows shown are at least four. The +1 makes room for the default slot, and dividing
			// by 8 counts eight icons per row. For example, 30 looks need ceil(31/8) = 4 rows and
			// 40 looks need 6.
			int MIN_ROW = 4;
			int rowsToMake = Mathf.CeilToInt((looks.Count + 1) / 8f);
			if (rowsToMake > MIN_ROW)
			{
				MIN_ROW = rowsToMake;
			}
			// Any rows from an earlier build are destroyed before the new ones are made.
			ClearScrollList();

			iconList = new List<EquipmentLookIconScript>();

			for (int i = 0; i < MIN_ROW; i++)
			{
				GameObject temp = Instantiate(lookRowPrefab);
				temp.transform.SetParent(container);
				temp.transform.localPosition = Vector3.zero;
				temp.transform.localScale = Vector3.one;
				List<EquipmentLookIconScript> iconScripts = temp.GetComponent<EquipmentLookRowScript>().iconList;
				iconList.AddRange(iconScripts);
			}

			EquipmentID originalEquipmentID = info.equipmentID;
			EquipmentID currentLook = info.lookID;
			originalLook = currentLook;
			finalLook = currentLook;
			EquipmentID defaultID = GetDefaultLook(currentCategory);
			if (iconList.Count > 0)
			{
				currentSelected = iconList[0];
				// The default look is never marked as the original, and is marked current only if
				// the item is wearing it.
				iconList[0].Initialize(defaultID, this, false, (currentLook == defaultID));

				if (looks.Count > 0)
				{
					for (int i = 0; i < looks.Count; i++)
					{
						// Looks beyond the number of slots the prefabs provide are not shown.
						if (i + 1 < iconList.Count)
						{
							iconList[i + 1].Initialize(looks[i], this, (looks[i] == originalEquipmentID), (looks[i] == currentLook));
							if (looks[i] == currentLook)
							{
								// If no look matches, the selection stays on slot 0 even though
								// that slot is not highlighted.
								currentSelected = iconList[i + 1];
							}
						}
					}
				}
			}
		}
	}//InitLookPanel

	void ClearScrollList()
	{
		EquipmentLookRowScript[] rows = container.GetComponentsInChildren<EquipmentLookRowScript>();
		for (int i = 0; i < rows.Length; i++)
		{
			Destroy(rows[i].gameObject);
		}
	}//ClearScrollList

	/// <summary>
	/// Called by an icon. Clears the old highlight, records the choice and applies it to the model
	/// at once; the server is only contacted on close.
	/// </summary>
	public void UpdateLookPanel(EquipmentID newLookID, EquipmentLookIconScript scriptFrom)
	{
		if (currentSelected != null)
		{
			currentSelected.current.SetActive(false);
		}
		
		scriptFrom.current.SetActive(true);
		currentSelected = scriptFrom;
		
		finalLook = newLookID;

		Singleton<EquipmentModel>.instance.UpdateEquippedEquipmentLook(currentCategory, finalLook);
	}//UpdateLookPanel

	/// <summary>
	/// Categories without a default look give None.
	/// </summary>
	public static EquipmentID GetDefaultLook(EquipmentCategory equipCategory)
	{
		switch (equipCategory)
		{
		case EquipmentCategory.Aura:
			return EquipmentID.AuraDefault;
		case EquipmentCategory.Hat:
			return EquipmentID.HatDefault;
		case EquipmentCategory.Slash:
			return EquipmentID.SlashDefault;
		case EquipmentCategory.Suit:
			return EquipmentID.SuitDefault;
		case EquipmentCategory.Weapon:
			return EquipmentID.WeaponDefault;
		default:
			return EquipmentID.None;
		}
	}//GetDefaultLook

	void ClosePanel()
	{
		// Runs before the panel state is reset, because CallServer reads currentCategory and
		// originalLook.
		CallServer();
		isInit = false;

		panelContainer.SetActive(false);
		salvagePanelGO.SetActive(true);
	}//ClosePanel

	void CallServer()
	{
		EquipmentInfo originalEquipmentInfo = Singleton<EquipmentModel>.instance.GetEquippedInfo(currentCategory);
		// The category is copied into a local so the callback reverts the category that was edited
		// when the request was sent.
		EquipmentCategory previousCategory = currentCategory;
		if (originalLook != finalLook)
		{
			// Sends the equipped item's unique id and the look name. On failure the model goes
			// back to originalLook.
			ServerAPI.EquipmentChangeLook(originalEquipmentInfo.uniqueID, finalLook.ToString(), (ServerResponse result) =>
			{
				if (!result.IsSuccess)
				{
					//Error
					Singleton<EquipmentModel>.instance.UpdateEquippedEquipmentLook(previousCategory, originalLook);
				}
			}, null);
		}
	}//CallServer
}//EquipmentInfoPanel
