using System.Collections.Generic;
using System.Text;
using TMPro;

/// <summary>
/// Shows the current tournament's leaderboard as the server sends it; its prizes; yes collects them once it has ended
/// </summary>
public class TournamentLeaderboardPanelScript : PanelScript
{
    public TextMeshPro leaderboardText;
    public TextMeshPro rankText;
    public tk2dUIItem allRewardsButton;

    protected override void Awake()
    {
        base.Awake();
        allRewardsButton.OnClick += () => {
            Singleton<PanelModel>.instance.CreateTournamentAllRewardsPanel();
        };
        SetTitle("TOURNAMENT");
        Singleton<TournamentModel>.instance.GetTournamentLeaderboard(ShowLeaderboard, (string error) => {
            SetDescription(error);
        });
    }

    protected override void YesButtonHandler()
    {
        if (Singleton<TournamentModel>.instance.tournamentStatus == TournamentStatus.Ended)
        {
            Singleton<TournamentModel>.instance.CollectReward();
        }

        base.YesButtonHandler();
    }

    void ShowLeaderboard(Dictionary<string, object> data)
    {
        if (this == null)
        {
            return;
        }

        StringBuilder rows = new StringBuilder();
        List<object> players = data.ContainsKey("leaderboard") ? data["leaderboard"] as List<object> : null;
        if (players != null)
        {
            foreach (object player in players)
            {
                Dictionary<string, object> playerDict = player as Dictionary<string, object>;
                rows.AppendLine(GHTool.GetValueOrDefault("rank", playerDict, 0) + ". " + GHTool.GetValueOrDefault("name", playerDict, string.Empty) + "  " + GHTool.GetValueOrDefault("score", playerDict, 0));
            }
        }
        leaderboardText.text = rows.ToString();

        Dictionary<string, object> self = data.ContainsKey("player_self") ? data["player_self"] as Dictionary<string, object> : null;
        rankText.text = LocalizationModel.GetLocalizedString("RANK") + " " + GHTool.GetValueOrDefault("rank", self, 0);
    }
}
