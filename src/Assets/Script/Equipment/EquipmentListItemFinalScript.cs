/*
 * A list item with an extra help header and help text, filled from the auto-feed localization keys
 * at start and again on each language change. SetItemActive shows the help text exactly when the
 * base item's contents are hidden.
 */
using TMPro;

public class EquipmentListItemFinalScript : EquipmentListItemScript
{
	public tk2dUIItem helpButton;
	public TextMeshPro helpHeaderText;
	public TextMeshPro helpText;
	
	protected override void Start ()
	{
		// The base Start runs first so the base button and event handlers and the fonts are set
		// before the help texts are filled.
		base.Start();

		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;

		helpHeaderText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_HEADER");
		helpText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_DESC");

		helpButton.OnClick += HelpHandler;
	}//Start



	void HelpHandler()
	{
		UnityEngine.Debug.LogError("Info Panel");
	}//HelpHandler

	public override void SetItemActive (bool iShow)
	{
		base.SetItemActive(iShow);
		// The visibility is the opposite of the base elements, so an empty slot shows the help
		// text instead.
		helpText.gameObject.SetActive(!iShow);
	}//SetItemActive

	void UpdateText(Language iLanguage)
	{
		helpHeaderText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_HEADER");
		helpText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_DESC");
	}//UpdateText
}//EquipmentListItemFinalScript
