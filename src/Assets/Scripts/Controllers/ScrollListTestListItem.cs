/*
 * Scroll list entry that labels itself from an index and plays a tap sound when its drag-filtered
 * button is clicked.
 */
using UnityEngine;

public class ScrollListTestListItem : MonoBehaviour {
	
	public ScrollListUIItem listItemButton;
	public TMPro.TextMeshPro listItemText;
	
	// Use this for initialization
	void Start ()
	{
		this.listItemButton.OnClick += this.buttonPressedAction;
	}
	
	public void Initialize (int buttonNum)
	{
		this.listItemText.text = "ItemTest " + buttonNum;
	}
	
	private void buttonPressedAction()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}
}
