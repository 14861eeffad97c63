/*
 * Fills a pet's detail panel from PetModel's record for that pet, showing active and passive
 * damage and bonus side by side. Initialize sets fonts first, then writes the name, level,
 * description, image and the four stat lines. It then dims whichever section does not apply,
 * depending on whether the pet is the current one. Last, it shows the level needed for the next
 * passive step, or hides that line once the passive percentage reaches its cap.
 */
using UnityEngine;
using System.Text;
using System;
using TMPro;

public class PetInfoPanelScript : PanelScript 
{
	public TextMeshPro petName;
	public TextMeshPro petLevel;
	public tk2dSprite petImage;
	public tk2dSlicedSprite activeBackground;
	public TextMeshPro activeTitle;
	public TextMeshPro activePetDamage;
	public TextMeshPro activePetBonus;
	public tk2dSlicedSprite passiveBackground;
	public TextMeshPro passiveTitle;
	public TextMeshPro passivePetDamage;
	public TextMeshPro passivePetBonus;
    public TextMeshPro passiveBonusLevelRequirement;

	/// <summary>
	/// Loaded from Resources on every Initialize call, and the pet's enum name doubles as the
	/// sprite name.
	/// </summary>
	private tk2dSpriteCollectionData PetCollection;

	public void Initialize( PetID petID )
	{
		PetCollection = Resources.Load<tk2dSpriteCollectionData>("Collections/PetImagesCollection Data/PetImagesCollection");
		PetInfo petInfo = Singleton<PetModel>.instance.GetPetInfo(petID);

		SetFonts();
		
		// This local shadows the petName field, which is why the label below is reached through
		// this.
		string petName = GHTool.GetEnumString(petID);
		title.text = LocalizationModel.GetLocalizedString("PET_NAME_" + petName);
		this.petName.text = LocalizationModel.GetLocalizedString("PET_NAME_" + petName);
		this.petLevel.text = GHTool.Format( LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "<#52B8F0>" + petInfo.level + "</color>" );
		description.text = LocalizationModel.GetLocalizedString("PET_DESCRIPTION_" + petName);
		petImage.SetSprite(PetCollection, petName);
        
        StringBuilder titleStringBuilder = new StringBuilder();
        titleStringBuilder.Append( LocalizationModel.GetLocalizedString("PASSIVE") );
        titleStringBuilder.Append(" (");
        // Rounding happens after scaling, so 0.4 shows as "PASSIVE (40%)".
        titleStringBuilder.Append( (int)Math.Round( petInfo.GetPassivePercentage() * 100 ) );
        titleStringBuilder.Append("%)");
        passiveTitle.text = titleStringBuilder.ToString();
      	
		// Both sections are filled for every pet, and only the styling below shows which set is in
		// effect.
		activePetDamage.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveDamage(), BonusType.PetDamage);
		activePetBonus.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveBonus(), petInfo.bonusType);
		passivePetDamage.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetPassiveDamage(), BonusType.PetDamage);
		passivePetBonus.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetPassiveBonus(), petInfo.bonusType);

		float greyAlpha = 0.25f;
		// The current pet uses its active values, so the passive section is greyed and its
		// background hidden. Otherwise the reverse happens, and the passive title is tinted to
		// stand out.
		if (petID == Singleton<PetModel>.instance.currentPet )
		{
			passiveBackground.gameObject.SetActive(false);
			passiveTitle.alpha = greyAlpha;
			passivePetDamage.alpha = greyAlpha;
			passivePetBonus.alpha = greyAlpha;
		}
		else
		{
			activeBackground.gameObject.SetActive(false);
            passiveTitle.color = new Color( 248.0f / 255.0f, 181.0f / 255.0f, 21.0f / 255.0f, 1.0f );
			activeTitle.color = new Color( 1.0f, 1.0f, 1.0f, greyAlpha );
			activePetDamage.alpha = greyAlpha;
			activePetBonus.alpha = greyAlpha;
		}

        // GetPassivePercentage assigns exactly 1 at the cap, so the exact comparison matches a
        // capped pet.
        if ( petInfo.GetPassivePercentage() == 1.0f )
        {
            passiveBonusLevelRequirement.gameObject.SetActive(false);
        }
        else
        {
            int nextLevel;
            float passivePercent;
            // With a gap of 10 at level 25, this yields level 30 and that level's percentage.
            petInfo.GetNextLevelPassiveBonusMilestone(out nextLevel, out passivePercent);
            passiveBonusLevelRequirement.text = GHTool.Format( 
                LocalizationModel.GetLocalizedString("PASSIVE_BONUS_LEVEL_REQUIREMENT"), 
                nextLevel, 
                (int)(Math.Round( passivePercent, 2 ) * 100) 
            );
        }
	}

	/// <summary>
	/// Applies the current language's font to each text field before its text is written.
	/// </summary>
	private void SetFonts()
	{
		Language language = LocalizationModel.currentLanguage;

		Singleton<LocalizationModel>.instance.SetFont(title, language);
		Singleton<LocalizationModel>.instance.SetFont(petName, language);
		Singleton<LocalizationModel>.instance.SetFont(petLevel, language);
		Singleton<LocalizationModel>.instance.SetFont(description, language);
		Singleton<LocalizationModel>.instance.SetFont(passiveTitle, language);
		Singleton<LocalizationModel>.instance.SetFont(activePetDamage, language);
		Singleton<LocalizationModel>.instance.SetFont(activePetBonus, language);
		Singleton<LocalizationModel>.instance.SetFont(passivePetDamage, language);
		Singleton<LocalizationModel>.instance.SetFont(passivePetBonus, language);
        Singleton<LocalizationModel>.instance.SetFont(passiveBonusLevelRequirement, language);
	}
}
