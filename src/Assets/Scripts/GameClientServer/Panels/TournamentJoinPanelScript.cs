/// <summary>
/// Shows the next tournament's rules; yes joins it
/// </summary>
public class TournamentJoinPanelScript : PanelScript
{
    protected override void Awake()
    {
        base.Awake();
        SetTitle("TOURNAMENT");
        description.text = Singleton<TournamentModel>.instance.GetTournamentRules();
    }

    protected override void YesButtonHandler()
    {
        Singleton<TournamentModel>.instance.JoinTournament(() => {
            Singleton<PanelModel>.instance.CreateTournamentLoaderboardPanel();
        });

        base.YesButtonHandler();
    }
}
