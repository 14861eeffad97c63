/// <summary>
/// Drives the client side of equipment collection, feeding (salvage) and equipping. Collecting
/// reports the uncollected count to achievements, then asks the server to reward the current stage
/// while removing a list of removable items. AddCallBack applies the reply to the backpack, queues
/// reward animations and grants salvage diamonds. Feeding flags an item and records its unique ID
/// in feedingLine before the server call. Both are undone on failure, or by FeedCallBack once the
/// item is removed. Awake must run before any API call, since it caches the model and creates
/// feedingLine.
/// </summary>
public class EquipmentController : Singleton<EquipmentController> {
	
	private EquipmentModel eMod;

	/// <summary>
	/// Unique IDs of items whose feed request is pending. FeedEquipment adds them; they are removed
	/// on failure or in FeedCallBack.
	/// </summary>
	public System.Collections.Generic.List<int> feedingLine
	{ get; private set; }

	public EquipmentScrollListScript scrollList;
	private void Awake()
	{
		eMod = EquipmentModel.instance;

		feedingLine = new System.Collections.Generic.List<int>();
	}

	private void Start () 
	{
	}


	#region EquipmentAPI
	public void AddEquipment()
	{
		// The count is reported to achievements before the server request, whatever that request's
		// outcome; AddCallBack later overwrites it with the server total.
		int amount = eMod.GetUncollectedEquipments();

		AchievementModel.instance.AddProgress(AchievementType.EquipmentCollected, amount);

		SalvageExcessEquipment(); 
	}

	public void SalvageExcessEquipment()
	{
		// Removable backpack IDs are requested in a number sized by the uncollected count, then
		// sent with the current stage; AddCallBack handles the reply.
		int amount = EquipmentModel.instance.GetUncollectedEquipments();
		System.Collections.Generic.List<int> salvageID = EquipmentModel.instance.GetRemoveAbleList(amount);
		ServerAPI.EquipmentReward(
			(int)StageLogicController.instance.currentStage,
			salvageID,
			new RequestFinishedDelegate(AddCallBack)); 
	}

	public void FeedEquipment(EquipmentInfo iEquipment)
	{
		// Null or unfeedable items are ignored without contacting the server.
		if(iEquipment == null || !iEquipment.IsFeedable())
		{
			return;
		}

		// The item is flagged, queued and animated optimistically, before the server replies.
		iEquipment.Feeding(true);
		feedingLine.Add(iEquipment.uniqueID);

		this.scrollList.FeedAnim(iEquipment, true);
		ServerAPI.EquipmentFeed(iEquipment.uniqueID, new RequestFinishedDelegate((ServerResponse result) =>
		{
			// On failure the optimistic flag, queue entry and animation are rolled back;
			// FeedCallBack then shows the error notice, since it runs for both outcomes.
			if(!result.IsSuccess)
			{
				iEquipment.Feeding(false);
				feedingLine.Remove(iEquipment.uniqueID);
				this.scrollList.FeedAnim(iEquipment, false);
			}
			FeedCallBack(result);
		}));
	}

	public void AddCallBack(ServerResponse result) 
	{
		if(result.IsSuccess)
		{
			// The pickup object is destroyed and its lock released on any success, even when the
			// reply carries no rewards.
			EquipmentDropScript.RemoveAfterAdd();

			//Remove from backpack
			int salavagedDiamonds = 0;
			// Salvaged items leave the backpack here. Their diamonds are granted only inside the
			// reward-animation callback below, so they apply only when the reply also has a
			// non-empty reward list.
			if(result.GetData().ContainsKey("salvage_list"))
			{
				UnityEngine.Debug.LogError("SALVAGELIST");
				System.Collections.Generic.List<int> salvageList = result.GetIntList("salvage_list");
				if(salvageList!=null && salvageList.Count>0)
				{
					eMod.RemoveFromBackpack(salvageList);
				}

				salavagedDiamonds = result.GetValueOrDefault<int>("diamonds_received");
			}
			else
			{
				UnityEngine.Debug.LogError("NO SALVAGELIST");
			}

			if(result.GetData().ContainsKey("reward"))
			{
				System.Collections.Generic.List<object> reward = result.GetList("reward");
				if(reward != null && reward.Count > 0)
				{
					// Declared outside the loop, so an entry missing a key reuses the previous
					// entry's value. An entry that is not a dictionary is still added, with the
					// previous or default values.
					int level = 0;
					int slot = 0;
					EquipmentID uEquipmentID = EquipmentID.None;

					//Set server smart stage
					int maxStage = result.GetValueOrDefault<int>("last_collected");
					// lastMaxStage only moves forward; a smaller last_collected is ignored.
					if(eMod.lastMaxStage < maxStage) {eMod.lastMaxStage = maxStage;}


					//Play reward animations
					System.Collections.Generic.List<RewardAnimationInfo> rewardAnimationInfoList = new System.Collections.Generic.List<RewardAnimationInfo>();

					foreach(object entry in reward)
					{
						System.Collections.Generic.Dictionary<string, object> content = entry as System.Collections.Generic.Dictionary<string, object>;
						if(content != null)
						{
							if(content.ContainsKey("level"))
							{
								int.TryParse(content["level"].ToString(), out level);
							}
							if(content.ContainsKey("slot"))
							{
								int.TryParse(content["slot"].ToString(), out slot);
							}
							if(content.ContainsKey("equipment_id"))
							{
								uEquipmentID = GHTool.GetEnum<EquipmentID>(content["equipment_id"].ToString());
							}
						}
						EquipmentInfo infoToAdd = new EquipmentInfo(uEquipmentID, slot, level, uEquipmentID);
						eMod.AddToBackpack(infoToAdd);
						eMod.AddToLookList(uEquipmentID);
						if(eMod.UpdatedBackpack != null)
						{
							eMod.UpdatedBackpack(EquipmentAction.Add, infoToAdd);
						}

						// Rarity 2 and 3 get a colored localized label. Any other rarity gets an
						// empty label, so the caption starts with a line break.
						string rarityString = string.Empty;
						if(infoToAdd.rarity == 2)
						{
							rarityString = GHTool.Format("<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty) + "</color>");
						}
						else if(infoToAdd.rarity == 3)
						{
							rarityString = GHTool.Format("<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>");
						}
						RewardAnimationInfo rewardInfo = new RewardAnimationInfo(RewardAnimationType.Equipment, rarityString + "\n" + LocalizationModel.GetLocalizedString(GHTool.GetEnumString(uEquipmentID)), GHTool.GetEnumString(uEquipmentID), null, infoToAdd.rarity);
						rewardAnimationInfoList.Add(rewardInfo);
					}

					// Replaces the local progress added in AddEquipment with the server's running
					// total.
					AchievementModel.instance.SetProgress(AchievementType.EquipmentCollected,
					                                result.GetValueOrDefault<int>("total_equipment_collected"),
					                                       false);
					
					// Diamonds, their notice and analytics wait for the queued reward animations
					// to complete, so the balance change follows the reward display.
					RewardAnimationController.instance.QueueMultiRewardAnimation(rewardAnimationInfoList, () => 
					{
						if(salavagedDiamonds > 0)
						{
							// Play the SFX and add diamonds before server balance sync
							PlayerModel.instance.AddDiamondsWithAnimation(salavagedDiamonds, DiamondTransactionType.Server);

							NotificationModel.instance.ShowNotification(
								string.Format(
									LocalizationModel.GetLocalizedString("DIAMONDS_FOR_SELLING_EQUIPMENT"),
									salavagedDiamonds + " <sprite=\"textSprites\" index=0>"),
								5f);

							AnalyticsModel.instance.LogResourceGain(
									ResourceType.Diamond,
									salavagedDiamonds,
									GHTool.GetEnumString(DiamondSourceType.SellEquipment),
									"Auto");
						}
					}, 5);
				}
			}


			//Update extra excess Stages
			if(result.ContainsKey("equipment_drop_stage_list"))
			{
				// Extra drop stages are stored sorted ascending.
				EquipmentModel.instance.SetExtraEquipments(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(result.GetIntList("equipment_drop_stage_list"), v => v)));
			}
		}
		else
		{
			// The pickup shows its no-connection icon and a forced player sync is requested.
			EquipmentDropScript.AddFailed();
			NotificationModel.instance.ShowNotification("<sprite=\"textSprites\" index=7> " + LocalizationModel.GetLocalizedString("NEED_INTERNET_TO_COLLECT_EQUIPMENT"), 5f);
		}
	}
	private void FeedCallBack(ServerResponse result) 
	{
		if(result.IsSuccess)
		{
			// -1 marks a reply without an equipment id. Such a reply changes nothing, so the
			// item's Feeding flag and feedingLine entry stay as they are.
			int equipmentUID = result.GetValueOrDefault<int>("equipment_id",-1);
			if(equipmentUID!=-1)
			{
				// The lookup uses the id the server returned. The info is read before removal so
				// it can still be passed to analytics and the UpdatedBackpack event.
				int backpackIndex = eMod.GetBackpackIndex(equipmentUID);
				EquipmentInfo info = eMod.GetBackpackInfo(backpackIndex);
				info.Feeding(false);
				feedingLine.Remove(equipmentUID);

				this.scrollList.FeedAnim(info, false);
				eMod.RemoveFromBackpackIndex(backpackIndex);

				int numDiamondsAdded = result.GetValueOrDefault<int>("diamonds_added");
				PlayerModel.instance.AddDiamondsWithAnimation(numDiamondsAdded, DiamondTransactionType.Server);
				AnalyticsModel.instance.LogResourceGain(ResourceType.Diamond, numDiamondsAdded, GHTool.GetEnumString(DiamondSourceType.SellEquipment), GHTool.GetEnumString(info.equipmentID));

				if(eMod.UpdatedBackpack != null)
				{
					eMod.UpdatedBackpack(EquipmentAction.Feed, info);
				}
			}
		}
		else
		{
			NotificationModel.instance.ShowNotification("<sprite=\"textSprites\" index=7> " + LocalizationModel.GetLocalizedString("NEED_INTERNET_TO_SALVAGE_EQUIPMENT"), 5f);
		}
	}
	#endregion
	
	public void EquipEquipment(EquipmentInfo iEquipment)
	{		
		if(iEquipment == null || !iEquipment.IsEquippable())
		{
			return;
		}


		//Checks last equipped
		int lastEquippedIndex = eMod.GetEquippedBackpackIndex(iEquipment.category);
		// Only one item per category stays equipped: the current holder is unequipped first. The
		// new item is equipped only if it is in the backpack, yet the Equip event fires either
		// way.
		if(lastEquippedIndex != -1)
		{
			eMod.GetBackpackInfo(lastEquippedIndex).Equip(false);
		}
		
		//Check current idx
		if(eMod.GetBackpackIndex (iEquipment.uniqueID) != -1)
		{
			eMod.GetBackpackInfo(eMod.GetBackpackIndex (iEquipment.uniqueID)).Equip(true);
		}

		if(eMod.UpdatedBackpack != null)
		{
			eMod.UpdatedBackpack(EquipmentAction.Equip, iEquipment);
		}
	}

	public void ToggleLockEquipment(EquipmentInfo iEquipment)
	{
		// Unlocking is always allowed. Locking is allowed only while the locked count is below
		// maxLockableSlots; with a cap of 10 and 10 already locked, only the error notice appears.
		if(iEquipment.locked)  // Unlocking
		{
			iEquipment.ToggleLock();

			if(eMod.UpdatedBackpack != null)
			{
				eMod.UpdatedBackpack(EquipmentAction.Lock, iEquipment);
			}
		}
		else if(eMod.GetNumOfLocked () < ServerVarsModel.maxLockableSlots)  // Locking capped
		{
			iEquipment.ToggleLock();

			if(eMod.UpdatedBackpack != null)
			{
				eMod.UpdatedBackpack(EquipmentAction.Lock, iEquipment);
			}
		}
		else
		{
			NotificationModel.instance.ShowNotification (LocalizationModel.GetLocalizedString("MAX_LOCKABLE_ERROR").Replace("{0}", ServerVarsModel.maxLockableSlots.ToString()), 5f);
		}

	}



}
