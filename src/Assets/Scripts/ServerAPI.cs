/*
 * Builds and sends the game client's requests to its backend, as a set of static methods over
 * ServerRequest. Init must run first: it stores the lowercased ad ID and the player ID in static
 * fields and passes the ad ID and auth token to ServerRequest.Init. Each endpoint method then
 * creates a ServerRequest for one path and adds form fields, usually ad_id and player_id, read
 * either from those static fields or from AccountModel.instance. Some methods also turn on
 * caching. Each ends by calling Send with the caller's RequestFinishedDelegate, so the server's
 * reply reaches the caller through that callback rather than as a return value. Many spending
 * calls also attach the player's local diamond totals from PlayerModel so the server can compare
 * them with its own records.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using BestHTTP;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Every endpoint method is static. Between calls they share only the two identity fields set by
/// Init, so the class works the same whether or not an instance is ever made.
/// </summary>
public class ServerAPI {
	/// <summary>
	/// Holds the ad ID in lowercase form, as set by Init. Methods that send ad_id from this field
	/// see whatever Init last stored. Methods that read AccountModel.instance.adID instead bypass
	/// both this field and the lowercasing.
	/// </summary>
	private static string adID;
	/// <summary>
	/// Holds the player ID as given to Init, unchanged. It stays null until Init runs, and an empty
	/// string if Init used the default, so endpoints that read it send player_id with that value.
	/// </summary>
	private static string playerID;

	// ---------------------------------------------------------------------------

	public ServerAPI() {
	}

	public static bool isTeaPot = false;

	// ---------------------------------------------------------------------------

	public static void Init(string adID="no_ad_id", string playerID="", string authToken="") {
		// Lowercasing here means every request built from this field sends the same casing
		// whatever the caller passed. A null argument would throw on ToLower. Omitting the
		// argument gives the literal default no_ad_id.
		ServerAPI.adID = adID.ToLower();
		ServerAPI.playerID = playerID;
		// ServerRequest receives the already lowercased ad ID, so the value it holds matches the
		// ad_id field that later requests add from the static field.
		ServerRequest.Init(ServerAPI.adID, authToken);
	}

	// ---------------------------------------------------------------------------

	private static void InvalidateCache() {
		StackFrame frame = new StackFrame(1);
		ServerCache.Clear(frame.GetMethod().Name);
		UnityEngine.Debug.LogError("CLEARING " + frame.GetMethod().Name);
	}

	// ---------------------------------------------------------------------------

	public static void ServerTime(RequestFinishedDelegate callback) {
		// Uses an explicit GET and adds no identity fields, so the server can answer without
		// knowing who is asking. forceSend is passed as false by name.
		ServerRequest request = new ServerRequest("/server_time", HTTPMethods.Get);
		request.Send(callback, forceSend:false);
	}

	// ---------------------------------------------------------------------------

	public static void ServerTimeDelayed(RequestFinishedDelegate callback) {
		// Same shape as ServerTime but for the delayed path: a GET with no body fields and
		// forceSend false.
		ServerRequest request = new ServerRequest("/server_time_delayed", HTTPMethods.Get);
		request.Send(callback, forceSend:false);
	}

	// ---------------------------------------------------------------------------

	public static void InfoFilesVersion(RequestFinishedDelegate callback) {
		// No HTTP method is passed here, so the request uses whatever default the ServerRequest
		// constructor applies. This holds for every endpoint below except the two server time
		// calls.
		ServerRequest request = new ServerRequest("/info_files");
		request.AddData("player_id", playerID);
		request.AddData("ad_id", adID);
		request.Send(callback, forceSend:false);
	}

	// ---------------------------------------------------------------------------

	public static void Register(RequestFinishedDelegate callback) {
		ServerRequest request = new ServerRequest("/player/register");
		request.AddData("ad_id", adID);
		// Sends the isDev flag exactly as AccountModel holds it. Sync, by contrast, converts the
		// same flag to 1 or 0 inside a JSON string.
		request.AddData("is_developer", AccountModel.instance.isDev);
		request.Send(callback, forceSend:false);
	}

	// ---------------------------------------------------------------------------

	public static void Sync(RequestFinishedDelegate callback) {
		ServerRequest request = new ServerRequest("/player/sync");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		// attributes is sent as one JSON-encoded string, not as separate fields. For a developer
		// account isDev is true, so the value becomes {"is_developer":1}; otherwise it is
		// {"is_developer":0}.
		request.AddData("attributes", Json.Serialize(new Dictionary<string, object> {
			{"is_developer", AccountModel.instance.isDev ? 1 : 0}
		}));
		request.Send(callback, forceSend:false);
	}

	// ---------------------------------------------------------------------------

    public static void ChangeAvatar(string avatar, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/player/change_avatar");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.AddData("avatar", avatar);
		// Only sender is named, so forceSend and any other Send options keep their defaults. Most
		// later endpoints follow this same pattern.
		request.Send(callback, sender:sender);
	}

	// ---------------------------------------------------------------------------

	public static void PlayerProfile(RequestFinishedDelegate callback, bool forced=false, object sender=null) {
		ServerRequest request = new ServerRequest("/player/profile");
		// Turns caching on for this request. The expiry comes from
		// ServerVarsModel.playerProfileCacheExpiryTimeInSeconds, and the caller's forced flag is
		// passed through. UseCache is called before the fields are added, and every other cached
		// endpoint in this class follows the same order.
		request.UseCache(ServerVarsModel.playerProfileCacheExpiryTimeInSeconds, forced:forced);
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender:sender);
	}


	/// <summary>
	/// Apple purchases carry no separate user or data values, so empty strings are passed on. The
	/// server still receives user_id and data keys, just with empty values.
	/// </summary>
	public static void VerifyReceiptIOS(string receipt, string product, RequestFinishedDelegate callback, object sender) {
		ValidatePurchase("ios", receipt, product, string.Empty, string.Empty, callback, sender);
	}

	/// <summary>
	/// Android forwards both user and data. The string android is the store tag the server sees.
	/// </summary>
	public static void VerifyReceiptAndroid(string receipt, string product, string user, string data, RequestFinishedDelegate callback, object sender) {
		ValidatePurchase("android", receipt, product, user, data, callback, sender);
	}

	/// <summary>
	/// Amazon uses the same shared path as Android, with amazon as the store tag.
	/// </summary>
	public static void VerifyReceiptAmazon(string receipt, string product, string user, string data, RequestFinishedDelegate callback, object sender) {
		ValidatePurchase("amazon", receipt, product, user, data, callback, sender);
	}

	/// <summary>
	/// All three store wrappers come through here, so every purchase validation posts the same set
	/// of keys to one path and differs only in the store value and argument contents.
	/// </summary>
	private static void ValidatePurchase(string store, string receipt, string product, string userID, string data, RequestFinishedDelegate callback, object sender) {
		ServerRequest request = new ServerRequest("/purchase/validate");
		request.AddData("player_id", playerID);
		request.AddData("ad_id", adID);
		request.AddData("store", store);
		request.AddData("receipt", receipt);
		request.AddData("product", product);

		// These two fields are added even when empty, as happens for iOS. The server therefore
		// always receives both keys.
		request.AddData("user_id", userID);
		request.AddData("data", data);

		request.Send(callback, sender:sender);
	}

	// ---------------------------------------------------------------------------

	public static void ReportCrash(string traceback, RequestFinishedDelegate callback) {
		// Sends only ad_id and the traceback, with no player_id. A crash report therefore still
		// carries an identity when no player ID has been set.
		ServerRequest request = new ServerRequest("/report/crash");
		request.AddData("ad_id", adID);
		request.AddData("traceback", traceback);
		// true is passed as Send's second positional argument here, unlike the named
		// forceSend:false used by the server time and registration calls.
		request.Send(callback, true);
	}

	// ---------------------------------------------------------------------------

    public static void CreateAccountEmail(string email, string password, string language, RequestFinishedDelegate callback, object sender=null) {
        // The email path passes a null facebookToken. The branch in CreateAccount then sends
        // email, password and language.
        CreateAccount(email, password, language, null, callback, sender);
    }

    /// <summary>
    /// Passes null for email, password and language. CreateAccount's null check on email then
    /// routes this to the facebook_token field.
    /// </summary>
    public static void CreateAccountFacebook(string facebookToken, RequestFinishedDelegate callback, object sender=null) {
        CreateAccount(null, null, null, facebookToken, callback, sender);
    }

    /// <summary>
    /// Which credential is sent depends only on whether email is null. If CreateAccountEmail were
    /// called with a null email, it would take the Facebook branch and send facebook_token as null.
    /// </summary>
    private static void CreateAccount(string email, string password, string language, string facebookToken, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/account/create");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // password and language are added only alongside a non-null email, and they are added even
        // if they are themselves null or empty.
        if (email != null) {
            request.AddData("email", email);
            request.AddData("password", password);
            request.AddData("language", language);
        } else {
            request.AddData("facebook_token", facebookToken);
        }
        request.Send(callback, sender:sender);
    }

	// ---------------------------------------------------------------------------

	public static void ResetAccount(RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/account/reset");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender:sender);
	}

	// ---------------------------------------------------------------------------

    public static void LoginPassword(string password, RequestFinishedDelegate callback, object sender=null) {
        // Passes a null facebookToken, so Login sends the password field.
        Login(password, null, callback, sender);
    }

    /// <summary>
    /// Passes a null password, so Login sends only facebook_token.
    /// </summary>
    public static void LoginFacebook(string facebookToken, RequestFinishedDelegate callback, object sender=null) {
        Login(null, facebookToken, callback, sender);
    }

    /// <summary>
    /// Both login styles post to the same path with ad_id and player_id. They differ only in the
    /// one credential field chosen below.
    /// </summary>
    private static void Login(string password, string facebookToken, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/account/login");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // The choice depends on password being null, not empty. An empty password string still
        // takes this branch and is sent as an empty password.
        if (password != null) {
            request.AddData("password", password);
        } else {
            request.AddData("facebook_token", facebookToken);
        }
        request.Send(callback, sender:sender);
    }


	// ---------------------------------------------------------------------------

	public static void LinkFacebook(string facebookToken, RequestFinishedDelegate callback, object sender=null) {
		// Adds a Facebook token to the existing player identified by ad_id and player_id. No email
		// or password is involved.
		ServerRequest request = new ServerRequest("/account/link_facebook");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("facebook_token", facebookToken);
        request.Send(callback, sender:sender);
	}	
	// ---------------------------------------------------------------------------

    public static void ChangeDisplayName(string displayName, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/player/change_name");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.AddData("display_name", displayName);
		request.Send(callback, sender: sender);
	}

	// ================================================================================================================

    public static void ReportCheater(string cheaterId, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/player/report_cheater");
		// Reads identity from AccountModel.instance at call time instead of the static fields set
		// by Init. The values sent are whatever AccountModel holds now, and they are not
		// lowercased here.
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.AddData("cheater_id", cheaterId);
		request.Send(callback, sender: sender);
	}

	// ---------------------------------------------------------------------------

	public static void ChangePassword(string password, RequestFinishedDelegate callback, object sender=null) {
		// The new password travels as a plain form field beside the player's identity. No old
		// password is sent by this method.
		ServerRequest request = new ServerRequest("/account/change_password");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.AddData("password", password);
		request.Send(callback, sender:sender);
	}

    // ---------------------------------------------------------------------------

	public static void ImportAccountStatsEmail(string email, string password, RequestFinishedDelegate callback, object sender=null) {
		// Email and password go through the email branch of ImportAccountStats, with a null token.
		ImportAccountStats(email, password, null, callback, sender);
	}

	public static void ImportAccountStatsFacebook(string facebookToken, RequestFinishedDelegate callback, object sender=null) {
		ImportAccountStats(null, null, facebookToken, callback, sender);
	}

	/// <summary>
	/// Sends ad_id but no player_id. The account is identified only by the ad ID plus the supplied
	/// email and password or Facebook token.
	/// </summary>
	private static void ImportAccountStats(string email, string password, string facebookToken, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/account/import_stats");
		request.AddData("ad_id", adID);
		// As in CreateAccount, a null email selects the Facebook branch, whatever the password
		// holds.
		if(email != null) {
			request.AddData("email", email);
			request.AddData("password", password);
		} else {
			request.AddData("facebook_token", facebookToken);
		}
		request.Send(callback, sender: sender);
	}

    // ---------------------------------------------------------------------------

	public static void ImportAccountEmail(string email, string password, RequestFinishedDelegate callback, object sender=null) {
		ImportAccount(email, password, null, callback, sender);
	}

	public static void ImportAccountFacebook(string facebookToken, RequestFinishedDelegate callback, object sender=null) {
		ImportAccount(null, null, facebookToken, callback, sender);
	}

	/// <summary>
	/// Has the same shape as ImportAccountStats but posts to the import path, again without
	/// player_id.
	/// </summary>
	private static void ImportAccount(string email, string password, string facebookToken, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/account/import");
		request.AddData("ad_id", adID);
		if(email != null) {
			request.AddData("email", email);
			request.AddData("password", password);
		} else {
			request.AddData("facebook_token", facebookToken);
		}
		request.Send(callback, sender: sender);
	}
	// ---------------------------------------------------------------------------

	public static void DownloadProgress(RequestFinishedDelegate callback) {
		ServerRequest request = new ServerRequest("/player/download_progress");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);

		// Like ReportCrash, passes true positionally as Send's second argument instead of a
		// sender.
		request.Send(callback, true);
	}

	// ---------------------------------------------------------------------------

	public static void UploadSave(string description, Dictionary<string, string> allSaves, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/report/upload_save");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.AddData("description", description);
		// Serializes the whole dictionary of saves into one JSON string under all_save. An empty
		// dictionary is sent as {}.
		request.AddData("all_save", Json.Serialize((allSaves)));

		request.Send(callback, sender: sender);
	}

	// ---------------------------------------------------------------------------

	public static void CollectDailyReward(RequestFinishedDelegate callback) {
		ServerRequest request = new ServerRequest("/rewards/collect");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);

		// Sends with no sender and default options. This overload carries no salvage list.
		request.Send(callback);
	}

    /// <summary>
    /// Has the same path and identity fields as the overload above, plus salvage_list. That list is
    /// JSON-encoded into a string, so an empty list is sent as [].
    /// </summary>
    public static void CollectDailyReward(List<int> salvageList, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/rewards/collect");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("salvage_list", Json.Serialize(salvageList));

        request.Send(callback, sender: sender);
    }

	// ---------------------------------------------------------------------------

    public static void CollectChest(List<int> salvageList, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/rewards/collect_chest");
        // Identity comes from AccountModel.instance rather than Init's static fields, like the
        // clan, shop and event calls further down.
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("salvage_list", Json.Serialize(salvageList));
        request.Send(callback, sender: sender);
	}

	// ================================================================================================================

	public static void ClanForum(RequestFinishedDelegate callback, object sender=null) {
		// Posts to the same forum board path as ClanBoard. This version uses Init's static
		// identity fields and never sends last_message_id.
		ServerRequest request = new ServerRequest("/clan/forum/board");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender: sender);
	}

	public static void ClanMakeItRain(RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/clan/perks/make_it_rain");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		// Each of the three PlayerModel diamond counters is cast to int before being sent. The
		// server therefore receives whole-number received and spent totals along with the perk
		// request.
		request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
		request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
		request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
		request.Send(callback, sender: sender);
	}

	// ================================================================================================================

    public static void EquipmentReward(int maxStage, List<int> salvage_list, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/equipment/collect");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
        // The maximum stage is sent as a plain int. The salvage list on the next line is
        // JSON-encoded into a string.
        request.AddData("stage", maxStage);
        request.AddData("salvage_list", Json.Serialize(salvage_list));
		request.Send(callback, sender: sender);
	}

	public static void EquipmentFeed(int slotNumber, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/equipment/feed");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
        // Picks the equipment slot by number only. No item ID is sent with it.
        request.AddData("slot", slotNumber);
		request.Send(callback, sender: sender);
	}

    public static void EquipmentChangeLook(int slotNumber, string lookID, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/equipment/customize");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("slot", slotNumber);
        // The look ID is sent beside the slot number, so the server applies the new look to the
        // item in that slot.
        request.AddData("look_id", lookID);
        request.Send(callback, sender: sender);
    }

	public static void EquipmentList(RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/equipment/list");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender: sender);
	}

	public static void EquipmentLookList(RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/equipment/look_list");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender: sender);
	}

	// ================================================================================================================

    public static void ArtifactPurchase(RequestFinishedDelegate callback, object sender=null) {
        // Sends only identity fields. Any cost or choice of artifact is left for the server to
        // decide.
        ServerRequest request = new ServerRequest("/artifact/purchase");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    public static void ArtifactUpgrade(Dictionary<string,int> artifactUpgrades, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/artifact/upgrade");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
        // Unlike the salvage lists, this dictionary is handed to AddData directly, not passed
        // through Json.Serialize. How it gets encoded depends on AddData.
        request.AddData("artifact_upgrades", artifactUpgrades);
        request.Send(callback, sender: sender);
	}

	public static void ArtifactSalvage(string artifactID, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/artifact/salvage");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
		// Sends the same diamond counters as ClanMakeItRain before the artifact ID, so the server
		// sees the client's diamond state along with the salvage.
		request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
		request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
		request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
        request.AddData("artifact_id", artifactID);
        request.Send(callback, sender: sender);
	}

	public static void ArtifactList(RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/artifact/list");
		request.AddData("ad_id", adID);
		request.AddData("player_id", playerID);
		request.Send(callback, sender: sender);
	}

	// ================================================================================================================

    public static void PetReward(RequestFinishedDelegate callback, object sender=null) {
        // Plain collect call. PetRewardFirstCollect posts to the same path with one extra field.
        ServerRequest request = new ServerRequest("/pet/collect");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    public static void PetRewardFirstCollect(DateTime firstCollect, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/pet/collect");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // The custom format writes T and Z as literal characters and does not convert the
        // DateTime. The caller must therefore pass a UTC value for the trailing Z to be accurate.
        // For example, 5 March 2024 at 14:07:09 UTC becomes 2024-03-05T14:07:09Z, with a 24-hour
        // clock and invariant digits.
        request.AddData("first_collect", firstCollect.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
        request.Send(callback, sender: sender);
    }

    public static void PetList(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/pet/list");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

    public static void Prestige(int prestigeStage, string saveString, RequestFinishedDelegate callback, object sender=null) {
        // Prestige sends the largest payload in this class: the stage and save string, the diamond
        // counters, the prestige count, and the credit spent on five perks.
        ServerRequest request = new ServerRequest("/prestige/prestige");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("stage", prestigeStage);
        request.AddData("save_string", saveString);
		request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
		request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
		request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
		// Reads the PrestigeCount achievement's progress and casts it to int. The server receives
		// the number of prestiges counted locally so far.
		request.AddData("prestige_count", (int) AchievementModel.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress);
		// Each of the five perks gets its own field of credit spent, read from
		// PerkModel.instance.GetPerkCreditSpent for that PerkID.
		request.AddData("make_it_rain_spent", PerkModel.instance.GetPerkCreditSpent(PerkID.MakeItRain));
		request.AddData("mana_potion_spent", PerkModel.instance.GetPerkCreditSpent(PerkID.ManaPotion));
		request.AddData("doom_spent", PerkModel.instance.GetPerkCreditSpent(PerkID.Doom));
		request.AddData("power_of_swipe_spent", PerkModel.instance.GetPerkCreditSpent(PerkID.PowerOfSwipe));
		request.AddData("double_damage_spent", PerkModel.instance.GetPerkCreditSpent(PerkID.DoubleDamage));
		request.Send(callback, sender: sender);
    }

    public static void CollectFairyDiamond(int numDiamonds, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/fairy/add_diamond_received");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // The diamond count is whatever the caller passes. Nothing here checks its range or sign
        // before sending.
        request.AddData("fairy_diamonds_added", numDiamonds);
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

    public static void TournamentJoin(int prestigeStage, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/tournament/join");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("stage", prestigeStage);
		// Joining sends the stage together with the same int-cast PrestigeCount progress that
		// Prestige uses.
		request.AddData("prestige_count", (int) AchievementModel.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress);
		request.Send(callback, sender: sender);
    }

    public static void TournamentSaveScore(int currentStage, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/tournament/save_score");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // The current stage becomes the submitted tournament score. No other progress data is
        // sent.
        request.AddData("stage", currentStage);
        request.Send(callback, sender: sender);
    }

    public static void TournamentLeaderboard(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/tournament/leaderboard");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    /// <summary>
    /// Sends only identity fields and asks for the next tournament.
    /// </summary>
    public static void TournamentGetNext(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/tournament/get_next");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    public static void TournamentClaimRewards(List<int> salvageList, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/tournament/claim_reward");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // As with the other reward claims, the salvage list is sent as a JSON string.
        request.AddData("salvage_list", Json.Serialize(salvageList));
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

    public static void HelperWeaponList(RequestFinishedDelegate callback, object sender=null) {
        // Sends only identity fields and asks for the helper weapon list.
        ServerRequest request = new ServerRequest("/helper_weapons/list");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
	}

    // ================================================================================================================

    public static void UpdateSkillTree(Dictionary<TalentID, int> skillsUpdated, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/skilltree/update_skills");
        // Rebuilds the dictionary as a list of small maps before sending. It is not sent as a
        // keyed object.
        var skillList = new List<Dictionary<string, object>>();
        foreach(var kvp in skillsUpdated) {
            // Each entry becomes {"skill_id": key.ToString(), "levels": value}, in the
            // dictionary's enumeration order. For example, a key whose ToString is Foo with value
            // 3 becomes {"skill_id":"Foo","levels":3}. An empty dictionary yields an empty list.
            skillList.Add(new Dictionary<string, object>(){{"skill_id", kvp.Key.ToString()},{"levels", kvp.Value}});
        }
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // The list itself is passed to AddData, not a JSON string, so AddData decides how it is
        // encoded.
        request.AddData("skill_list", skillList);
        request.Send(callback, sender: sender);
    }

    public static void ListSkillTree(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/skilltree/list");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.Send(callback, sender: sender);
    }

    public static void ResetSkillTree(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/skilltree/reset");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
		// Reset sends the diamond counters, as the other diamond-affecting calls do.
		request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
		request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
		request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
        request.Send(callback, sender: sender);
    }

    public static void DebugAddSkillPoints(int points, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/skilltree/debug/add_points");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        // Asks the server to add the given number of skill points. The value is passed through
        // without any check on it.
        request.AddData("points", points);
        request.Send(callback, sender: sender);
    }

    /// <summary>
    /// Claims a skill point for the given stage number.
    /// </summary>
    public static void CollectSkillPoint(int stage, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/skilltree/collect");
        request.AddData("ad_id", adID);
        request.AddData("player_id", playerID);
        request.AddData("stage", stage);
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

    public static void ClanCreate(string name, string description, int stageReq, bool local, bool privateClan, int clanIconID, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/create");
        // Clan management calls from here on take identity from AccountModel.instance instead of
        // Init's static fields.
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
		// Creating a clan sends the diamond counters, as the shop purchases do.
		request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
		request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
		request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
        request.AddData("name", name);
        request.AddData("description", description);
        request.AddData("min_stage", stageReq);
        // local and privateClan are sent as bools. ClanConfigure sends the same keys.
        request.AddData("local", local);
        request.AddData("private", privateClan);
        request.AddData("clan_icon", clanIconID);
        request.Send(callback, sender: sender);
	}

    public static void ClanConfigure(string description, int stageReq, bool local, bool privateClan, bool refreshPassword, int clanIconID, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/configure");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("description", description);
        request.AddData("min_stage", stageReq);
        request.AddData("local", local);
        request.AddData("private", privateClan);
        // refreshPassword maps to change_password. The server is only told whether to change the
        // clan password; no new password is passed from the client.
        request.AddData("change_password", refreshPassword);
        request.AddData("clan_icon", clanIconID);
        request.Send(callback, sender: sender);
	}

    /// <summary>
    /// The caller's force flag is not passed to UseCache here. Unlike ClanMembers and
    /// ClanLeaderboard, this call always builds an uncached request.
    /// </summary>
    public static void ClanList(RequestFinishedDelegate callback, object sender=null, bool force=false) {
        ServerRequest request = new ServerRequest("/clan/list");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // Sends the player's highest stage from PlayerModel. ClanJoin sends the same value.
        request.AddData("max_stage", PlayerModel.instance.GetMaxStageReached());
        request.Send(callback, sender: sender);
	}

    public static void ClanInfo(string clanCode, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/info");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("clan_code", clanCode);
        request.Send(callback, sender: sender);
	}

	/// <summary>
	/// Posts to the same path as ClanInfo, but with caching enabled and an expiry taken from
	/// ServerVarsModel.clanInfoMyClanCacheExpiryTimeInSeconds.
	/// </summary>
	public static void MyClanInfoCached(string myClanCode, RequestFinishedDelegate callback, bool forced=false, object sender=null) {
		ServerRequest request = new ServerRequest("/clan/info");
        request.UseCache(cacheExpiresIn:ServerVarsModel.clanInfoMyClanCacheExpiryTimeInSeconds, forced:forced);
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.AddData("clan_code", myClanCode);
		request.Send(callback, sender:sender);
	}

    public static void ClanJoin(string clanCode, string password, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/join");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("clan_code", clanCode);
        request.AddData("max_stage", PlayerModel.instance.GetMaxStageReached());
        // The password field is added only for a non-empty value. A null or empty password joins
        // with no password key at all.
        if (!string.IsNullOrEmpty(password)) {
            request.AddData("password", password);
        }
        request.Send(callback, sender: sender);
    }

    public static void ClanLeave(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/leave");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }

	public static void ClanKickMember(string supportCode, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/clan/member/kick");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		// The member is named by the caller's supportCode, which is sent under the key
		// player_code. Promote, demote and member info use the same mapping.
		request.AddData("player_code", supportCode);
		request.Send(callback, sender:sender);
	}

	public static void ClanPromoteMember(string supportCode, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/clan/member/promote");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.AddData("player_code", supportCode);
		request.Send(callback, sender:sender);
	}

	public static void ClanDemoteMember(string supportCode, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/clan/member/demote");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.AddData("player_code", supportCode);
		request.Send(callback, sender:sender);
	}

    public static void ClanMemberInfo(string supportCode, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/member/info");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("player_code", supportCode);
        request.Send(callback, sender: sender);
    }

    public static void ClanMembers(RequestFinishedDelegate callback, bool forced=false, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/member/list");
        // The member list is cached for ServerVarsModel.clanMemberListCacheExpiryTimeInSeconds.
        // forced is passed through to UseCache.
        request.UseCache(ServerVarsModel.clanMemberListCacheExpiryTimeInSeconds, forced:forced);
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }

    public static void ClanEquipmentList(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/member/equipment");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }
	
    /// <summary>
    /// callback defaults to null here, so a caller can send an equipment update without waiting for
    /// a reply.
    /// </summary>
    public static void ClanUpdateEquipment(List<int> equipmentSlots, RequestFinishedDelegate callback = null, object sender = null) {
        ServerRequest request = new ServerRequest("/clan/update_equipment");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // The slot list goes to AddData as a list object, not through Json.Serialize as the
        // salvage lists do.
        request.AddData("equipment", equipmentSlots);
        request.Send(callback, sender: sender);
    }

    public static void ClanMembersByCode(string clanCode, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/member/list_by_code");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("clan_code", clanCode);
        request.Send(callback, sender: sender);
    }

    public static void ClanBoard(long lastMessageId, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/forum/board");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // Sends last_message_id only when it is positive. Passing 0 or a negative value requests
        // the board without it.
        if (lastMessageId > 0) {
            request.AddData("last_message_id", lastMessageId);
        }
        request.Send(callback, sender: sender);
    }

    public static void ClanLeaderboard(RequestFinishedDelegate callback, bool forced=false, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/leaderboard");
        // The clan leaderboard uses its own cache expiry, from
        // ServerVarsModel.clanLeaderboardCacheExpiryTimeInSeconds.
        request.UseCache(ServerVarsModel.clanLeaderboardCacheExpiryTimeInSeconds, forced:forced);
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }

    public static void ClanPostMessage(string message, long lastMessageId, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/clan/forum/post_message");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("message", message);
        // Follows the same rule as ClanBoard: the last seen message ID is sent only when it is
        // greater than zero.
        if (lastMessageId > 0) {
            request.AddData("last_message_id", lastMessageId);
        }
        request.Send(callback, sender: sender);
    }

	public static void ClanPostRumourMessage(RequestFinishedDelegate callback, object sender=null) {
		// Sends only identity fields. The rumour text is not provided by the client.
		ServerRequest request = new ServerRequest("/clan/forum/post_rumour");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.Send(callback, sender:sender);
	}

    public static void DungeonContributions(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/dungeon/contributions");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }

    public static void DungeonContribute(int contribution, bool useDiamonds, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/dungeon/contribute");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("contribution", contribution);
        request.AddData("use_diamonds", useDiamonds);
		// The diamond counters are sent only when the contribution is paid with diamonds. A
		// contribution without diamonds carries just the amount and the flag.
		if (useDiamonds) {
			request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
			request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
			request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
		}
        request.Send(callback, sender: sender);
    }

	// ================================================================================================================

    public static void GetFatFairyReward(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/fairy/fat_fairy_reward");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }
	// ---------------------------------------------------------------------------

	public static void ShopGetList(RequestFinishedDelegate callback, object sender=null) {
		// server only returns
		// offerings based on a list determined by server time
		// so, reverse that
		int currentSegment = (int)(DateTime.Now - GHTime.currentTimeUTC).TotalMinutes % 1440;
		ServerRequest request = new ServerRequest("/shop/list");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		// The offset is the whole minutes between DateTime.Now and GHTime.currentTimeUTC,
		// truncated by the int cast and then taken modulo one day (1440). For example, a device at
		// UTC+2 whose clock matches the server gives 120. C#'s % keeps the sign, so a device west
		// of UTC sends a negative value such as -300.
		request.AddData("time_offset_minutes", currentSegment);
		request.Send(callback, sender:sender);
	}

    public static void ShopPurchaseItem(string shopID, int diamondCost, List<int> salvageList, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/shop/purchase");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // Sends the diamond counters ahead of the shop ID and the diamond cost the client expects
        // to pay.
        request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
        request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
        request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
        request.AddData("shop_id", shopID);
        request.AddData("diamond_cost", diamondCost);
        // Purchased items may produce salvage, so the list is sent as a JSON string, as with the
        // reward claims.
        request.AddData("salvage_list", Json.Serialize(salvageList));
        request.Send(callback, sender: sender);
    }

    public static void ShopPurchaseGoldenEgg(RequestFinishedDelegate callback, object sender=null) {
        // The golden egg purchase sends only identity and the diamond counters. No cost or item ID
        // is passed.
        ServerRequest request = new ServerRequest("/shop/purchase_egg");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("diamond_received_local", (int) PlayerModel.instance.diamondReceivedLocal);
        request.AddData("diamond_received_achievement", (int) PlayerModel.instance.diamondReceivedAchievement);
        request.AddData("diamond_spent_local", (int) PlayerModel.instance.diamondSpentLocal);
        request.Send(callback, sender: sender);
    }

	public static void CheckHolidayBundle(RequestFinishedDelegate callback, object sender = null) {
		ServerRequest request = new ServerRequest("/shop/check_holiday_bundle");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.Send(callback, sender);
	}

	public static void RecordHolidayBundleEmail(string email, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/shop/record_holiday_bundle_email");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		// Records the given email against the player for the holiday bundle. The value is sent as
		// given.
		request.AddData("email", email);
		request.Send(callback, sender);
	}

	// ---------------------------------------------------------------------------

	public static void CollectDailyAchievement(RequestFinishedDelegate callback, object sender=null) {
		// Sends only identity fields to claim the daily achievement reward.
		ServerRequest request = new ServerRequest("/rewards/daily_achievement");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
		request.Send(callback, sender: sender);
	}

	// ---------------------------------------------------------------------------

    public static void GetCurrentEvent(RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/events/current");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.Send(callback, sender: sender);
    }

	public static void GetEventResults(string eventName, RequestFinishedDelegate callback, object sender=null) {
		ServerRequest request = new ServerRequest("/events/results");
		request.AddData("ad_id", AccountModel.instance.adID);
		request.AddData("player_id", AccountModel.instance.playerID);
        // Results are requested by event name, so earlier events can be asked for as well as the
        // current one.
        request.AddData("event", eventName);
		request.Send(callback, sender: sender);
	}

    public static void ContributeToCurrentEvent(string taskName, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/events/contribute");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // Contributions name a task within the current event. No event name is sent, and no amount
        // is sent.
        request.AddData("task", taskName);
        request.Send(callback, sender: sender);
    }

    public static void ClaimEventReward(string eventName, List<int> salvageList, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/events/claim_reward");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("event", eventName);
        // Claiming an event reward sends the event name and a JSON-encoded salvage list.
        request.AddData("salvage_list", Json.Serialize(salvageList));
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================
    public static void AnnouncementUpdate(DateTime lastGotTime, int lastGotID, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/announcements/get");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // Uses the same literal-Z format as PetRewardFirstCollect, so lastGotTime should already
        // be in UTC.
        request.AddData("last_seen_time", lastGotTime.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
        // Together with last_seen_time, this lets the server work out which announcements the
        // client has not yet received.
        request.AddData("last_seen_id", lastGotID);
        request.Send(callback, sender: sender);
    }

    public static void PostClanAnnouncement(string iDescription, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/announcements/post");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // The announcement text is sent in a field named description.
        request.AddData("description", iDescription);
        request.Send(callback, sender: sender);
    }

    public static void CollectAnnouncementReward(int iAnnouncement, RequestFinishedDelegate callback, object sender=null) {
        ServerRequest request = new ServerRequest("/announcements/collect");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        // The announcement is identified only by its numeric ID.
        request.AddData("announcement_id", iAnnouncement);
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

    public static void SetDevice(string deviceToken, string devicePlatform, string currentLanguage, RequestFinishedDelegate callback, object sender=null) {
        // Registers the device token, platform and language for notifications. All three are
        // forwarded as given.
        ServerRequest request = new ServerRequest("/notifications/set_device");
        request.AddData("ad_id", AccountModel.instance.adID);
        request.AddData("player_id", AccountModel.instance.playerID);
        request.AddData("device_token", deviceToken);
        request.AddData("device_platform", devicePlatform);
        request.AddData("current_language", currentLanguage);
        request.Send(callback, sender: sender);
    }

    // ================================================================================================================

}
