/// <summary>
/// The test build's panel of test buttons; everything it does is PanelScript's own
/// </summary>
public class TestButtonPanelScript : PanelScript
{
}
