/*
 * Shows the details panel for one helper. Initialize must be called with the helper's ID: it reads
 * that helper's HelperInfo from the HelperModel singleton and sets the icon, border and tint. It
 * then fills the localized title, level, DPS, description and type texts and draws progress toward
 * the next improvement level. Finally it calls SpawnListItems to build one scroll-list row per
 * skill, plus evolve rows. Start wires the story and close buttons and points the scroll canvas at
 * the HUD camera; the story button later uses the stored id to open the lore book panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;

public class HelperInfoPanel : PanelScript
{
	public TextMeshPro levelText;
	public TextMeshPro DPSText;
	public TextMeshPro descriptionText;
	public tk2dSprite helperIcon;
	public tk2dSprite helperBorder;
	public TextMeshPro helperTypeText;
	public TextMeshPro damageBoostText;
	public TextMeshPro levelRequirementOnBar;
	public  Transform fillBar;
	public GameObject helperInfoListItemPrefab;
	public RectTransform helperInfoScrollList;
	public Canvas scrollListCanvas;
	public tk2dUIItem helperStoryButton;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;

	/// <summary>
	/// Every row created by AddListItemToScrollList, in creation order.
	/// </summary>
	protected List<HelperInfoListItem> allHelperInfoListItems = new List<HelperInfoListItem>();

	private GameObject collectionLink;
	private tk2dSpriteCollectionData collection;
	public tk2dSpriteCollectionData HUDCollection;

	/// <summary>
	/// Set by Initialize; the story button handler and SpawnListItems read it to build panel,
	/// sprite and resource names.
	/// </summary>
	private HelperID id;
	 
	void Start(){ 
		helperStoryButton.OnClick += HelperStoryButtonHandler;
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
		scrollListCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}

	protected void HelperStoryButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound( SoundEnum.TapButton1, AudioGroupEnum.SoundEffects );
		Singleton<PanelModel>.instance.CreateLoreBookPanel(id.GetEnumString());
	}

	public virtual void Initialize(HelperID id)
	{
		this.id = id;
		HelperInfo helperInfo = Singleton<HelperModel>.instance.GetHelperInfo(id);

		// The sprite name is the helper's enum string plus its evolve level, so evolve level 2
		// picks the sprite ending in "_2".
		helperIcon.SetSprite( id.GetEnumString() + "_" + helperInfo.evolvedLevel );

		// set border color based on evolve level
		if (helperInfo.evolvedLevel == 0)
			helperBorder.color = new Color(44f/255f, 44f/255f, 44f/255f);
		else if (helperInfo.evolvedLevel == 1)
			helperBorder.color = new Color(233f/255f, 233f/255f, 233f/255f);
		else
			helperBorder.color = new Color(1f, 203f/255f, 0f);

		// set sprite color based on level
		if (helperInfo.level == 0)
			helperIcon.color = new Color(83f/255f, 84f/255f, 83f/255f);
		else
			helperIcon.color = new Color(1f, 1f, 1f);


		// && binds tighter than ||, so the story button shows when the unlocked-story list exists
		// and contains this id, or when the helper itself is unlocked.
		if(Singleton<HelperModel>.instance.helperStoryUnlocked != null && Singleton<HelperModel>.instance.helperStoryUnlocked.Contains(id) || helperInfo.isUnlocked)
		{
			helperStoryButton.gameObject.SetActive(true);
		}
		else
		{
			helperStoryButton.gameObject.SetActive(false);
		}

		Language currentLang = LocalizationModel.currentLanguage;
		Singleton<LocalizationModel>.instance.SetFont(descriptionText, currentLang);
		Singleton<LocalizationModel>.instance.SetFont(helperTypeText, currentLang);
		Singleton<LocalizationModel>.instance.SetFont(damageBoostText, currentLang);
		Singleton<LocalizationModel>.instance.SetFont(levelRequirementOnBar, currentLang);

		title.text = LocalizationModel.GetLocalizedString("HELPERNAME_" + id);
		
		levelText.text = LocalizationModel.GetLocalizedString("LEVEL_SHORT").ReplaceStringInString("{0}", "<#52B8F0>" + helperInfo.level + "</color>");
		DPSText.text = (LocalizationModel.GetLocalizedString("DPS_AMOUNT").ReplaceStringInString("{0}", "<#FFA030>" + GHTool.ShowDoubleInShortString( helperInfo.GetDPS( (int) helperInfo.level), true) + "</color>"));
		descriptionText.text = LocalizationModel.GetLocalizedString("HELPER_DESC_" + id);
		helperTypeText.text = LocalizationModel.GetLocalizedString(helperInfo.type.GetEnumString().ToUpper()) + Singleton<HelperModel>.instance.getHelperTypeIcon(helperInfo);

		// An index below the count means another improvement is still ahead, so the bar shows
		// progress toward it. Otherwise the helper is past the last step, and the bar is drawn
		// full, yellow and labeled MAX.
		if (helperInfo.improvementIndex < Singleton<HelperModel>.instance.improvementLevels.Count )
		{
			string damageBoostString = LocalizationModel.GetLocalizedString("HELPER_DPS_AMOUNT_AT_LEVEL").ReplaceStringInString("{0}", helperInfo.GetHelperImprovementAmount().ToString());
			damageBoostText.text = damageBoostString.ReplaceStringInString("{1}", "<#52B8F0FF>" + helperInfo.GetHelperImprovementLevelRequirement() + "</color>");
			levelRequirementOnBar.text = string.Empty;
			
			int oldRequiredLevel = 0;
			if( helperInfo.improvementIndex-1 >= 0 ){
				// The previous threshold is the improvement level just before the current index,
				// or 0 when the index is 0.
				oldRequiredLevel = Singleton<HelperModel>.instance.improvementLevels[Mathf.Clamp( helperInfo.improvementIndex-1, 0, Singleton<HelperModel>.instance.improvementLevels.Count)];
			}

			// The numerator reduces to level minus oldRequiredLevel, so the bar fills over the
			// span between the two thresholds. For example, old 10, next 25 and level 16 give 6 /
			// 15 = 0.4.
			fillBar.localScale = new Vector3( (float)(helperInfo.GetHelperImprovementLevelRequirement()-(helperInfo.GetHelperImprovementLevelRequirement() - (int)helperInfo.level)-oldRequiredLevel) / (helperInfo.GetHelperImprovementLevelRequirement()-oldRequiredLevel), 1f, 1f );
		}else{
			fillBar.localScale = new Vector3( 1, 1f, 1f );
			fillBar.GetComponent<tk2dSprite>().color = Color.yellow;
			levelRequirementOnBar.text = LocalizationModel.GetLocalizedString("MAX");
			levelRequirementOnBar.color = Color.black;
			damageBoostText.text = LocalizationModel.GetLocalizedString("HELPER_DPS_AMOUNT").ReplaceStringInString("{0}", GHTool.ShowDoubleInShortString( helperInfo.improvementBonus, true) );
		}

		SpawnListItems(helperInfo);
	}
	
	/// <summary>
	/// Loads this helper's icon collection from a path built from its id, then walks the skills in
	/// order. Each evolve row is inserted once, just before the first skill whose required level
	/// reaches that evolve threshold. If no skill reaches a threshold, its evolve row is not added.
	/// </summary>
	public void SpawnListItems(HelperInfo helperInfo)
	{
		bool hasLevel1Evolve = false;
		bool hasLevel2Evolve = false;
		
		collectionLink = Resources.Load("Collections/HelperSkillIconCollections/Helper" + id.GetEnumString() + "IconCollection Data/Helper" + id.GetEnumString() + "IconCollection") as GameObject;
		collection = collectionLink.GetComponent<tk2dSpriteCollectionData>();
		// instantiate one list item for each skill
		for (int i = 0; i < helperInfo.helperSkills.Count; i++)
		{
			HelperSkillInfo hSkillInfo = helperInfo.helperSkills[i];

			if (!hasLevel1Evolve && hSkillInfo.requiredLevel >= ServerVarsModel.helperEvolveLevel1)
			{
				hasLevel1Evolve = true;
				AddListItemToScrollList(LocalizationModel.GetLocalizedString("EVOLVE_1"), LocalizationModel.GetLocalizedString("EVOLVE_1_DESC"), "Evolve1Icon", helperInfo.evolvedLevel >= 1, ServerVarsModel.helperEvolveLevel1, HUDCollection);
			}
			if (!hasLevel2Evolve && hSkillInfo.requiredLevel >= ServerVarsModel.helperEvolveLevel2)
			{
				hasLevel2Evolve = true;
				AddListItemToScrollList(LocalizationModel.GetLocalizedString("EVOLVE_2"), LocalizationModel.GetLocalizedString("EVOLVE_2_DESC"), "Evolve2Icon", helperInfo.evolvedLevel >= 2, ServerVarsModel.helperEvolveLevel2, HUDCollection);
			}
			// Skill icons are named by helper ID and the skill's list index, so icon i must exist
			// in the loaded collection.
			AddListItemToScrollList( LocalizationModel.GetLocalizedString("HELPERSKILL_NAME_" + hSkillInfo.skillID), Singleton<BonusModel>.instance.GetBonusDisplayString( hSkillInfo.magnitude, hSkillInfo.bonusType), "HelperIcon" + helperInfo.ID + "_" + i, hSkillInfo.isUnlocked, hSkillInfo.requiredLevel, collection);
		}
	}

	/// <summary>
	/// Instantiates a row under the scroll list and passes false to SetParent so the row keeps its
	/// prefab local layout. It zeroes the local z so the row lies in the list's plane, then
	/// initializes the row and records it.
	/// </summary>
	private void AddListItemToScrollList(string name, string description, string iconName, bool isUnlocked, int requiredLevel, tk2dSpriteCollectionData collection)
	{
		GameObject listItemObj = Instantiate(helperInfoListItemPrefab);
		listItemObj.transform.SetParent(helperInfoScrollList, false);
		Vector3 newPos = listItemObj.transform.localPosition;
		newPos.z = 0;
		listItemObj.transform.localPosition = newPos;
		HelperInfoListItem hInfoListItem = listItemObj.GetComponent<HelperInfoListItem>();
		hInfoListItem.Initialize(name, description, iconName, isUnlocked, requiredLevel, collection);

		allHelperInfoListItems.Add(hInfoListItem);
	}
}
