using UnityEngine;
using TMPro;

/// <summary>
/// Shows one piece of equipment; yes salvages it for diamonds, the morph button opens its look panel
/// </summary>
public class EquipmentSalvagePanel : PanelScript
{
	public tk2dUIItem morphButton;
	public EquipmentInfoPanel lookPanel;
	public TextMeshPro levelText;
	public TextMeshPro bonusText;
	public TextMeshPro diamondText;

	EquipmentInfo equipmentInfo;

	protected override void Awake()
	{
		base.Awake();
		morphButton.OnClick += MorphButtonHandler;
	}

	public void InitPanel(EquipmentInfo iEquipmentInfo)
	{
		equipmentInfo = iEquipmentInfo;

		SetTitle(equipmentInfo.equipmentID.ToString());
		levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", equipmentInfo.level.ToString());
		bonusText.text = GHTool.ShowDoubleInShortString(equipmentInfo.GetBonusAmount(true), true) + " " + LocalizationModel.GetLocalizedString(equipmentInfo.bonusType.ToString());
		diamondText.text = equipmentInfo.GetDiamondsForFeeding().ToString();

		yesButton.gameObject.SetActive(equipmentInfo.IsFeedable());
		// the look panel changes the look of what is worn of the item's category: with nothing worn there, no morph
		morphButton.gameObject.SetActive(Singleton<EquipmentModel>.instance.GetEquippedInfo(equipmentInfo.category) != null);
	}

	protected override void YesButtonHandler()
	{
		Singleton<EquipmentController>.instance.FeedEquipment(equipmentInfo);
		base.YesButtonHandler();
	}

	void MorphButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		lookPanel.InitLookPanel(panelGO, equipmentInfo.category);
	}
}
