using UnityEngine;
using TMPro;

/// <summary>
/// One diamond pack of the bank and the perk tab: its title, amount and price; the buy button purchases it
/// </summary>
public class IAPPanelSlotScript : MonoBehaviour
{
	public TextMeshPro titleText;
	public TextMeshPro amountText;
	public TextMeshPro priceText;
	public tk2dUIItem buyButton;

	public IAPItem iapItem { get; private set; }

	void Awake()
	{
		buyButton.OnClick += BuyButtonHandler;
	}

	void OnDestroy()
	{
		buyButton.OnClick -= BuyButtonHandler;
	}

	public void Init(IAPItem iIAPItem)
	{
		iapItem = iIAPItem;

		Singleton<LocalizationModel>.instance.SetFontAndText(titleText, LocalizationModel.currentLanguage, IAPModel.GetDefaultIAPTitle(iapItem));
		amountText.text = IAPModel.GetIAPAmount(iapItem) + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
		priceText.text = Singleton<IAPModel>.instance.GetFormattedPrice(iapItem).ToString();
	}

	void BuyButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<IAPModel>.instance.PurchaseIAP(iapItem, PurchaseType.Bank, GHTool.GetEnumString(iapItem));
	}
}
