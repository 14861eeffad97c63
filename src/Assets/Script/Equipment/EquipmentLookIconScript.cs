/*
 * One icon slot in the look grid. Awake subscribes the apply button but disables it and hides both
 * markers until Initialize binds a look and the owning panel. The five default looks are drawn
 * with the sprite named after EquipmentID.None. A tap reports this slot's look to the panel's
 * UpdateLookPanel.
 */
using UnityEngine;

public class EquipmentLookIconScript : MonoBehaviour
{
	public tk2dSprite mainIcon;
	public GameObject original;
	public GameObject current;

	public tk2dUIItem applyButton;

	EquipmentID mylook = EquipmentID.None;
	EquipmentInfoPanel parentPanel;

	void Awake()
	{
		applyButton.OnClick += ApplyButtonHandler;
		// Slots that are never passed to Initialize keep the button disabled and parentPanel
		// unset.
		applyButton.enabled = false;
		current.SetActive(false);
		original.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		applyButton.OnClick -= ApplyButtonHandler;
	}

	public void Initialize(EquipmentID idForIcon, EquipmentInfoPanel iPanel, bool isOriginal, bool isCurrent)
	{
		parentPanel = iPanel;
		
		if (idForIcon == EquipmentID.AuraDefault ||
		    idForIcon == EquipmentID.SlashDefault ||
		    idForIcon == EquipmentID.SuitDefault ||
		    idForIcon == EquipmentID.HatDefault ||
		    idForIcon == EquipmentID.WeaponDefault)
		{
			mainIcon.SetSprite(EquipmentID.None.ToString());
		}
		else
		{
			mainIcon.SetSprite(idForIcon.ToString());
		}

		mylook = idForIcon;
		
		applyButton.enabled = true;
		
		mainIcon.gameObject.SetActive(true);
		// The original marker shows the item's own id; the current marker shows the look it is
		// wearing now.
		original.SetActive(isOriginal);
		current.SetActive(isCurrent);
	}//Initialize

	public void ApplyButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		parentPanel.UpdateLookPanel(mylook, this);
	}//ApplyButtonHandler

}//EquipmentLookIconScript
