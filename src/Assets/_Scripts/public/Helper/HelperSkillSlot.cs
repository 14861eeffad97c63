using UnityEngine;

/// <summary>
/// One skill hexagon of a helper's list item: locked, unlocked, shown or hidden
/// </summary>
public class HelperSkillSlot : MonoBehaviour
{
	public tk2dSprite skillIcon;
	public GameObject lockedIcon;

	public HelperSkillInfo info { get; private set; }

	public void Initialize(int iSkillID)
	{
		info = Singleton<HelperModel>.instance.GetHelperSkillInfo(iSkillID);
		skillIcon.SetSprite(info.GetHelperIconSpriteName());
		SetLocked(!info.isUnlocked);
	}

	public void Unlock()
	{
		SetLocked(false);
		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void SetLocked(bool iLocked)
	{
		lockedIcon.SetActive(iLocked);
		skillIcon.color = iLocked ? Color.gray : Color.white;
	}
}
