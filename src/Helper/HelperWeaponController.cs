using System.Collections.Generic;
using UnityEngine;

public class HelperWeaponController : Singleton<HelperWeaponController>, ISavable<ISavableGlobal>, ISavableGlobal
{
	public System.Action<int> weaponsToCollectCountChangedDelegate;

	//SAVED: weapons won and not yet handed to the helpers
	private int weaponsToCollect = 0;

	public int GetWeaponsToCollectCount()
	{
		return weaponsToCollect;
	}

	//each weapon waiting goes to a helper drawn at random
	public void CollectAllWeapons()
	{
		if (weaponsToCollect <= 0)
		{
			return;
		}

		List<HelperInfo> allHelpers = Singleton<HelperModel>.instance.GetAllHelperInfos();
		for (int i = 0; i < weaponsToCollect; i++)
		{
			Singleton<HelperModel>.instance.AddHelperWeapon(allHelpers[Random.Range(0, allHelpers.Count)].ID);
		}

		SetWeaponsToCollectCount(0);
		Singleton<PanelModel>.instance.CreateHelperWeaponPanel();
	}

	private void SetWeaponsToCollectCount(int iCount)
	{
		weaponsToCollect = iCount;
		if (weaponsToCollectCountChangedDelegate != null)
		{
			weaponsToCollectCountChangedDelegate(weaponsToCollect);
		}
	}

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		saveDict["weaponsToCollect"] = weaponsToCollect;
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		SetWeaponsToCollectCount(saveDict.GetValueOrDefault<int>("weaponsToCollect", 0));
	}
}
