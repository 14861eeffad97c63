/*
 * Renders one clan chat row as one of four sections: member chat, system notice, shared perk or
 * clan level-up. Init hides every section and then calls one Init method chosen by the message
 * type. That method shows its section, sets the LayoutElement's minimum height and stores the same
 * height in a field that GetMessageHeight returns. Chat rows also attach button handlers that open
 * a small profile panel and can fetch clan members before showing a member-info panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// RequireComponent makes sure a LayoutElement exists on this object, so the GetComponent fallback
/// in InitChatMessage can find one when the field is not assigned.
/// </summary>
[RequireComponent(typeof(LayoutElement))]
public class ClanMessageListItem : MonoBehaviour {
    public LayoutElement layoutElement;

	[Header("Background")]
	public Image backgroundImage;
    public RectTransform backgroundImageTransform;

    [Header("Chat Message")]
    public GameObject chatMsgGO;
    public Color meTextHeaderColor;
    public Color meTextMsgColor;
    public Color meAvatarBackgroundColor;
    public Image backgroundHeaderImage;
    public tk2dSprite avatarSprite;
    public tk2dSprite avatarBackground;
    public Text memberNameText;
    public TMPro.TextMeshPro memberRoleText;
    public Text chatMsgText;
    public Text timeStampText;
    public Color youTextHeaderColor;
    public Color youTextMsgColor;
    public Color youAvatarBackgroundColor;
    public tk2dSprite myArrow;
    public tk2dSprite yourArrow;
    public tk2dUIItem clanChatViewProfilePanelButton;
    public BoxCollider clanChatViewProfilePanelButtonBoxCollider;
    public GameObject viewProfilePanel;
    public tk2dUIItem viewProfileButton;
    public tk2dUIItem closeViewProfilePanelButton;

    [Header("System Message")]
    public GameObject systemMsgGO;
    public Text sysMsgText;
    public Color joinMsgColor;
    public Color leaveMsgColor;
    public Color sysMsgColor;
    public Color promotionColor;
    public Color demotionColor;
    public Color kickColor;

    [Header("Perk Message")]
    public GameObject perkMsgGO;
    public tk2dSprite perkSprite;
    public Text perkHeaderText;
    public Text perkTypeText;
    public Text perkDescText;
    public Text perkTimeStampText;
    public Color perkMsgColor;

    [Header("Clan Dungeon Message")]
    public GameObject clanMsgGO;
    public tk2dSprite clanQuestSprite;
    public Text clanQuestHeaderText;
    public Text clanQuestDescText;
    public Text clanQuestTimeStampText;
    public Color clanMsgColor;

	/// <summary>
	/// Holds the last height written to layoutElement.minHeight. It stays 0.5 until an Init path
	/// sets it.
	/// </summary>
	private float minMessageHeight = 0.5f;

    /// <summary>
    /// Only messageType decides which arguments are read. Chat rows use most of them, perk rows use
    /// memberName, perkID, duration and timeStamp, and level-up rows read message as a level
    /// number. Every argument except the type has a default.
    /// </summary>
    public void Init(ClanMessageType messageType, string message = "", string memberPlayerId = "", string memberName = "", ClanRole clanRole = ClanRole.Member, AvatarID avatarID = AvatarID.Avatar1, System.Collections.Generic.HashSet<GlobalEventType> globalEventsMessageIsPartOf = null, string timeStamp = "", bool isMe = true, PerkID perkID = 0, float duration = 0f) {
        // All sections are hidden first so that only the one picked below is shown. A type the
        // switch does not handle leaves every section hidden and the height unchanged.
        chatMsgGO.SetActive(false);
        systemMsgGO.SetActive(false);
        perkMsgGO.SetActive(false);
        clanMsgGO.SetActive(false);

        switch (messageType) {
            case ClanMessageType.Message:
                InitChatMessage(message, memberPlayerId, memberName, timeStamp, isMe, clanRole, avatarID, globalEventsMessageIsPartOf);
            break;
            case ClanMessageType.Join:
                // For join, leave, promote, demote and kick, message fills the {0} placeholder of
                // the localized template. The text color is set after InitSystemMessage has
                // written the text.
                InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_WELCOME").Replace("{0}", message));
                sysMsgText.color = joinMsgColor;
            break;
            case ClanMessageType.Leave:
                InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_LEAVE").Replace("{0}", message));
                sysMsgText.color = leaveMsgColor;
                break;
            case ClanMessageType.Promote:
                InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_PROMOTE").Replace("{0}", message));
                sysMsgText.color = promotionColor;
                break;
            case ClanMessageType.Demote:
                InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_DEMOTE").Replace("{0}", message));
                sysMsgText.color = demotionColor;
                break;
            case ClanMessageType.Kick:
                InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_KICK").Replace("{0}", message));
                sysMsgText.color = kickColor;
                break;
            case ClanMessageType.SystemMessage:
                // This case shows a fixed literal and ignores message.
                InitSystemMessage("System message");
                sysMsgText.color = sysMsgColor;
                break;
            case ClanMessageType.MakeItRain:
                InitPerkMessage(memberName, perkID, duration, timeStamp);
                break;
            case ClanMessageType.LevelUp:
                InitClanDungeonMessage(message, timeStamp);
                break;
        }
    }

    private void InitChatMessage(string message, string memberPlayerId, string memberName, string timeStamp, bool isMe, ClanRole role, AvatarID avatarID, System.Collections.Generic.HashSet<GlobalEventType> globalEventsMessageIsPartOf) {
        // Covers the case where the serialized field was left empty; the required component makes
        // the lookup succeed.
        if (layoutElement == null) {
            layoutElement = GetComponent<LayoutElement>();
        }

        chatMsgGO.SetActive(true);
        // Each started block of 48 characters after the first adds 0.4 to the height and 0.2 to
        // the offset. At 100 characters, ceil(100/48) is 3, so height is 1.65+2*0.4=2.45 and
        // offset is 0.4. At 48 characters the result is 1.65 and 0. An empty message gives
        // ceil(0)=0, so height is 1.25 and offset is -0.2.
        float height = 1.65f + ((Mathf.CeilToInt(message.Length/48f) - 1) * 0.4f);
        float offset = ((Mathf.CeilToInt(message.Length/48f) - 1) * 0.2f);
		layoutElement.minHeight = height;
		minMessageHeight = height;
        backgroundImageTransform.sizeDelta = new Vector2(backgroundImageTransform.sizeDelta.x, height);
        // The tap collider height becomes 1.6 plus twice the offset (2.4 at 100 characters). The
        // profile panel moves up by the offset from its current local position, not from a fixed
        // one.
        clanChatViewProfilePanelButtonBoxCollider.size = new Vector3(clanChatViewProfilePanelButtonBoxCollider.size.x, 1.6f + 2 * offset, clanChatViewProfilePanelButtonBoxCollider.size.z);
        viewProfilePanel.transform.localPosition = new Vector3(viewProfilePanel.transform.localPosition.x, viewProfilePanel.transform.localPosition.y + offset, viewProfilePanel.transform.localPosition.z);

        chatMsgText.text = message;
        memberNameText.text = memberName;

        // The role label is the text localized from "CLAN_ROLE_" plus the role's enum string,
        // followed by ClanModel's role sprite string. SetFont then applies the current language's
        // font to this TextMeshPro label.
        memberRoleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + GHTool.GetEnumString(role)) + ClanModel.GetClanRoleSprite(role);
        LocalizationModel.instance.SetFont(memberRoleText, LocalizationModel.currentLanguage);
        avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(avatarID));

		// The event colors apply only when the set is non-null and contains Valentines. Only this
		// branch also recolors the member name; the normal branch leaves memberNameText's color as
		// it is.
		if (globalEventsMessageIsPartOf != null && globalEventsMessageIsPartOf.Contains(GlobalEventType.Valentines)) {
            Color valnetineTextColor = new Color(0.9254902f, 0.5568628f, 0.7764706f);
            Color valnetineHeaderColor = new Color(0.7607843f, 0.23529412f, 0.38431373f);
            Color valnetineNameColor = new Color(1f, 0.6156863f, 0.84313726f);
            Color valnetineAvatarBackgroundColor = new Color(0.39215687f, 0.11372549f, 0.11372549f);

			Color meBackground = valnetineTextColor;
			Color meHeader = valnetineHeaderColor;
			Color meAvatar = valnetineAvatarBackgroundColor;
            Color youName = valnetineTextColor;

			backgroundImage.color = isMe ? valnetineTextColor : meBackground;
			backgroundHeaderImage.color = isMe ? valnetineHeaderColor : meHeader;
			avatarBackground.color = isMe ? valnetineAvatarBackgroundColor : meAvatar;
			myArrow.color = valnetineTextColor;
			yourArrow.color = meBackground;
            memberNameText.color = isMe ? valnetineNameColor : youName;
		} else {
			backgroundImage.color = isMe ? meTextMsgColor : youTextMsgColor;
			backgroundHeaderImage.color = isMe ? meTextHeaderColor : youTextHeaderColor;
			avatarBackground.color = isMe ? meAvatarBackgroundColor : youAvatarBackgroundColor;
		}

        // Only the arrow on the sender's side is shown.
        myArrow.gameObject.SetActive(isMe);
        yourArrow.gameObject.SetActive(!isMe);

        float offsetValue = 0.2f;
        // Own messages are placed at world x +0.2 and other members' at -0.2. The background and
        // the chat section are both positioned in world space, not local space.
        backgroundImage.transform.position = new Vector3(isMe ? offsetValue : -offsetValue, backgroundImage.transform.position.y , backgroundImage.transform.position.z);
        chatMsgGO.transform.position = new Vector3(isMe ? offsetValue : -offsetValue, chatMsgGO.transform.position.y , chatMsgGO.transform.position.z);

        // Converts the raw timestamp string into elapsed-time text.
        timeStampText.text = GHTool.GetTimePassedString(timeStamp);

        // The handlers are added with += and capture this call's arguments, such as
        // memberPlayerId.
        clanChatViewProfilePanelButton.OnClick += () => {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            viewProfilePanel.gameObject.SetActive(true);
            // The close handler resets the scale to 0.5 instantly, so each opening animates from
            // half size to full size in 0.1 seconds.
            GHTool.ScaleTo(viewProfilePanel, new Vector3(1.0f, 1.0f, 1f), 0.1f, 0f, LeanTweenType.linear);
        };

        viewProfileButton.OnClick += () => {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            if (!string.IsNullOrEmpty(memberPlayerId)) {
                // A 15-second screen blocker covers the member fetch. Its ID is kept so the
                // callback removes this blocker and no other.
                int screenBlockerID = ScreenBlocker.Add(15f);
                // The fetch passes ClanModel's cache-invalid flag. The member is then looked up by
                // ID in myClan, not in the dictionary passed to the callback.
                ClanController.instance.ClanGetMyMembers((Dictionary<string, ClanMember> clanMembers) => {
                    ScreenBlocker.Remove(screenBlockerID);
                    ClanMember member = ClanModel.instance.myClan.GetMember(memberPlayerId);
                    if (member != null) {
                        // A member with no clan code is given the current clan's ID before the
                        // info panel opens.
                        if (string.IsNullOrEmpty(member.clanCode) && ClanModel.instance.myClan != null) {
                            member.clanCode = ClanModel.instance.myClan.clanID;
                        }
                        PanelModel.instance.CreateMemberInfoPanel(member);
                    } else {
                        PanelModel.instance.CreateAlertPanel("ERROR_HEADER", LocalizationModel.GetLocalizedString("NOT_IN_CLAN"));
                    }
                }, ClanModel.instance.clanMemberCacheInvalid);
            } else {
                // Without a player ID nothing is fetched, and an error alert is shown instead.
                PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
            }
            
        };

        closeViewProfilePanelButton.OnClick += () => {
            viewProfilePanel.gameObject.SetActive(false);
            GHTool.ScaleTo(viewProfilePanel, new Vector3(0.5f, 0.5f, 1f), 0f, 0f, LeanTweenType.linear);
        };
    }

    /// <summary>
    /// System notices hide the background image and use a fixed 0.5 height. The text color is set
    /// by Init after this call.
    /// </summary>
    private void InitSystemMessage(string message) {
        systemMsgGO.SetActive(true);
        backgroundImage.enabled = false;
		layoutElement.minHeight = 0.5f;
		minMessageHeight = 0.5f;
        sysMsgText.text = message;
    }

    /// <summary>
    /// Perk and level-up rows use a fixed 8.4 by 2.5 background and a 2.5 row height, whatever the
    /// length of the text.
    /// </summary>
    private void InitPerkMessage(string memberName, PerkID id, float duration, string timeStamp) {
        perkMsgGO.SetActive(true);
        layoutElement.minHeight = 2.5f;
		minMessageHeight = 2.5f;
        backgroundImage.color = perkMsgColor;
        backgroundImageTransform.sizeDelta = new Vector2(8.4f, 2.5f);

        // The perk's enum string is used as the sprite name and as the suffix of the PERK_TITLE_
        // and PERK_MESSAGE_DESC_ localization keys.
        string key = GHTool.GetEnumString(id);
        perkSprite.SetSprite(key);
        // The member name is wrapped in a color tag and inserted into the localized header
        // template.
        perkHeaderText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CHAT_SHARED_A_PERK_MESSAGE"), "<color='#FCB938'>" + memberName + "</color>");

        // ClanMakeItRain shows only the title. Other perks append ": " and the duration as a
        // float, so a duration of 30 gives "<title>: 30".
        if (id == PerkID.ClanMakeItRain) {
            perkTypeText.text = LocalizationModel.GetLocalizedString("PERK_TITLE_" + key);
        } else {
            perkTypeText.text = LocalizationModel.GetLocalizedString("PERK_TITLE_" + key) + ": " + duration;
        }
        perkDescText.text = LocalizationModel.GetLocalizedString("PERK_MESSAGE_DESC_" + key);
        perkTimeStampText.text = GHTool.GetTimePassedString(timeStamp);
    }

    private void InitClanDungeonMessage(string message, string timeStamp) {
        clanMsgGO.SetActive(true);
        layoutElement.minHeight = 2.5f;
		minMessageHeight = 2.5f;
        backgroundImage.color = clanMsgColor;
        backgroundImageTransform.sizeDelta = new Vector2(8.4f, 2.5f);

        // message is parsed as an integer and reduced by one when parsing succeeds, so "5" gives
        // 4. When the conversion fails, the decrement is skipped.
        int level = 0;
        if (GHTool.TryConvert<int>(message, out level)) {
            level -= 1;
        }

        // The same level value chooses the monster icon and is the second argument of the header
        // template, after the clan name.
        clanQuestSprite.SetSprite(ClanDungeonModel.instance.GetClanDungeonMonsterIconName(level));
        // Without a clan the name is empty but is still wrapped in the color tags.
        string clanName = "<color='#FCB938'>" + (ClanModel.instance.myClan != null ? ClanModel.instance.myClan.name : string.Empty) + "</color>";
        clanQuestHeaderText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CHAT_LEVEL_UP_TITLE"), new object[] { clanName, level });
        clanQuestDescText.text = LocalizationModel.GetLocalizedString("CLAN_CHAT_LEVEL_UP_DESC");
        clanQuestTimeStampText.text = GHTool.GetTimePassedString(timeStamp);
    }

	/// <summary>
	/// Returns the height stored by the last Init path, which matches the layoutElement.minHeight
	/// set there, or 0.5 if no path has set one.
	/// </summary>
	public float GetMessageHeight() {
		return minMessageHeight;
	}
}
