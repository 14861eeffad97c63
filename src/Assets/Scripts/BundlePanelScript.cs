/*
 * Shows a holiday bundle offer with localized text, an end date and a store price, plus a button
 * that opens an external web page. RefreshPanel fills the labels on Start and again on every
 * language change. Pressing buy starts a purchase of IAPItem.special1. The panel listens to the
 * IAP purchased event and closes when that item completes, unsubscribing in OnDestroy.
 */
using System;

public class BundlePanelScript : PanelScript {
	
	public tk2dUIItem core1Button;
	public tk2dUIItem buyButton;
	
	public TMPro.TextMeshPro[] textArray;
	
	public TMPro.TextMeshPro panelTitle;
	
	public TMPro.TextMeshPro buyText;
	public TMPro.TextMeshPro priceText;
	
	protected override void Awake() {
		base.Awake();
		
		core1Button.OnClick += OnCore1ButtonClick;
		buyButton.OnClick += OnBuyButtonClick;
		
		Singleton<IAPModel>.instance.iAPPurchasedDelegate += iAPPurchasedHandler;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		Singleton<IAPModel>.instance.iAPPurchasedDelegate -= iAPPurchasedHandler;
	}

	private void Start() {
		RefreshPanel();
	}
	
	public override void UpdateLanguage(Language language) {
		base.UpdateLanguage(language);
		RefreshPanel();
	}
	
	public void RefreshPanel() {
		Singleton<LocalizationModel>.instance.SetFontAndText(panelTitle, "BUNDLE_PANEL_TITLE");
		// textArray needs at least seven entries, since indexes 0 through 6 are written.
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[0], "BUNDLE_TEXT_1");
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[1], "BUNDLE_TEXT_2");
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[2], IAPModel.GetDefaultIAPTitle(IAPItem.special1));
		// The opening and closing color tags are passed as the two format arguments, so the text
		// between those placeholders in the localized string is tinted.
		string buyString = GHTool.Format(LocalizationModel.GetLocalizedString("BUNDLE_TEXT_3"), "<#c10909>", "</color>");
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[3], buyString);
		
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[4], "BUNDLE_TEXT_4");
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[5], "BUNDLE_TEXT_5");
		
		
		// DateTime.Parse throws on an end-date string it cannot read, which would stop the refresh
		// before the buy and price labels are set.
		string countDownString = GHTool.Format(LocalizationModel.GetLocalizedString("BUNDLE_TEXT_6"), DateTime.Parse(ServerVarsModel.holidayBundleEndDate).ToShortDateString());
		Singleton<LocalizationModel>.instance.SetFontAndText(textArray[6], countDownString);
		
		// buy text
		Singleton<LocalizationModel>.instance.SetFontAndText(buyText, "BUY");
		
		Singleton<LocalizationModel>.instance.SetFontAndText(priceText, Singleton<IAPModel>.instance.GetFormattedPrice(IAPItem.special1));
	}
	
	private void OnCore1ButtonClick() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap, AudioGroupEnum.SoundEffects);
		
		UnityEngine.Application.OpenURL("https://merch-store.example/collections/tap-titans");
	}
	
	private void OnBuyButtonClick() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap, AudioGroupEnum.SoundEffects);
		
		Singleton<IAPModel>.instance.PurchaseIAP(IAPItem.special1, PurchaseType.Bank, GHTool.GetEnumString(IAPItem.special1));
	}
	
	/// <summary>
	/// Purchases of any other item are ignored and the panel stays open.
	/// </summary>
	private void iAPPurchasedHandler(IAPItem iAPItem) {		
		if(iAPItem == IAPItem.special1 ) {
			DestroyPanel();
		}
	}
}
