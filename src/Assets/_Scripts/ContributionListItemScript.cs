/*
 * Fills one row of a contribution ranking. Init sets the rank, name and damage texts, stripes the
 * row by rank parity, and shows a border when the row's player ID matches ClanModel's current
 * player. Start subscribes to profile edits and info-button taps, and OnDestroy removes both
 * handlers so the singletons keep no reference to a destroyed row. The stored playerID ties these
 * together: a profile edit renames only the matching row, and the info button looks that ID up in
 * the player's clan.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class ContributionListItemScript : MonoBehaviour
{
    public tk2dSprite rankBg, nameBg, damageBg;
    public TextMeshPro rankText;
    public Text nameText;
    public TextMeshPro damageText;
    public tk2dUIItem infoButton;
    public GameObject playerBorder;
    string playerID;

    /// <summary>
    /// Stripe shades: color1 and color2 are used for even ranks, color3 and color4 for odd ranks,
    /// with the name cell slightly darker than the rank and damage cells.
    /// </summary>
    private Color color1 = new Color(66.0f/255.0f, 66.0f/255.0f, 86.0f/255.0f, 1f);
    private Color color2 = new Color(58.0f/255.0f, 58.0f/255.0f, 76.0f/255.0f, 1f);
    private Color color3 = new Color(88.0f/255.0f, 88.0f/255.0f, 115.0f/255.0f, 1f);
    private Color color4 = new Color(78.0f/255.0f, 78.0f/255.0f, 102.0f/255.0f, 1f);

    // Use this for initialization
    void Start ()
    {
        Singleton<AccountModel>.instance.playerProfileDataEditedDelegate += PlayerProfileDataEditedHandler;
        infoButton.OnClick += InfoButtonHandler;
    }

    void OnDestroy()
    {
        Singleton<AccountModel>.instance.playerProfileDataEditedDelegate -= PlayerProfileDataEditedHandler;
        infoButton.OnClick -= InfoButtonHandler;
    }

    public void Init(int iRank, string iName, int iDamageDealt, string iPlayerID)
    {
        playerID = iPlayerID;
        Language lang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(rankText, lang);
        Singleton<LocalizationModel>.instance.SetFont(damageText, lang);

        // For example, rank 4 gives 4 % 2 == 0 and takes the darker even pair, while rank 3 takes
        // the lighter odd pair.
        if (iRank % 2 == 0)
        {
            rankBg.color = color1;
            nameBg.color = color2;
            damageBg.color = color1;
        }
        else
        {
            rankBg.color = color3;
            nameBg.color = color4;
            damageBg.color = color3;       
        }

        // The local player's own row shows the profile name from AccountModel rather than the
        // passed name, so a name edited locally appears even if the list data is older.
        if (playerID == Singleton<AccountModel>.instance.supportCode)
        {
            nameText.text = Singleton<AccountModel>.instance.playerProfileData.playerName;
        }
        else
        {
            nameText.text = iName;
        }

        // An empty name blanks the rank and damage cells, leaving a striped row with no numbers.
        // Only string.Empty is tested here, so a null name still shows the numbers.
        if (iName != string.Empty)
        {
            rankText.text = iRank + string.Empty;
            damageText.text = iDamageDealt + string.Empty;
        }
        else
        {
            rankText.text = string.Empty;
            damageText.text = string.Empty;
        }

        // The null test comes first because ClanModel.player may be unset.
        if (Singleton<ClanModel>.instance.player != null && iPlayerID == Singleton<ClanModel>.instance.player.playerID)
        {
            playerBorder.SetActive(true);
        }
        else
        {
            playerBorder.SetActive(false);
        }
    }

    void PlayerProfileDataEditedHandler(ClanMember newPlayerData)
    {
        // Each row compares the edited ID with its own, so rows for other players ignore the
        // event.
        if (newPlayerData != null && playerID == newPlayerData.playerID)
        {
            nameText.text = newPlayerData.playerName;
        }
    }


    void InfoButtonHandler()
    {
        if (!string.IsNullOrEmpty(playerID))
        {
            // Without a clan, nothing happens, not even the tap sound.
            if (Singleton<ClanModel>.instance.myClan != null)
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
                ClanMember member = Singleton<ClanModel>.instance.myClan.GetMember(playerID);
                if (member != null)
                {
                    // Fills in a missing clan code from the current clan before the info panel
                    // opens.
                    if (string.IsNullOrEmpty(member.clanCode))
                    {
                        member.clanCode = Singleton<ClanModel>.instance.myClan.clanID;
                    }
                    Singleton<PanelModel>.instance.CreateMemberInfoPanel(member, false, false);
                }
                else
                {
                    // Shown when the row's ID is not among the clan's members.
                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", LocalizationModel.GetLocalizedString("NOT_IN_CLAN"), null, null);
                }
            }
        }
    }
}
