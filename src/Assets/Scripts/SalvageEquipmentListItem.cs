/*
 * Fills one row of the salvage list from an EquipmentInfo: localized name, rarity-colored
 * category, rounded bonus text and icon. Init keeps the item in currentEquipment so it can be read
 * later.
 */
using UnityEngine;
using TMPro;

public class SalvageEquipmentListItem : MonoBehaviour
{
	#region Variables

	#region Serialized
	public tk2dSprite mainIcon;
	public TextMeshPro titleText;
	public TextMeshPro categoryText;
	public TextMeshPro attributeText;
	#endregion Serialized
	#endregion Variables

	#region Properties

	public EquipmentInfo currentEquipment { get; private set; }

	#endregion Properties

	#region Methods

	public void Init(EquipmentInfo iEquipment)
	{
		EquipmentModel equipmentModel = Singleton<EquipmentModel>.instance;
		currentEquipment = iEquipment;

		titleText.text = LocalizationModel.GetLocalizedString(currentEquipment.equipmentID.ToString());

		categoryText.text = string.Empty;
		// Rarity 1 shows the plain category. Rarities 2 and 3 wrap it in the RARE or LEGENDARY
		// format with a color tag, and any other rarity leaves the text empty.
		switch (currentEquipment.rarity)
		{
			case 1:
				categoryText.text = LocalizationModel.GetLocalizedString(currentEquipment.category.ToString());
				break;
			case 2:
				categoryText.text = "<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), LocalizationModel.GetLocalizedString(currentEquipment.category.ToString()) + "</color>");
				break;
			case 3:
				categoryText.text = "<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), LocalizationModel.GetLocalizedString(currentEquipment.category.ToString()) + "</color>");
				break;
		}

		// Rounds the bonus to two decimals: 0.12345 becomes 12.345, rounds to 12, then divides
		// back to 0.12.
		float bonusAmount = Mathf.Round((float)currentEquipment.GetBonusAmount(false) * 100);
		bonusAmount = bonusAmount / 100f;
		attributeText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(bonusAmount, currentEquipment.bonusType);

		// The sprite name is the equipment id, looked up in the sprite's current collection.
		mainIcon.SetSprite(currentEquipment.equipmentID.ToString());
	}

	#endregion Methods
}
