using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the avatar select panel; tapping an avatar makes it the current one
/// </summary>
public class AvatarSelectRowScript : MonoBehaviour
{
	public const int NUMBER_OF_ITEMS = 4;

	public GameObject avatarSlotPrefab;
	public float slotSpacing = 1.2f;

	public void Init(List<AvatarID> iAvatarIDs)
	{
		if (iAvatarIDs == null)
		{
			return;
		}

		for (int i = 0; i < iAvatarIDs.Count; i++)
		{
			AvatarID avatarID = iAvatarIDs[i];
			GameObject slotObject = Instantiate(avatarSlotPrefab, transform);
			slotObject.transform.localPosition = Vector3.right * slotSpacing * (i - (NUMBER_OF_ITEMS - 1) * 0.5f);
			slotObject.GetComponent<tk2dSprite>().SetSprite(AvatarModel.GetAvatarSpriteString(avatarID));
			slotObject.GetComponent<tk2dUIItem>().OnClick += () => {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
				AvatarModel.instance.currentAvatar = avatarID;
			};
		}
	}
}
