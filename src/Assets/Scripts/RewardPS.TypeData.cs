using UnityEngine;

public partial class RewardPS
{
	// What each kind of reward shows: the collection its image is in, the image's scale, its frame and the white silhouette flashed first
	protected void SetTypeSpecificData(RewardAnimationType iType, out tk2dSpriteCollectionData spriteCollection, out Vector3 imageScale, out bool useBorder, out bool useBackgroundCircle, out bool shouldCrop, out Color backgroundCircleColor, out string whiteSpriteName)
	{
		SpriteCollection collection = SpriteCollection.HUD;
		imageScale = Vector3.one;
		useBorder = false;
		useBackgroundCircle = false;
		shouldCrop = false;
		backgroundCircleColor = Color.white;

		switch (iType)
		{
			case RewardAnimationType.Artifact:
				collection = SpriteCollection.ArtifactIconCollection;
				useBorder = true;
				break;
			case RewardAnimationType.Equipment:
				collection = SpriteCollection.EquipmentIconCollection;
				useBorder = true;
				break;
			case RewardAnimationType.Pet:
				collection = SpriteCollection.PetIconCollection;
				useBackgroundCircle = true;
				shouldCrop = true;
				break;
			case RewardAnimationType.Perk:
				collection = SpriteCollection.PerkCollection;
				useBorder = true;
				break;
			case RewardAnimationType.Avatar:
				useBackgroundCircle = true;
				shouldCrop = true;
				backgroundCircleColor = Color.gray;
				break;
			default:
				imageScale = Vector3.one * 2f;
				break;
		}

		spriteCollection = spriteCollections[(int)collection];
		whiteSpriteName = "white" + iType;
	}
}
