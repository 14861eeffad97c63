/*
 * Searches for a clan by a five-character code typed into an input field, and opens that clan's
 * info panel when it is found.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class ClanFindPanel : PanelScript
{
    public tk2dUIItem searchButton;
    public UnityEngine.UI.InputField inputField;
    public Canvas canvas;

    protected override void Awake()
    {
        base.Awake();
        this.canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
        this.searchButton.OnClick += this.SearchButtonClicked;
    }

    private void SearchButtonClicked()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        // The pattern allows only ASCII letters and digits and also matches an empty string, which
        // the length check then rejects. For example, "AB12!" fails here, and "AB12" fails the
        // length test.
        var regex = new Regex(@"^[a-zA-Z0-9]*$");
        if (regex.IsMatch(inputField.text))
        {
            if (inputField.text.Length != 5)
            {
                Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_FIND_LENGTH_ERROR");
                return;
            }
            Singleton<ClanController>.instance.ClanFind(inputField.text, new Action<Clan>(this.SearchCompleted_Callback));    
        }
        else
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_FIND_ALPHANUMERIC_ERROR");
        }
    }

    private void SearchCompleted_Callback(Clan clan)
    {
        if (clan == null)
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_FIND_ERROR");
            return;
        }
        Singleton<PanelModel>.instance.CreateClanInfoPanel(clan, false);
        // The panel is registered only after a clan is found, so ClanController can later destroy
        // it together with the other clan panels.
        Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
    }
}
