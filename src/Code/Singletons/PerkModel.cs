/*
 * Tracks a credit balance for each perk as a received counter minus a spent counter, loads these
 * from local saves and server data, and pays for each perk use with a credit or with diamonds.
 * Perk costs come from the "PerkInfo" table, which Awake parses into allParsedPerkInfo and
 * allPerkInfo then copies. Every counter change runs through one branch per perk ID and raises
 * PerkCreditsChangedDelegate only once GameController reports the game loaded. Mana potions are
 * not counted here but handed to PlayerModel. Skill status events toggle swiping and a doubled
 * all-damage bonus, and clan make-it-rain waits on a server call whose callback starts the local
 * effect.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class PerkModel : Singleton<PerkModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {
	/// <summary>
	/// Maps each perk ID to a PerkInfo copy of its parsed row. InitModel builds it from
	/// allParsedPerkInfo, so it holds the same keys.
	/// </summary>
	private Dictionary<PerkID, PerkInfo> allPerkInfo;
	/// <summary>
	/// Rows parsed from the PerkInfo table. GetPerkCost reads this dictionary, not allPerkInfo.
	/// </summary>
	private Dictionary<PerkID, ParsedPerkInfo> allParsedPerkInfo;
	//originally recieved - spent = amount
	private ObscuredInt doomCreditsSpent;
	/// <summary>
	/// Spent and received are stored as separate counters and written under separate save and
	/// server keys, so setting one never overwrites the other.
	/// </summary>
	private ObscuredInt doomCreditsRecieved;
	private ObscuredInt makeItRainCreditsSpent;
	private ObscuredInt makeItRainCreditsRecieved;
	private ObscuredInt clanMakeItRainCreditsSpent;
	private ObscuredInt clanMakeItRainCreditsRecieved;
	private ObscuredInt doubleDamageCreditsSpent;
	private ObscuredInt doubleDamageCreditsRecieved;
	private ObscuredInt powerOfSwipeCreditsSpent;
	private ObscuredInt powerOfSwipeCreditsRecieved;

	/// <summary>
	/// Called with the perk ID and its new balance, and only after the game has loaded.
	/// </summary>
	public System.Action<PerkID, int> PerkCreditsChangedDelegate;
	/// <summary>
	/// Called whenever server data carries a clan spent value, whether or not it differs from the
	/// current one.
	/// </summary>
	public System.Action MakeItRainClanSpentSyncedDelegate;

	/// <summary>
	/// With 5 received and 2 spent this returns 3. It goes below zero if server data sets spent
	/// above received.
	/// </summary>
	public int doomCredits {
		get { return doomCreditsRecieved - doomCreditsSpent; }
	}
	public int makeItRainCredits {
		get { return makeItRainCreditsRecieved - makeItRainCreditsSpent; }
	}
	public int clanMakeItRainCredits {
		get { return clanMakeItRainCreditsRecieved - clanMakeItRainCreditsSpent; }
	}
	public int doubleDamageCredits {
		get { return doubleDamageCreditsRecieved - doubleDamageCreditsSpent; }
	}
	public int powerOfSwipeCredits {
		get { return powerOfSwipeCreditsRecieved - powerOfSwipeCreditsSpent; }
	}


#region BasicAbilities
	/// <summary>
	/// ParsePerkInfo must run before InitModel, which walks the dictionary that ParsePerkInfo
	/// builds.
	/// </summary>
	void Awake() {
		Singleton<ClanController>.instance.clanPerkReceivedDelegate += RecievePerksFromClan;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		ParsePerkInfo();
		InitModel();
	}
	void OnDestroy() {
		Singleton<ClanController>.instance.clanPerkReceivedDelegate -= RecievePerksFromClan;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}
	private void ParsePerkInfo() {
		allParsedPerkInfo = new Dictionary<PerkID, ParsedPerkInfo>(GHComparers.PerkIDComparer);
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("PerkInfo");
		// Rows whose PerkID cell cannot be read are skipped, and a later row with the same ID
		// overwrites an earlier one.
		for (int row = 0; row < infoDoc.GetRowCount(); row++) {
			PerkID ID = PerkID.None;
			if (!infoDoc.TryGetCell<PerkID>(row, "PerkID", out ID)) {
				continue;
			}
			ParsedPerkInfo info = new ParsedPerkInfo();
			info.ID = ID;
			// The results of the amount and cost reads are not checked, so a row is kept even when
			// these cells are absent or unreadable.
			infoDoc.TryGetCell<double>(row, "BaseAmount", out info.baseAmount);
			infoDoc.TryGetCell<double>(row, "BaseCost", out info.baseCost);
			allParsedPerkInfo[ID] = info;
		}
	}
	private void InitModel() {
		allPerkInfo = new Dictionary<PerkID, PerkInfo>(GHComparers.PerkIDComparer);
		foreach (ParsedPerkInfo parsedInfo in allParsedPerkInfo.Values) {
			allPerkInfo[parsedInfo.ID] = new PerkInfo(parsedInfo);
		}
	}
#endregion

#region NetworkingBase
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
		// ObscuredInt values are cast to plain int before storing. The key names must match those
		// read back in LoadFromSaveDict.
		saveDict["doomCreditsSpent"] = (int)doomCreditsSpent;
		saveDict["doomCreditsRecieved"] = (int)doomCreditsRecieved;
		saveDict["makeItRainCreditsSpent"] = (int)makeItRainCreditsSpent;
		saveDict["makeItRainCreditsRecieved"] = (int)makeItRainCreditsRecieved;
		saveDict["clanMakeItRainCreditsSpent"] = (int)clanMakeItRainCreditsSpent;
		saveDict["clanMakeItRainCreditsRecieved"] = (int)clanMakeItRainCreditsRecieved;
		saveDict["powerOfSwipeCreditsSpent"] = (int)powerOfSwipeCreditsSpent;
		saveDict["powerOfSwipeCreditsRecieved"] = (int)powerOfSwipeCreditsRecieved;
		saveDict["doubleDamageCreditsSpent"] = (int)doubleDamageCreditsSpent;
		saveDict["doubleDamageCreditsRecieved"] = (int)doubleDamageCreditsRecieved;
	}
	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
		// Missing keys load as 0. These assignments go straight to the fields, so no
		// PerkCreditsChangedDelegate is raised.
		doomCreditsSpent = saveDict.GetValueOrDefault<int>("doomCreditsSpent", 0);
		doomCreditsRecieved = saveDict.GetValueOrDefault<int>("doomCreditsRecieved", 0);
		makeItRainCreditsSpent = saveDict.GetValueOrDefault<int>("makeItRainCreditsSpent", 0);
		makeItRainCreditsRecieved = saveDict.GetValueOrDefault<int>("makeItRainCreditsRecieved", 0);
		clanMakeItRainCreditsSpent = saveDict.GetValueOrDefault<int>("clanMakeItRainCreditsSpent", 0);
		clanMakeItRainCreditsRecieved = saveDict.GetValueOrDefault<int>("clanMakeItRainCreditsRecieved", 0);
		powerOfSwipeCreditsSpent = saveDict.GetValueOrDefault<int>("powerOfSwipeCreditsSpent", 0);
		powerOfSwipeCreditsRecieved = saveDict.GetValueOrDefault<int>("powerOfSwipeCreditsRecieved", 0);
		doubleDamageCreditsSpent = saveDict.GetValueOrDefault<int>("doubleDamageCreditsSpent", 0);
		doubleDamageCreditsRecieved = saveDict.GetValueOrDefault<int>("doubleDamageCreditsRecieved", 0);
	}
	public void SaveToServer(Dictionary<string, object> saveDict) {}
	/// <summary>
	/// Only keys present in the data are applied, and each goes through the validated setters.
	/// Absent keys keep their current value, and changed balances raise PerkCreditsChangedDelegate.
	/// </summary>
	public void LoadFromServer(Dictionary<string, object> saveDict) {
		if (saveDict.ContainsKey("doom_spent")) { SetPerkCreditSpent(PerkID.Doom, GHTool.GetValueOrDefault<int>("doom_spent", saveDict, 0)); }
		if (saveDict.ContainsKey("doom_received")) { SetPerkCreditsRecieved(PerkID.Doom, GHTool.GetValueOrDefault<int>("doom_received", saveDict, 0)); }
		if (saveDict.ContainsKey("make_it_rain_spent")) { SetPerkCreditSpent(PerkID.MakeItRain, GHTool.GetValueOrDefault<int>("make_it_rain_spent", saveDict, 0)); }
		if (saveDict.ContainsKey("make_it_rain_received")) { SetPerkCreditsRecieved(PerkID.MakeItRain, GHTool.GetValueOrDefault<int>("make_it_rain_received", saveDict, 0)); }
		if (saveDict.ContainsKey("make_it_rain_clan_spent")) {
			SetPerkCreditSpent(PerkID.ClanMakeItRain, GHTool.GetValueOrDefault<int>("make_it_rain_clan_spent", saveDict, 0));
			if (MakeItRainClanSpentSyncedDelegate != null) {
				MakeItRainClanSpentSyncedDelegate();
			}
		}
		if (saveDict.ContainsKey("make_it_rain_clan_received")) { SetPerkCreditsRecieved(PerkID.ClanMakeItRain, GHTool.GetValueOrDefault<int>("make_it_rain_clan_received", saveDict, 0)); }
		if (saveDict.ContainsKey("power_of_swipe_spent")) { SetPerkCreditSpent(PerkID.PowerOfSwipe, GHTool.GetValueOrDefault<int>("power_of_swipe_spent", saveDict, 0)); }
		if (saveDict.ContainsKey("power_of_swipe_received")) { SetPerkCreditsRecieved(PerkID.PowerOfSwipe, GHTool.GetValueOrDefault<int>("power_of_swipe_received", saveDict, 0)); }
		if (saveDict.ContainsKey("double_damage_spent")) { SetPerkCreditSpent(PerkID.DoubleDamage, GHTool.GetValueOrDefault<int>("double_damage_spent", saveDict, 0)); }
		if (saveDict.ContainsKey("double_damage_received")) { SetPerkCreditsRecieved(PerkID.DoubleDamage, GHTool.GetValueOrDefault<int>("double_damage_received", saveDict, 0)); }
	}
	public void SyncToServer(Dictionary<string, object> data) {
		// Server sync takes the same path as a server load.
		LoadFromServer(data);
	}
#endregion

#region Handlers
	private void GameLoadedHandler() {
		// Applies effects for skills already active when loading finishes: swiping is enabled only
		// if Power of Swipe is active.
		Singleton<PlayerController>.instance.swipingController.SetCanDoSwiping(Singleton<ActiveSkillModel>.instance.GetSkillInfo(ActiveSkillID.PowerOfSwipe).status == SkillStatus.Active);
		if (Singleton<ActiveSkillModel>.instance.GetSkillInfo(ActiveSkillID.DoubleDamage).status == SkillStatus.Active) {
			// The bonus key "DoubleDamagePerk" must match the one RemoveBonus uses in
			// SkillStatusChangedHandler, so the doubled damage is cleared when the skill leaves
			// the active state.
			Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, 2, "DoubleDamagePerk", true);
		}
	}
	private void SkillStatusChangedHandler(ActiveSkillID skillID, SkillStatus skillStatus) {
		if (skillID == ActiveSkillID.PowerOfSwipe) {
			// Any status other than Active turns swiping off.
			Singleton<PlayerController>.instance.swipingController.SetCanDoSwiping(skillStatus == SkillStatus.Active);
		} else if (skillID == ActiveSkillID.DoubleDamage) {
			if (skillStatus == SkillStatus.Active) {
				Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, 2, "DoubleDamagePerk", true);
			} else {
				Singleton<BonusModel>.instance.RemoveBonus("DoubleDamagePerk", true);
			}
		}
	}
#endregion

#region Perk Credits
	/// <summary>
	/// Mana potions are read from PlayerModel, and IDs without a case return 0.
	/// </summary>
	public int GetPerkCredits(PerkID perkID) {
		switch (perkID) {
			case PerkID.Doom: return doomCredits;
			case PerkID.MakeItRain: return makeItRainCredits;
			case PerkID.ClanMakeItRain: return clanMakeItRainCredits;
			case PerkID.PowerOfSwipe: return powerOfSwipeCredits;
			case PerkID.DoubleDamage: return doubleDamageCredits;
			case PerkID.ManaPotion: return Singleton<PlayerModel>.instance.GetNumManaPotionsAvailable();
			default: return 0;
		}
	}
	public void AddPerkCredit(PerkID perkID, int amount = 1) {
		// -1 marks that no known perk matched, so no event is raised for an unknown ID.
		int creditsAmount = -1;
		if (perkID == PerkID.Doom) {
			doomCreditsRecieved += amount;
			creditsAmount = doomCredits;
		} else if (perkID == PerkID.MakeItRain) {
			makeItRainCreditsRecieved += amount;
			creditsAmount = makeItRainCredits;
		} else if (perkID == PerkID.ClanMakeItRain) {
			clanMakeItRainCreditsRecieved += amount;
			creditsAmount = clanMakeItRainCredits;
		} else if (perkID == PerkID.PowerOfSwipe) {
			powerOfSwipeCreditsRecieved += amount;
			creditsAmount = powerOfSwipeCredits;
		} else if (perkID == PerkID.DoubleDamage) {
			doubleDamageCreditsRecieved += amount;
			creditsAmount = doubleDamageCredits;
		} else if (perkID == PerkID.ManaPotion) {
			// Mana potions are added through PlayerModel, and the event reports its new available
			// count.
			Singleton<PlayerModel>.instance.AddServerManaPotion(amount);
			creditsAmount = Singleton<PlayerModel>.instance.GetNumManaPotionsAvailable();
		}
		// A negative resulting balance also suppresses the event.
		if (creditsAmount >= 0 && PerkCreditsChangedDelegate != null && GameController.isGameLoaded) {
			PerkCreditsChangedDelegate(perkID, creditsAmount);
		}
	}
	/// <summary>
	/// The balance is checked before spent grows. With 2 credits, a request for 3 changes nothing
	/// and returns false, while true means the credits were taken.
	/// </summary>
	public bool SpendPerkCredit(PerkID perkID, int amount = 1) {
		int creditsAmount = -1;
		if (perkID == PerkID.Doom) {
			if (doomCredits >= amount) {
				doomCreditsSpent += amount;
				creditsAmount = doomCredits;
			}
		} else if (perkID == PerkID.MakeItRain) {
			if (makeItRainCredits >= amount) {
				makeItRainCreditsSpent += amount;
				creditsAmount = makeItRainCredits;
			}
		} else if (perkID == PerkID.ClanMakeItRain) {
			if (clanMakeItRainCredits >= amount) {
				clanMakeItRainCreditsSpent += amount;
				creditsAmount = clanMakeItRainCredits;
			}
		} else if (perkID == PerkID.PowerOfSwipe) {
			if (powerOfSwipeCredits >= amount) {
				powerOfSwipeCreditsSpent += amount;
				creditsAmount = powerOfSwipeCredits;
			}
		} else if (perkID == PerkID.DoubleDamage) {
			if (doubleDamageCredits >= amount) {
				doubleDamageCreditsSpent += amount;
				creditsAmount = doubleDamageCredits;
			}
		} else if (perkID == PerkID.ManaPotion) {
			if (Singleton<PlayerModel>.instance.GetNumManaPotionsAvailable() >= amount) {
				Singleton<PlayerModel>.instance.SpendManaPotion(amount);
				creditsAmount = Singleton<PlayerModel>.instance.GetNumManaPotionsAvailable();
			}
		}
		// Success depends on creditsAmount, which stays -1 when the balance was short or the ID
		// unknown. Spending the last credit gives 0 and still counts as success.
		if (creditsAmount >= 0) {
			if (PerkCreditsChangedDelegate != null && GameController.isGameLoaded) {
				PerkCreditsChangedDelegate(perkID, creditsAmount);
			}
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Returns spent counts only, not balances. Mana potions read PlayerModel's spent counter.
	/// </summary>
	public int GetPerkCreditSpent(PerkID perkID) {
		switch (perkID) {
			case PerkID.Doom: return doomCreditsSpent;
			case PerkID.MakeItRain: return makeItRainCreditsSpent;
			case PerkID.ClanMakeItRain: return clanMakeItRainCreditsSpent;
			case PerkID.PowerOfSwipe: return powerOfSwipeCreditsSpent;
			case PerkID.DoubleDamage: return doubleDamageCreditsSpent;
			case PerkID.ManaPotion: return Singleton<PlayerModel>.instance.manaPotionSpent;
			default: return 0;
		}
	}
	public void SetPerkCreditSpent(PerkID perkID, int amount) {
		// A value that ValidateNumber rejects leaves every counter unchanged.
		if (!Singleton<ExceptionHandlerScript>.instance.ValidateNumber("SetPerkCreditSpent <" + GHTool.GetEnumString(perkID) + ">", amount)) {
			return;
		}
		int creditsAmount = -1;
		if (perkID == PerkID.Doom) {
			// Only a real change updates the counter and sets creditsAmount, so an equal value
			// raises no event. ManaPotion has no branch here and is left alone.
			if (doomCreditsSpent != amount) {
				doomCreditsSpent = amount;
				creditsAmount = doomCredits;
			}
		} else if (perkID == PerkID.MakeItRain) {
			if (makeItRainCreditsSpent != amount) {
				makeItRainCreditsSpent = amount;
				creditsAmount = makeItRainCredits;
			}
		} else if (perkID == PerkID.ClanMakeItRain) {
			if (clanMakeItRainCreditsSpent != amount) {
				clanMakeItRainCreditsSpent = amount;
				creditsAmount = clanMakeItRainCredits;
			}
		} else if (perkID == PerkID.PowerOfSwipe) {
			if (powerOfSwipeCreditsSpent != amount) {
				powerOfSwipeCreditsSpent = amount;
				creditsAmount = powerOfSwipeCredits;
			}
		} else if (perkID == PerkID.DoubleDamage) {
			if (doubleDamageCreditsSpent != amount) {
				doubleDamageCreditsSpent = amount;
				creditsAmount = doubleDamageCredits;
			}
		}
		// Setting spent above received gives a negative balance, and that raises no event.
		if (creditsAmount >= 0 && PerkCreditsChangedDelegate != null && GameController.isGameLoaded) {
			PerkCreditsChangedDelegate(perkID, creditsAmount);
		}
	}
	public void SetPerkCreditsRecieved(PerkID perkID, int amount) {
		if (!Singleton<ExceptionHandlerScript>.instance.ValidateNumber("SetPerkCreditsRecieved <" + GHTool.GetEnumString(perkID) + ">", amount)) {
			return;
		}
		// Here the event fires on any change of balance rather than on a sign check, so it also
		// fires when the new balance is negative.
		int origCreditsAmount = GetPerkCredits(perkID);
		int newCreditsAmount = origCreditsAmount;
		if (perkID == PerkID.Doom) {
			if (doomCreditsRecieved != amount) {
				doomCreditsRecieved = amount;
				newCreditsAmount = doomCredits;
			}
		} else if (perkID == PerkID.MakeItRain) {
			if (makeItRainCreditsRecieved != amount) {
				makeItRainCreditsRecieved = amount;
				newCreditsAmount = makeItRainCredits;
			}
		} else if (perkID == PerkID.ClanMakeItRain) {
			if (clanMakeItRainCreditsRecieved != amount) {
				clanMakeItRainCreditsRecieved = amount;
				newCreditsAmount = clanMakeItRainCredits;
			}
		} else if (perkID == PerkID.PowerOfSwipe) {
			if (powerOfSwipeCreditsRecieved != amount) {
				powerOfSwipeCreditsRecieved = amount;
				newCreditsAmount = powerOfSwipeCredits;
			}
		} else if (perkID == PerkID.DoubleDamage) {
			if (doubleDamageCreditsRecieved != amount) {
				doubleDamageCreditsRecieved = amount;
				newCreditsAmount = doubleDamageCredits;
			}
		}
		if (origCreditsAmount != newCreditsAmount && PerkCreditsChangedDelegate != null && GameController.isGameLoaded) {
			PerkCreditsChangedDelegate(perkID, newCreditsAmount);
		}
	}
	/// <summary>
	/// Sends each ID to its use method. ClanMakeItRain goes to TryBuyMakeItRainClan, and an unknown
	/// ID returns false.
	/// </summary>
	public bool UsePerk(PerkID perkID) {
		switch (perkID) {
			case PerkID.ManaPotion: return UseManaPotion();
			case PerkID.Doom: return UseDoom();
			case PerkID.MakeItRain: return UseMakeItRain();
			case PerkID.ClanMakeItRain: return TryBuyMakeItRainClan();
			case PerkID.PowerOfSwipe: return UsePowerOfSwipe();
			case PerkID.DoubleDamage: return UseDoubleDamage();
			default: return false;
		}
	}
	public bool UseDoom() {
		// A free credit is tried first. Because || short-circuits, diamonds are charged only when
		// no credit could be spent.
		if (SpendPerkCredit(PerkID.Doom) || Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(GetPerkCost(PerkID.Doom), DiamondTransactionType.Local, PurchaseType.Perk, GHTool.GetEnumString(PerkID.Doom))) {
			Singleton<PlayerController>.instance.stateHandler.DoState("doom", true);
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
			return true;
		} else {
			return false;
		}
	}
	public bool UseManaPotion() {
		// At or above the mana cap the potion is refused before any potion or diamonds are used.
		if (Singleton<PlayerModel>.instance.currentMana >= Singleton<PlayerModel>.instance.currentManaCap) {
			Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("MANA_AT_CAP"), 5);
			return false;
		}
		// A potion from PlayerModel is tried first, and diamonds are charged only if that returns
		// false.
		if (Singleton<PlayerModel>.instance.SpendManaPotion() || Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(GetPerkCost(PerkID.ManaPotion), DiamondTransactionType.Local, PurchaseType.Perk, GHTool.GetEnumString(PerkID.ManaPotion))) {
			Singleton<PlayerModel>.instance.RefillMana();
			Singleton<ActiveSkillModel>.instance.ResetAllActiveSkillCooldowns();
			Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, true);
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
			return true;
		} else {
			return false;
		}
	}
	public bool UseMakeItRain() {
		if (SpendPerkCredit(PerkID.MakeItRain) || Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(GetPerkCost(PerkID.MakeItRain), DiamondTransactionType.Local, PurchaseType.Perk, GHTool.GetEnumString(PerkID.MakeItRain))) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MakeItRain, AudioGroupEnum.SoundEffects,1);
			Singleton<FairyController>.instance.SpawnMakeItRainFaries();
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
			return true;
		} else {
			return false;
		}
	}
	public bool UsePowerOfSwipe() {
		//check that the skill is ready before buying it
		if (Singleton<ActiveSkillModel>.instance.GetSkillInfo(ActiveSkillID.PowerOfSwipe).status == SkillStatus.Ready) {
			// Payment and achievement progress both happen before ActivateSkill, so the returned
			// value reports activation, not payment.
			if (SpendPerkCredit(PerkID.PowerOfSwipe) || Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(GetPerkCost(PerkID.PowerOfSwipe), DiamondTransactionType.Local, PurchaseType.Perk, GHTool.GetEnumString(PerkID.PowerOfSwipe))) {
				Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
				return Singleton<ActiveSkillModel>.instance.ActivateSkill(ActiveSkillID.PowerOfSwipe);
			}
		}
		return false;
	}

	public bool UseDoubleDamage() {
		//check that the skill is ready before buying it
		if (Singleton<ActiveSkillModel>.instance.GetSkillInfo(ActiveSkillID.DoubleDamage).status == SkillStatus.Ready) {
			if (SpendPerkCredit(PerkID.DoubleDamage) || Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(GetPerkCost(PerkID.DoubleDamage), DiamondTransactionType.Local, PurchaseType.Perk, GHTool.GetEnumString(PerkID.DoubleDamage))) {
				Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
				return Singleton<ActiveSkillModel>.instance.ActivateSkill(ActiveSkillID.DoubleDamage);
			}
		}
		return false;
	}
	/// <summary>
	/// Both wrappers always return true. The clan one passes the sending member's name and the
	/// player one passes an empty name.
	/// </summary>
	private bool UseClanMakeItRainFromClan(string clanMember) {
		UseClanMakeItRain(true, clanMember);
		return true;
	}
	private bool UseClanMakeItRainFromPlayer() {
		UseClanMakeItRain(false, string.Empty);
		return true;
	}
	/// <summary>
	/// Each active global event gets one ClanCratesSentReceived progress step before the clan ship
	/// effect starts, for sent and received make-it-rain alike.
	/// </summary>
	private void UseClanMakeItRain(bool fromClan, string userName) {
		IEnumerable<GlobalEventType> activeGlobalEvents = Singleton<GlobalEventsModel>.instance.GetActiveInEffectGlobalEvents();
		foreach(GlobalEventType currGlobalEvent in activeGlobalEvents) {
			Singleton<GlobalEventsController>.instance.GlobalEventTaskAddProgress(currGlobalEvent, GlobalEventTaskType.ClanCratesSentReceived, 1); 
		}
		Singleton<ClanShipController>.instance.ClanMakeItRain(fromClan, userName);
	}
	public bool TryBuyMakeItRainClan() {
		// Uses CheckEnoughDiamondsShowPanel instead of the local spending call. The effect itself
		// waits for the server response in ClanMakeItRainCallback.
		if (SpendPerkCredit(PerkID.ClanMakeItRain) || Singleton<PlayerModel>.instance.CheckEnoughDiamondsShowPanel(GetPerkCost(PerkID.ClanMakeItRain), PurchaseType.Perk, GHTool.GetEnumString(PerkID.ClanMakeItRain))) {
			ServerAPI.ClanMakeItRain(ClanMakeItRainCallback, null);
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.Perk, 1);
			//make sure that the client is refreshed when needed
			Singleton<AccountModel>.instance.playerProfileDataCacheInvalid = true;
			Singleton<AvatarModel>.instance.UnlockCrateAvatars(true);
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Each listed clan member name triggers one received make-it-rain, so a name listed twice runs
	/// the effect twice.
	/// </summary>
	public void RecievePerksFromClan(Dictionary<PerkID, List<string>> perks) {
		if (perks.ContainsKey(PerkID.ClanMakeItRain)) {
			List<string> clanMembers = perks[PerkID.ClanMakeItRain];
			for (int i = 0; i < clanMembers.Count; i++) {
				UseClanMakeItRainFromClan(clanMembers[i]);
			}
		}
	}
	private void ClanMakeItRainCallback(ServerResponse result) {
		// On success, diamonds are synced from the response before the local effect and analytics
		// run. On failure, only an error alert is shown.
		if (result.IsSuccess) {
			Singleton<PlayerModel>.instance.SyncDiamondsToServer(result, false);
			//Client side stuffs
			UseClanMakeItRainFromPlayer();
			Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.Perk, GHTool.GetEnumString(PerkID.ClanMakeItRain), ResourceType.Diamond, GetPerkCost(PerkID.ClanMakeItRain), 1);
		} else {
			Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR"), LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), null, null);
		}
	}
#endregion

#region Perk Info
	/// <summary>
	/// The cost is the parsed BaseCost truncated to int, so 12.7 becomes 12. A perk with no table
	/// row costs 0.
	/// </summary>
	public int GetPerkCost(PerkID perkID) {
		if (allParsedPerkInfo.ContainsKey(perkID)) {
			return (int)allParsedPerkInfo[perkID].baseCost;
		} else {
			return 0;
		}
	}
	public double GetTotalMakeItRainAmount() {
		// One Chesterson's gold times the server-set count. For example, 100 gold and a count of 5
		// give 500.
		return Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.makeItRainChestersonCount;
	}
	public double GetTotalClanMakeItRainAmount() {
		return Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.clanMakeItRainChestersonCount;
	}
	public double GetSmallClanMakeItRainAmount() {
		// Divides the clan total by clanMakeItRainPercent as given, so a total of 500 and a value
		// of 10 give 50.
		return GetTotalClanMakeItRainAmount() / ServerVarsModel.clanMakeItRainPercent;
	}
#endregion
}

/// <summary>
/// Copies the three fields of a parsed row and adds no members of its own.
/// </summary>
public class PerkInfo : ParsedPerkInfo{
	public PerkInfo() {}
	public PerkInfo(ParsedPerkInfo parsedInfo) {
		ID = parsedInfo.ID;
		baseAmount = parsedInfo.baseAmount;
		baseCost = parsedInfo.baseCost;
	}
}
/// <summary>
/// Holds one PerkInfo table row, and ToString joins its three fields into one line.
/// </summary>
public class ParsedPerkInfo {
	public PerkID ID;
	public double baseAmount;
	public double baseCost;
	public ParsedPerkInfo() {}
	public override string ToString() {
		return "ID: " + ID + " | BaseAmount: " + baseAmount + " | BaseCost: " + baseCost;
	}
}
