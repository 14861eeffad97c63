/*
 * Support panel with three buttons. Awake wires each button's click to a handler that plays the
 * tap sound, then opens the help center, opens a support-request panel, or shows the player's
 * existing requests.
 */
using UnityEngine;

public sealed class SupportPanelScript : PanelScript
{
    public tk2dUIItem       helpCenterButton;
    public tk2dUIItem       requestSupportButton;
    public tk2dUIItem       viewTicketsButton;

    protected override void Awake()
    {
        // The base panel's Awake runs before the handlers are attached.
        base.Awake();
        helpCenterButton.OnClick += HelpCenterButtonHandler;
        requestSupportButton.OnClick += RequestSupportButtonHandler;
        viewTicketsButton.OnClick += ViewTicketsButtonHandler;
    }

    private void HelpCenterButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<ZendeskController>.instance.OpenHelpDesk();
    }

    private void RequestSupportButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<PanelModel>.instance.CreateRequestSupportPanel();
    }

    private void ViewTicketsButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<ZendeskController>.instance.OpenExistingTickets();
    }
}
