/// <summary>
/// Asks the player to rate the game; yes opens the store page
/// </summary>
public class RateGamePanelScript : PanelScript
{
    protected override void YesButtonHandler()
    {
        Singleton<PlayerModel>.instance.hasRatedGame = true;
        Singleton<AdsModel>.instance.ShowRateGamePage();

        base.YesButtonHandler();
    }
}
