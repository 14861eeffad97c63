using UnityEngine;

public class BackgroundController : Singleton<BackgroundController>
{
	public ParticleSystem platformRisePS;

	public BackgroundType currentBackgroundType { get; private set; }
	private BackgroundScript currentBackground;

	public void LoadCreateBackgroundByStageLevel(int iStage, CharacterType iCharacterType)
	{
		LoadAndCreateBackground(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(iStage, iCharacterType));
	}

	//each theme's background is a prefab holding a BackgroundScript
	public void LoadAndCreateBackground(BackgroundType iType)
	{
		if (currentBackground != null && currentBackgroundType == iType)
		{
			return;
		}

		if (currentBackground != null)
		{
			Destroy(currentBackground.gameObject);
		}

		GameObject backgroundObject = Instantiate(Resources.Load("Prefabs/Backgrounds/" + GHTool.GetEnumString(iType))) as GameObject;
		backgroundObject.transform.SetParent(transform, false);
		currentBackground = backgroundObject.GetComponent<BackgroundScript>();
		currentBackgroundType = iType;
	}

	//a helper stands on a platform: it rises once and stays
	public void SetPlatformAvailable(PlatformPosition iPosition)
	{
		//a background shows the platforms it has
		if (currentBackground != null && (iPosition == PlatformPosition.All || (int)iPosition < currentBackground.platforms.Length))
		{
			currentBackground.SetPlatformAvailable(iPosition, platformRisePS);
		}

		BackgroundModel backgroundModel = Singleton<BackgroundModel>.instance;
		if (iPosition == PlatformPosition.All)
		{
			foreach (PlatformPosition position in new System.Collections.Generic.List<PlatformPosition>(backgroundModel.platformUnlockedDict.Keys))
			{
				backgroundModel.platformUnlockedDict[position] = true;
			}
		}
		else
		{
			backgroundModel.platformUnlockedDict[iPosition] = true;
		}
	}
}
