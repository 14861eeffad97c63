/*
 * Fills one row of the helper info scroll list: localized fonts and texts, an icon from the given
 * sprite collection and, for a locked entry, a localized unlock label with the required level.
 */
using UnityEngine;
using TMPro;

public class HelperInfoListItem : MonoBehaviour
{
	public TextMeshPro skillNameText;
	public TextMeshPro skillDescription;
	public TextMeshPro unlockText;
	public TextMeshPro levelText;
	public tk2dSprite skillImage;

	public void Initialize(string name, string description, string iconName, bool isUnlocked, int requiredLevel, tk2dSpriteCollectionData collection)
	{
		Language currentLang = LocalizationModel.currentLanguage;
		Singleton<LocalizationModel>.instance.SetFont(skillNameText, currentLang);
		Singleton<LocalizationModel>.instance.SetFont(skillDescription, currentLang);
		Singleton<LocalizationModel>.instance.SetFont(unlockText, currentLang);

		skillNameText.text = name;
		skillDescription.text = description;
		skillImage.SetSprite(collection, iconName);

		// Unlocked rows hide both requirement labels and force the icon fully opaque; locked rows
		// keep the icon's existing color and show the level inside a blue rich-text color tag.
		if (isUnlocked)
		{
			// if unlocked, then we don't have to show the level requirement.
			unlockText.gameObject.SetActive(false);
			levelText.gameObject.SetActive(false);
			skillImage.color = new Color(skillImage.color.r, skillImage.color.g, skillImage.color.b, 1f);
		}
		else
		{
			unlockText.text = LocalizationModel.GetLocalizedString("UNLOCK");
			levelText.text = "Lv. <#52B8F0>" + requiredLevel + "</color>";
		}
	}
}
