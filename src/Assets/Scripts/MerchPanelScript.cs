/*
 * Panel whose yes button plays an optional click sound, opens an external store page, then
 * destroys the panel.
 */
using UnityEngine;

public class MerchPanelScript : PanelScript 
{
	protected override void YesButtonHandler() 
	{
		if (playClickSound) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		}
		Application.OpenURL("https://merch-store.example/collections/game-merch");
		DestroyPanel ();
	}
	
	
}
