/// <summary>
/// Alert and confirmation panels: a title, a description and yes/no buttons, all of them PanelScript's own
/// </summary>
public class AlertPanelScript : PanelScript
{
}
