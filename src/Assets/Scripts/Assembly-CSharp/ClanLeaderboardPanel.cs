/*
 * Builds the clan leaderboard: a scrolling list of top clans plus up to three fixed rows for the
 * clan above the player's clan, the player's clan and the clan below. Init creates each row from
 * listItemPrefab and removes the blocker held in screenBlockerID. Update moves a scroll indicator
 * in step with the scroll position.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClanLeaderboardPanel : PanelScript
{
    [Header("Scroll List")]
    public Canvas canvas;
    public GameObject canvasContainer;
    public GameObject bottomListItemsCanvas;
    public ScrollRect scrollRect;
    public RectTransform scrollListContent;
    public GameObject listItemPrefab;
    public ClanLeaderboardListItem clanleaderboardListItemPrefab;
    public tk2dUIItem bigButtonTop;
    public tk2dUIItem bigButtonBottom;
    public TextMeshPro clankRank1Text;
    public GameObject scrollIndicator;

    private int screenBlockerID;
    /// <summary>
    /// Here x and y are the indicator's local y at the bottom and at the top of the scroll range,
    /// not a 2D point.
    /// </summary>
    private Vector2 scrollBarPos = new Vector2(-3.2f,5.94f);
    /// <summary>
    /// Fixed slots for the above, own and below rows, spaced 1.4 apart vertically.
    /// </summary>
    private Vector3 bottomListItemPos1 = new Vector3(0.01f, -5.539996f, -1.2f);
    private Vector3 bottomListItemPos2 = new Vector3(0.01f, -6.939996f, -1.2f);
    private Vector3 bottomListItemPos3 = new Vector3(0.01f, -8.339996f, -1.2f);
    
    private void Start ()
	{
        this.canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
        bigButtonTop.OnClick += BigCloseButtonHandler;
        bigButtonBottom.OnClick += BigCloseButtonHandler;
    }

	private void Update ()
    {
        // verticalNormalizedPosition is 1 at the top and 0 at the bottom, so the indicator runs
        // from 5.94 down to -3.2; at halfway, 0.5, it sits at 1.37.
        scrollIndicator.transform.localPosition = new Vector3(scrollIndicator.transform.localPosition.x, Mathf.Lerp(scrollBarPos.x, scrollBarPos.y, scrollRect.verticalNormalizedPosition), scrollIndicator.transform.localPosition.z);
    }

    public void Init(Clan aboveClan, Clan playersClanInfo, Clan belowClan, List<Clan> leaderboardClans)
    {
        // A result with nothing in it at all is treated as a failed request: the panel closes and
        // an error alert appears.
        if (aboveClan == null && playersClanInfo == null && belowClan == null && leaderboardClans == null)
        {
            DestroyPanel();
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
            return;
        }
        if (aboveClan != null)
        {
            InstantiateLeaderboardListItem(aboveClan, true, bottomListItemsCanvas.transform, bottomListItemPos1);
        }
        if (playersClanInfo != null)
        {
            InstantiateLeaderboardListItem(playersClanInfo, false, bottomListItemsCanvas.transform, bottomListItemPos2);
        }
        if (belowClan != null)
        {
            InstantiateLeaderboardListItem(belowClan, true, bottomListItemsCanvas.transform, bottomListItemPos3);
        }
        if (leaderboardClans != null)
        {
            for (int i = 0; i < leaderboardClans.Count; i++)
            {
                // Rows at odd indices get the alternate colours; for example, the second and
                // fourth rows are tinted.
                InstantiateLeaderboardListItem(leaderboardClans[i], i % 2 == 1, scrollListContent, Vector3.one + Vector3.forward * -1.1f);
            }
        }
        this.clankRank1Text.gameObject.SetActive(false);
        // The rank 1 label shows only when no clan ranks above the player's clan and the player's
        // clan reports rank 1.
        if (aboveClan == null && playersClanInfo != null && playersClanInfo.rank == 1)
        {
            this.clankRank1Text.gameObject.SetActive(true);
        }
        ScreenBlocker.Remove(this.screenBlockerID);
    }

    private void InstantiateLeaderboardListItem(Clan clan, bool changeBGColour, Transform parent, Vector3 localPosition)
    {
        GameObject item = Instantiate(this.listItemPrefab);
        ClanLeaderboardListItem clanLeaderboardListItem = item.GetComponent<ClanLeaderboardListItem>();
        clanLeaderboardListItem.Init(clan, changeBGColour);
        // Parenting with worldPositionStays set to false keeps the prefab's local values, which
        // are then overwritten with unit scale and the given position.
        clanLeaderboardListItem.transform.SetParent(parent, false);
        clanLeaderboardListItem.transform.localScale = Vector3.one;
        clanLeaderboardListItem.transform.localPosition = localPosition;
    }
}
