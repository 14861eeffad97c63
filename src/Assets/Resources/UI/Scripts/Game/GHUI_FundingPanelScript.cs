/*
 * Fills a purchase panel with two diamond packs that IAPModel picks for a needed amount, then buys
 * whichever pack the player taps. Initialize must run before either button is used. It fetches the
 * model, applies localized fonts and texts, stores the purchase context, selects both packs and
 * wires the button handlers. Each handler plays a tap sound and passes its pack, with the stored
 * purchaseType and itemName, to PurchaseIAP.
 */
using UnityEngine;
using TMPro;

public class FundingPanelScript : PanelScript
{
	public tk2dUIItem buyEnoughButton;
	public tk2dUIItem buyValueButton;

	public TextMeshPro enoughDiamondsPrice;
	public TextMeshPro enoughDiamondsTitle;
	public TextMeshPro enoughDiamondsDescription;

	public TextMeshPro valueDiamondsPrice;
	public TextMeshPro valueDiamondsTitle;
	public TextMeshPro valueDiamondsDescription;

	private int amountNeeded;
	private IAPModel iapModel;

	private IAPItem valuePack;
	private IAPItem enoughPack;

	/// <summary>
	/// Stays Unknown and empty until Initialize stores the context that each purchase forwards.
	/// </summary>
	private PurchaseType purchaseType = PurchaseType.Unknown;
	private string itemName = string.Empty;
	
	public void Initialize(int amountNeeded,PurchaseType _purchaseType, string _itemName)
	{
		// The model is fetched on the first call and reused on later calls.
		if (iapModel == null)
		{
			iapModel = Singleton<IAPModel>.instance;
		}
		Language currentLanguage = LocalizationModel.currentLanguage;
		Singleton<LocalizationModel>.instance.SetFont(enoughDiamondsPrice, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(enoughDiamondsTitle, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(enoughDiamondsDescription, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(valueDiamondsPrice, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(valueDiamondsTitle, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(valueDiamondsDescription, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFontAndText(title, currentLanguage, "FUNDING_PANEL_TITLE");
		purchaseType = _purchaseType;
		itemName = _itemName;

		// The handlers read enoughPack and valuePack when clicked, so they buy whatever packs the
		// latest Initialize selected.
		buyEnoughButton.OnClick += BuyEnoughButtonHandler;
		buyValueButton.OnClick += BuyValueButtonHandler;

		this.amountNeeded = amountNeeded;
		enoughPack = iapModel.GetCheapDiamondPack(amountNeeded);
		valuePack = iapModel.GetValueDiamondPack(amountNeeded);
		enoughDiamondsPrice.text = iapModel.GetFormattedPrice(enoughPack).ToString();
		enoughDiamondsTitle.text = LocalizationModel.GetLocalizedString("JUST_ENOUGH_PACK_TITLE");
		// Shows the pack's amount, a space, then the localized diamonds word, for example 100
		// followed by that word.
		enoughDiamondsDescription.text = IAPModel.GetIAPAmount(enoughPack).ToString() + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
		valueDiamondsPrice.text = iapModel.GetFormattedPrice(valuePack).ToString();
		valueDiamondsTitle.text = LocalizationModel.GetLocalizedString("VALUE_PACK_TITLE");
		valueDiamondsDescription.text = IAPModel.GetIAPAmount(valuePack).ToString()+ " " +  LocalizationModel.GetLocalizedString("DIAMONDS");
	}

	protected void BuyEnoughButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<IAPModel>.instance.PurchaseIAP(enoughPack, purchaseType, itemName);
	}

	protected void BuyValueButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<IAPModel>.instance.PurchaseIAP(valuePack, purchaseType, itemName);
	}
}
