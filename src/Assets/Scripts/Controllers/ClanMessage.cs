using System.Collections.Generic;

public class ClanMessage
{
	public long id;
	public ClanMessageType clanMessageType;
	public string message;
	public string memberPlayerId;
	public string memberName;
	public string timeStamp;
	public bool isMe;
	public ClanRole role;
	public AvatarID avatarID;
	public PerkID perkID;
	public float perkDuration;
	public HashSet<GlobalEventType> globalEventsMessageIsPartOf;
}
