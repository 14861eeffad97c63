using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the prizes of every rank range of the tournament
/// </summary>
public class TournamentAllRewardsPanelScript : PanelScript
{
    public GameObject rewardItemPrefab;
    public GameObject rewardItemContainer;
    public float rewardItemSpacing = 1f;

    protected override void Awake()
    {
        base.Awake();
        SetTitle("TOURNAMENT_REWARDS");

        List<PrizeInfo> prizes = Singleton<TournamentModel>.instance.GetAllTournamentPrizes();
        for (int i = 0; i < prizes.Count; i++)
        {
            GameObject itemObject = Instantiate(rewardItemPrefab, rewardItemContainer.transform);
            itemObject.transform.localPosition = Vector3.down * rewardItemSpacing * i;

            string ranks = prizes[i].startRank == prizes[i].endRank ? prizes[i].startRank.ToString() : prizes[i].startRank + " - " + prizes[i].endRank;
            itemObject.GetComponent<TournamentRewardItem>().SetTexts("RANK", ranks, prizes[i]);
        }
    }
}
