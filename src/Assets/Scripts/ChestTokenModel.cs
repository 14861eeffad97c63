/*
 * Tracks the chest token count, saves it locally, and claims a chest from the server once the
 * count reaches the daily reward cost. The server load and the collect callback change the count
 * through SetNumberOfTokens, which notifies listeners and then either requests a chest or records
 * the count as the previous one. The callback reads the new token value, queues an animation from
 * the previous to the new count, applies it, and passes the response to the reward model. Conflict
 * or sync errors trigger a player resync.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using System.Collections;

public class ChestTokenModel : Singleton<ChestTokenModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {
	public Action<int> chestTokenCountChangedDelegate;
	 
	public int prevNumChestTokens;
	public int numChestTokens;

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
		saveDict.Add("numChestTokens", numChestTokens);
		saveDict.Add("prevNumChestTokens", prevNumChestTokens);
	}
	
	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
		numChestTokens = saveDict.GetValueOrDefault<int>("numChestTokens", 0);
		prevNumChestTokens = saveDict.GetValueOrDefault<int>("prevNumChestTokens", 0);
	}

	/// <summary>
	/// Nothing is written here; the count only comes back from the server.
	/// </summary>
	public void SaveToServer(Dictionary<string, object> saveDict) {
	}

	public void LoadFromServer(Dictionary<string, object> saveDict) {
		// Falls back to the current count when the key is missing, which still runs through
		// SetNumberOfTokens and can trigger a collect.
		SetNumberOfTokens(GHTool.GetValueOrDefault<int>("chest_tokens", saveDict, numChestTokens));
	}

	public void SyncToServer(Dictionary<string, object> data) {
		StartCoroutine(CollectChestFromSync(data));
	}

	IEnumerator CollectChestFromSync(Dictionary<string, object> data){
		yield return new WaitForSeconds(1f);

		// Waits one second, then until equipment syncing ends, before applying server data.
		while (Singleton<EquipmentModel>.instance.IsEquipmentSyncing()) {
			yield return null;
		}

		LoadFromServer(data);
	}

	public void SetNumberOfTokens(int currentNumTokens, int previousNumTokens){
		this.prevNumChestTokens = previousNumTokens;
		SetNumberOfTokens(currentNumTokens);
	}
	
	public void SetNumberOfTokens(int currentNumTokens) {
		this.numChestTokens = currentNumTokens;
		
		if(chestTokenCountChangedDelegate != null){
			chestTokenCountChangedDelegate(numChestTokens);
		}

		// prevNumChestTokens is not updated on the collect path, so it keeps the last count below
		// the cost for the animation; with a cost of 10, going from 9 to 10 leaves prev at 9.
		if(numChestTokens >= ServerVarsModel.dailyRewardChestTokenCost) {
			CollectChestFromServer();
		}else{
			prevNumChestTokens = currentNumTokens;
		}
	}
	
	
	void CollectChestFromServer() {
		List<int> removeList = Singleton<EquipmentModel>.instance.GetRemoveAbleList((int)RewardID.Equipment /* 10 */);
		
		ServerAPI.CollectChest(removeList, ProcessCollectChestCallback);
	}
	
	void ProcessCollectChestCallback(ServerResponse response) {
		if(response.IsSuccess && response.GetValueOrDefault<bool>("did_collect", false)) {
			// get the chest type
			var chestType = response.GetString("chest_type", string.Empty);
			
			var list = response.GetServerResponseList("rewards");
			for(int i = 0; i < list.Count; ++i) {
				RewardID rewardID = RewardModel.ConvertServerToReward(list[i].GetString("item_type", string.Empty));
			
				if(rewardID == RewardID.ChestToken) {
					ServerResponse rewardData = list[i].GetServerResponse("data");
					
					// get the new number of chest tokens
					int newNumTokens = rewardData.GetValueOrEmpty<int>("new_value");
					
					// queue the animations
					Singleton<RewardAnimationController>.instance.QueueTokenAnimation(prevNumChestTokens, newNumTokens, chestType, null);
					
					// apply the new chest token value
					SetNumberOfTokens(newNumTokens);
					
					// Only the first chest token reward is applied.
					break;
				}
			}
			
			// process the rewards
			Singleton<RewardModel>.instance.ProcessRewards(response);
		}else if(response.ErrorCode == "409" ||	//conflict
		         response.ErrorCode == "502"){ 	//sync
			
			// Sync Player
			Singleton<AccountModel>.instance.SyncPlayer();
		}		
	}
}
