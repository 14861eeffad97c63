using UnityEngine;

/// <summary>
/// Lets the player send a support request to Zendesk
/// </summary>
public class RequestSupportPanelScript : PanelScript
{
    public tk2dUITextInput emailInputField;
    public tk2dUITextInput subjectInputField;
    public tk2dUITextInput descriptionInputField;

    protected override void Awake()
    {
        base.Awake();
        pressButtonDestroyPanel = false;
        emailInputField.Text = Singleton<AccountModel>.instance.email;
    }

    protected override void YesButtonHandler()
    {
        Singleton<ZendeskController>.instance.OpenCreateTicket(emailInputField.Text.Trim(), subjectInputField.Text, descriptionInputField.Text, "support", (bool success) => {
            if (success)
            {
                DestroyPanel();
            }
        });

        base.YesButtonHandler();
    }
}
