/// <summary>
/// Names of the fields in the server's JSON answers
/// </summary>
public static class ServerFields
{
	public const string clan_above_info = "clan_above_info";
	public const string clan_below_info = "clan_below_info";
	public const string clan_code = "clan_code";
	public const string clan_icon = "clan_icon";
	public const string clan_info = "clan_info";
	public const string country_code = "country_code";
	public const string current_avatar = "current_avatar";
	public const string description = "description";
	public const string icon = "icon";
	public const string id = "id";
	public const string leaderboard = "leaderboard";
	public const string level = "level";
	public const string members = "members";
	public const string members_count = "members_count";
	public const string message = "message";
	public const string message_type = "message_type";
	public const string messages = "messages";
	public const string name = "name";
	public const string perks = "perks";
	public const string player_from = "player_from";
	public const string rank = "rank";
	public const string role = "role";
	public const string score = "score";
	public const string timestamp = "timestamp";
}
