/*
 * Shows one clan row of a leaderboard, and when its info button is tapped, fetches that clan again
 * by ID and opens its info panel. Init stores the clan and fills in the texts, icon, alternate
 * colours and own-clan border. The click handler blocks the screen, and the find callback lifts
 * that block and shows the result.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClanLeaderboardListItem : MonoBehaviour
{
	public TextMeshPro rankText;
    public Text clanNameText;
    public TextMeshPro clanQuestText;
    public tk2dSprite clanIconSprite;
    public tk2dSprite rankBG;
    public tk2dSprite clanBG;
    public tk2dSprite clanQuestBG;
    public Color rankAltColor;
    public Color clanAltColor;
    public Color clanQuestAltColor;
    public tk2dUIItem infoButton;
    public GameObject myClanBorder;

    /// <summary>
    /// Shared by InfoButtonHandler and ClanFindComplete so that the callback removes the same
    /// blocker the click added.
    /// </summary>
    private int screenBlockerID;
    private Clan clan;

    private void Start()
    {
        // Paired with the unsubscribe in OnDestroy so that a destroyed row leaves no handler on
        // the button.
        this.infoButton.OnClick += InfoButtonHandler;
    }

    private void OnDestroy()
    {
        this.infoButton.OnClick -= InfoButtonHandler;
    }

    public void Init(Clan clan, bool changeBG)
    {
        this.clan = clan;
        if (changeBG)
        {
            this.rankBG.color = this.rankAltColor;
            this.clanBG.color = this.clanAltColor;
            this.clanQuestBG.color = this.clanQuestAltColor;
        }

        Language currentLanguage = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(this.rankText, currentLanguage);
        Singleton<LocalizationModel>.instance.SetFont(this.clanQuestText, currentLanguage);
        
        this.rankText.text = clan.rank.ToString();
        this.clanNameText.text = clan.name;
        this.clanQuestText.text = clan.score.ToString();
        clanIconSprite.SetSprite(GHTool.GetEnumString(this.clan.clanIconID));

        // The border marks the player's own clan by matching clan IDs; for a player with no clan,
        // every row hides it.
        if (Singleton<ClanModel>.instance.myClan != null && clan.clanID == Singleton<ClanModel>.instance.myClan.clanID)
        {
            this.myClanBorder.SetActive(true);
            return;
        }
        myClanBorder.SetActive(false);
    }

    private void InfoButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        this.screenBlockerID = ScreenBlocker.Add(15f, true);
        Singleton<ClanController>.instance.ClanFind(this.clan.clanID, this.ClanFindComplete);
    }

    private void ClanFindComplete(Clan retClan)
    {
        ScreenBlocker.Remove(screenBlockerID);
        Singleton<PanelModel>.instance.CreateClanInfoPanel(retClan, false);
    }
}
