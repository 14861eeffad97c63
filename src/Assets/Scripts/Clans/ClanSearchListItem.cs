/*
 * One row of the clan search list. Init fills in the name, quest score, member count and icon,
 * tints alternate rows, and subscribes to clicks. A click adds a screen blocker and looks up the
 * clan by id, and the callback removes the blocker and opens the clan info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanSearchListItem : MonoBehaviour
{
	public tk2dUIItem button;

	public Text clanNameText;
	public TextMeshPro clanQuestText;
	public TextMeshPro clanMemberCountText;
	public tk2dSprite clanIconSprite;
	private ClanIconID clanIcon;

    public tk2dSprite background;
    public Color alternateBGColor;
	private Clan itemsClan;

	private int screenBlockerID;
	
	public void Init(Clan clan, bool isAltBG)
	{
		itemsClan = clan;
		button.OnClick += OnClanListItemClicked;
		clanNameText.text = itemsClan.name;
		clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + itemsClan.score;
		// The capacity shown is fixed at 50, so 12 members reads "12/50".
		clanMemberCountText.text = itemsClan.MemberCount + "/50";
		Singleton<LocalizationModel>.instance.SetFont(clanQuestText, LocalizationModel.currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(clanMemberCountText, LocalizationModel.currentLanguage);
        clanIconSprite.SetSprite(clan.clanIconID.GetEnumString());
        if (isAltBG)
        {
            background.color = alternateBGColor;
        }
	}

	private void OnClanListItemClicked()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		screenBlockerID = ScreenBlocker.Add(15f, true);
		Singleton<ClanController>.instance.ClanFind(itemsClan.clanID, ClanFindComplete);
	}

	private void ClanFindComplete(Clan retClan)
	{
		ScreenBlocker.Remove(screenBlockerID);
		// The result is passed on without a null check, and false is the second argument to the
		// info panel.
		Singleton<PanelModel>.instance.CreateClanInfoPanel(retClan, false);
	}
}
