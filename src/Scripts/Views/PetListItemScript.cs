/*
 * Drives one row of the pet list, showing a pet's icon, name, level and cached stats, with buttons
 * to open its detail panel or make it the current pet. Init stores the pet ID, subscribes to
 * level, current-pet and language change events from the singletons, and draws the row. Each of
 * those events redraws it, and OnDestroy removes the subscriptions along with the button handlers
 * wired in Start. The stat lines read statsDamage and statsBonus from PetInfo, so they show the
 * values from its last RefreshBonus.
 */
using UnityEngine;
using TMPro;

public class PetListItemScript : MonoBehaviour 
{
	public tk2dSprite petIcon;
	public tk2dUIItem petInfoButton;
	public TextMeshPro petName;
	public TextMeshPro petLevel;
	public TextMeshPro petDamage;
	public TextMeshPro petBonus;
	public tk2dSlicedSprite background;
	public tk2dSlicedSprite topLine;
    public tk2dSlicedSprite foreground;
	public tk2dUIItem switchPetButton;
	public GameObject newIcon;

	protected PetID petID;
	/// <summary>
	/// Set by CurrentPetChangedHandler and read by UpdateText to choose the stat alpha.
	/// </summary>
	protected bool isActivePet;

	protected void Start()
	{
		petInfoButton.OnClick += PetInfoButtonHandler;
		switchPetButton.OnClick += SwitchPetButtonHandler;
	}

	void OnDestroy()
	{
		// Removing a handler that was never added has no effect, so this also holds if Init never
		// ran.
		Singleton<PetModel>.instance.PetLevelChangedDelegate -= PetLevelChangedHandler;
		Singleton<PetModel>.instance.CurrentPetChangedDelegate -= CurrentPetChangedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateText;

		petInfoButton.OnClick -= PetInfoButtonHandler;
		switchPetButton.OnClick -= SwitchPetButtonHandler;
	}

	public void Init( PetInfo iPetInfo )
	{
		petID = iPetInfo.ID;
		Singleton<PetModel>.instance.PetLevelChangedDelegate += PetLevelChangedHandler;
		Singleton<PetModel>.instance.CurrentPetChangedDelegate += CurrentPetChangedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;

		petIcon.SetSprite( GHTool.GetEnumString(petID) );
		newIcon.SetActive( iPetInfo.isNew );

		// Sets isActivePet and the row colours before the text is drawn. It already calls
		// UpdateText, so the call on the next line repeats it.
		CurrentPetChangedHandler( Singleton<PetModel>.instance.currentPet );
		UpdateText(LocalizationModel.currentLanguage);
	}

	protected void PetLevelChangedHandler( PetID ID )
	{
		// Level events arrive for every pet, so each row ignores all but its own.
		if ( petID == ID )
		{
			UpdateText( LocalizationModel.currentLanguage );
		}
	}

	protected void CurrentPetChangedHandler( PetID ID )
	{
		isActivePet = (petID == ID); 
		if ( isActivePet )
		{
			background.color = new Color( 70.0f / 255.0f, 99.0f / 255.0f, 115.0f / 255.0f );
			topLine.color = new Color( 111.0f / 255.0f, 156.0f / 255.0f, 183.0f / 255.0f );
            foreground.color = new Color( 44.0f / 255.0f, 63.0f / 255.0f, 75.0f / 255.0f );
			petName.color = Singleton<PetModel>.instance.GetPetTitleColour( petID );
		}
		else
		{
			background.color = new Color( 72.0f / 255.0f, 66.0f / 255.0f, 64.0f / 255.0f );
			topLine.color = new Color( 127.0f / 255.0f, 122.0f / 255.0f, 119.0f / 255.0f );
            foreground.color = new Color( 48.0f / 255.0f, 48.0f / 255.0f, 48.0f / 255.0f );
			petName.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
		
		UpdateText(LocalizationModel.currentLanguage);
	}

	protected void PetInfoButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		Singleton<PanelModel>.instance.CreatePetInfoPanel( petID, null );
	}

	protected void SwitchPetButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		// Tapping the button on the current pet only plays the sound.
		if ( petID != Singleton<PetModel>.instance.currentPet )
		{
			Singleton<PetController>.instance.SetPet( petID );
		}
	}

	protected void UpdateText( Language language )
	{
		PetInfo petInfo = Singleton<PetModel>.instance.GetPetInfo(petID);

		Singleton<LocalizationModel>.instance.SetFont(petName, language);
		Singleton<LocalizationModel>.instance.SetFont(petLevel, language);
		Singleton<LocalizationModel>.instance.SetFont(petDamage, language);
		Singleton<LocalizationModel>.instance.SetFont(petBonus, language);

		this.petName.text = LocalizationModel.GetLocalizedString("PET_NAME_" + GHTool.GetEnumString(petInfo.ID));
		this.petLevel.text = GHTool.Format( LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "<#52B8F0>" + petInfo.level + "</color>" );

		// A zero in either cached stat hides both lines. This covers a pet not yet refreshed, or a
		// non-current pet below the first passive milestone, whose passive percentage is 0.
		if ( petInfo.statsDamage != 0 && petInfo.statsBonus != 0 )
		{
			petDamage.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.statsDamage, BonusType.PetDamage);
			petBonus.text = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.statsBonus, petInfo.bonusType);
			if ( isActivePet )
			{
				petDamage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				petBonus.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else
			{
				// Non-current pets fade with their passive percentage: 0.4 gives an alpha of 0.5 +
				// 0.5 * 0.4 = 0.7, and a capped pet is fully opaque.
				float percent = petInfo.GetPassivePercentage();
				petDamage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f + 0.5f * percent);
				petBonus.color = new Color(1.0f, 1.0f, 1.0f, 0.5f + 0.5f * percent);
			}

			petDamage.gameObject.SetActive(true);
			petBonus.gameObject.SetActive(true);
		}
		else
		{
			petDamage.gameObject.SetActive(false);
			petBonus.gameObject.SetActive(false);
		}
	}
}
