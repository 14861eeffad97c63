/// <summary>
/// The calculator panel opened from the options panel; everything it does is PanelScript's own
/// </summary>
public class CalculatorPanelScript : PanelScript
{
}
