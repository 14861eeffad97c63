/*
 * One row of an equipment list. Init fills the texts, icon, lock and new markers from an
 * EquipmentInfo; Clear drops the item and hides the row. Start subscribes to look, language and
 * modifier events, and the handlers run Init again on the held item or refresh its icon; OnDestroy
 * removes those subscriptions. The equip button goes through EquipmentController and the info
 * button opens a salvage panel. Both mark the item as seen and raise UpdateNewIcons for its
 * category. FeedAnim greys the equip button and blocks the info button while it is active.
 */
using TMPro;
using UnityEngine;

public class EquipmentListItemScript : MonoBehaviour
{
	/// <summary>
	/// These are the rarity values Init handles. For any other rarity the category text is cleared
	/// and the rarity and title texts keep their previous contents.
	/// </summary>
	const int rarityCommon = 1;
	const int rarityRare = 2;
	const int rarityLegendary = 3;

	/// <summary>
	/// Invoked by SalvageHandler with the panel it just created.
	/// </summary>
	public System.Action<EquipmentSalvagePanel> InfoButtonClickedDelegate;

	[Header("Buttons")]
	public tk2dUIItem equipButton;
	public tk2dUIItem infoButton;

	[Header("Text")]
	public TextMeshPro titleText; 
	public TextMeshPro categoryText; 
	public TextMeshPro attributeText;
	public TextMeshPro equipText;
	public TextMeshPro equippedText;
	public TextMeshPro rarityText;

	[Header("Icons")]
	public GameObject lockedIcon;
	public tk2dSlicedSprite mainIconBG;
	public tk2dSprite mainIcon;
	public GameObject newIcon;

	[Header("Background Color Switching")]
	public tk2dSprite backgroundSprite;
	public Color nonEquippedColor;
	public Color equippedColor;


	public EquipmentInfo currentEquipment { get; private set; }
	public EquipmentSalvagePanel equipmentSalvagePanel { get; private set; }

	private bool playingFeedAnim = false;


	protected virtual void Awake()
	{
		// Starting with no item lets the event handlers skip their refresh until Init runs.
		currentEquipment = null;
	}//Awake

	protected virtual void Start()
	{
		equipButton.OnClick += EquipHandler;
		infoButton.OnClick += SalvageHandler;
		Singleton<EquipmentModel>.instance.UpdatedLook += UpdatedLook;

		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;

		// Fonts are applied once right away for the current language; later changes arrive through
		// the delegate.
		UpdateLanguage(LocalizationModel.currentLanguage);

		Singleton<EquipmentModel>.instance.EquipmentModifierChangedDelegate += EquipmentModifierChanged;
	}//Start

	private void EquipmentModifierChanged(int _uniqueID, EquipmentInfo _info)
	{
		// Matches by unique id, then rebuilds the row from the new info object, which replaces the
		// reference held by the row.
		if(currentEquipment != null && currentEquipment.uniqueID == _uniqueID)
		{
			Init(_info);
		}
	}//EquipmentModifierChanged

	void OnDestroy()
	{
		Singleton<EquipmentModel>.instance.UpdatedLook -= UpdatedLook;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
		Singleton<EquipmentModel>.instance.EquipmentModifierChangedDelegate -= EquipmentModifierChanged;
	}//OnDestroy

	/// <summary>
	/// Both arguments are ignored. Every row re-reads its own item's lookID, so any look change
	/// refreshes all rows.
	/// </summary>
	void UpdatedLook(EquipmentCategory category, EquipmentID newLookID)
	{
		if (currentEquipment != null)
		{
			mainIcon.SetSprite(currentEquipment.lookID.ToString());
		}
	}//UpdatedLook

	void UpdateLanguage(Language language)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText, language);
		Singleton<LocalizationModel>.instance.SetFont(categoryText, language);
		Singleton<LocalizationModel>.instance.SetFont(attributeText, language);
		Singleton<LocalizationModel>.instance.SetFont(equipText, language);
		Singleton<LocalizationModel>.instance.SetFont(equippedText, language);
		Singleton<LocalizationModel>.instance.SetFont(rarityText, language);

		if (currentEquipment != null)
		{
			Init(currentEquipment);
		}
	}//UpdateLanguage

	/// <summary>
	/// The argument is inverted: true deactivates the row. Event subscriptions stay active while
	/// the row is hidden.
	/// </summary>
	public virtual void Hide(bool iHide)
	{
		gameObject.SetActive(!iHide);
	}//Hide

	public virtual void SetItemActive(bool iShow)
	{
		mainIcon.gameObject.SetActive(iShow);
		lockedIcon.SetActive(iShow);
		// The new marker is always turned off here; Init turns it back on for items flagged as
		// new.
		newIcon.SetActive(false);
		titleText.gameObject.SetActive(iShow);
		categoryText.gameObject.SetActive(iShow);
		attributeText.gameObject.SetActive(iShow);
		infoButton.gameObject.SetActive(iShow);
		equipButton.gameObject.SetActive(iShow);
	}//SetItemActive
	
	public void Clear()
	{
		currentEquipment = null;
		Hide(true);
	}//Clear
	
	public void Init(EquipmentInfo newEquipmentInfo)
	{
		Hide(false);
		SetItemActive(true);
		// Equipped items get no equip button.
		equipButton.gameObject.SetActive(!newEquipmentInfo.equipped);

		EquipmentModel model = Singleton<EquipmentModel>.instance;

		currentEquipment = newEquipmentInfo;
		if (currentEquipment == null)
		{
			return;
		}

		newIcon.SetActive(newEquipmentInfo.isNew);
		categoryText.text = string.Empty;
		switch (currentEquipment.rarity)
		{
			case rarityCommon:
				// The level shown is level / 10 with integer division, with a minimum of 1. For
				// example, 25 shows "Lv. 2", while 5 and the -1 default both show "Lv. 1".
				categoryText.text = GHTool.Format("<#C2C2C2>Lv. " + Mathf.Max(1, Mathf.FloorToInt(currentEquipment.level/10)) + "</color>");
				rarityText.text = " ";
				titleText.text = LocalizationModel.GetLocalizedString(currentEquipment.equipmentID.ToString());
					break;
			case rarityRare:
				categoryText.text = GHTool.Format("<#C2C2C2>Lv. " + Mathf.Max(1, Mathf.FloorToInt(currentEquipment.level/10)) + "</color>");
				rarityText.text = GHTool.Format("<#5F8EED>"+GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty)+"</color>");
				titleText.text = GHTool.Format("<#5F8EED>"
				                               + LocalizationModel.GetLocalizedString(currentEquipment.equipmentID.ToString())
				                               + "</color>");
				break;
			case rarityLegendary:
				categoryText.text = GHTool.Format("<#C2C2C2>Lv. " + Mathf.Max(1, Mathf.FloorToInt(currentEquipment.level/10)) + "</color>");
				rarityText.text = GHTool.Format("<#F9D224>" +
					GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>");
				titleText.text = GHTool.Format("<#F9D224>"
				                               + LocalizationModel.GetLocalizedString(currentEquipment.equipmentID.ToString()));
				break;
		}

		// The item's own level is passed explicitly, and BonusModel formats the amount for the
		// bonus type.
		attributeText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(currentEquipment.GetBonusAmount(false, currentEquipment.level), currentEquipment.bonusType);

		mainIcon.SetSprite(currentEquipment.lookID.ToString());
		
		lockedIcon.SetActive(currentEquipment.locked);

		equipText.text = LocalizationModel.GetLocalizedString("EQUIP");
	}//Init

	/// <summary>
	/// Acts only when the state changes, so repeated calls with the same value do nothing. While
	/// playing, the info button is ignored.
	/// </summary>
	public void FeedAnim(bool iPlay)
	{
		if (iPlay && !playingFeedAnim)
		{
			playingFeedAnim = true;
			equipButton.GetComponent<tk2dSprite>().color = Color.gray;
		}
		else if (!iPlay && playingFeedAnim)
		{
			playingFeedAnim = false;
			equipButton.GetComponent<tk2dSprite>().color = Color.white;
		}
	}//FeedAnim







	protected void EquipHandler()
	{
		// Equips through the controller, then clears the item's new flag and lets listeners update
		// their new markers for that category.
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);

		Singleton<EquipmentController>.instance.EquipEquipment(currentEquipment);
		currentEquipment.MarkAsSeen();
		newIcon.SetActive(false);
		Singleton<EquipmentModel>.instance.UpdateNewIcons.Invoke(currentEquipment.category);
	}//EquipHandler

	/// <summary>
	/// Init does not touch the equipped label or the background, so they are set separately here.
	/// </summary>
	public void UpdateEquipmentState(bool isEquipped)
	{
		equipButton.gameObject.SetActive(isEquipped == false);
		equippedText.gameObject.SetActive(isEquipped == true);
		backgroundSprite.color = (isEquipped == true ? equippedColor : nonEquippedColor);  
	}

	public void SalvageHandler()
	{
		// While the feed state is on, taps on the info button do nothing.
		if (playingFeedAnim == false)
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);

			EquipmentSalvagePanel salvagePanel = Singleton<PanelModel>.instance.CreateEquipmentSalvagePanel();
			salvagePanel.InitPanel(currentEquipment);
			// The panel reference is kept so it can be read through equipmentSalvagePanel.
			equipmentSalvagePanel = salvagePanel;

			currentEquipment.MarkAsSeen();
			newIcon.SetActive(false);
			Singleton<EquipmentModel>.instance.UpdateNewIcons.Invoke(currentEquipment.category);
			if (InfoButtonClickedDelegate != null)
			{
				InfoButtonClickedDelegate(equipmentSalvagePanel);
			}
		}
	}//SalvageHandler

}//EquipmentListItemScript
