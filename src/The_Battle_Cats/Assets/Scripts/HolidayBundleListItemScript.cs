/*
 * A promo list item for a holiday bundle. In Awake it subscribes to game-load, language, IAP and
 * button events, and it unsubscribes from the singleton events in OnDestroy. Once the game loads
 * it refreshes its localized text and removes itself if the promo is over and no email is stored.
 * A click shows reward instructions for a stored email. Otherwise it asks the server for an email,
 * then either stores it and shows the instructions or opens an email or bundle panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class HolidayBundleListItemScript : MonoBehaviour
{
	private void Awake()
	{
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
		Singleton<IAPModel>.instance.IAPInitializedDelegate += IAPInitializedHandler;
        Singleton<IAPModel>.instance.iAPPurchasedDelegate += iAPPurchasedHandler;
        button.OnClick += OnButtonClick;
	}

	private void OnDestroy()
	{
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
		Singleton<IAPModel>.instance.IAPInitializedDelegate -= IAPInitializedHandler;
        Singleton<IAPModel>.instance.iAPPurchasedDelegate -= iAPPurchasedHandler;
	}

    private void GameLoadedHandler()
    {
        LanguageChanged(LocalizationModel.currentLanguage);
        // The end date arrives as a string from server vars and is parsed with DateTime.Parse,
        // then compared with UtcNow.
        DateTime endTime = DateTime.Parse(ServerVarsModel.holidayBundleEndDate);

        // A player who already has a stored email keeps the item after the end date; only the
        // server's expired flag removes it for them.
        if (ServerVarsModel.holidayBundleExpired || (DateTime.UtcNow >= endTime && string.IsNullOrEmpty(Singleton<PlayerModel>.instance.holidayBundleEmail)))
        {
            Destroy(gameObject);
        }        
    }

    private void iAPPurchasedHandler(IAPItem iAPItem)
    {
        switch(iAPItem)
        {
            case IAPItem.special1:
                // Only the special1 purchase affects this item. LanguageChanged also hides this
                // text, so nothing in this script ever shows it.
                priceText.gameObject.SetActive(false);
                break;
            default:
                break;
        }    
    }

	private void IAPInitializedHandler()
	{
		LanguageChanged(LocalizationModel.currentLanguage);
	}

    private void LanguageChanged(Language language)
    {
        Singleton<LocalizationModel>.instance.SetFontAndText(title, "BUNDLE_PANEL_TITLE");
        Singleton<LocalizationModel>.instance.SetFontAndText(description, "BUNDLE_TEXT_1");
        Singleton<LocalizationModel>.instance.SetFontAndText(buttonDesc, "MORE_INFO");
        priceText.gameObject.SetActive(false);
    }

	private void OnButtonClick()
	{
        Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap, AudioGroupEnum.SoundEffects, 1f);
        CheckPromoStatus();
    }

    private void CheckPromoStatus()
    {
        if(!string.IsNullOrEmpty(Singleton<PlayerModel>.instance.holidayBundleEmail))
        {
            // The stored email is wrapped in a TextMeshPro color tag and inserted into the
            // localized instructions.
            string body = GHTool.Format(LocalizationModel.GetLocalizedString("BUNDLE_REWARD_INSTRUCTIONS_WITH_ACC"), "<#AAF4F7>" + Singleton<PlayerModel>.instance.holidayBundleEmail + "</color>");
            Singleton<PanelModel>.instance.CreateAlertPanel("BUNDLE_PANEL_TITLE", body);
        }
        else
        {
            // Blocks the screen while the request is pending. The blocker is removed first in the
            // callback, whatever the outcome.
            int blockerID = ScreenBlocker.Add(30f);

            ServerAPI.CheckHolidayBundle(delegate (ServerResponse response)
            {
                ScreenBlocker.Remove(blockerID);

                if (response.IsSuccess)
                {
                    string email = response.GetValueOrDefault<string>("holiday_bundle_email", null);

                    if (!string.IsNullOrEmpty(email))
                    {
                        Singleton<PlayerModel>.instance.holidayBundleEmail = email;
                        // The email is now set, so this call takes the first branch and shows the
                        // alert without another request.
                        CheckPromoStatus();
                    }
                    else
                    {
                        // A successful response with no email opens the email entry panel.
                        Singleton<PanelModel>.instance.CreateBundleEmailPanel();
                    }
                }
                else
                {
                    // A failed request falls back to the general bundle panel.
                    Singleton<PanelModel>.instance.CreateBundlePanel();
                }
            });
        }      
    }

    /// <summary>
    /// Assigned in the inspector. The button must be set before Awake, where its click event is
    /// subscribed.
    /// </summary>
    public tk2dUIItem button;
	public TextMeshPro title;
	public TextMeshPro description;
	public TextMeshPro buttonDesc;
    public TextMeshPro priceText;
}
