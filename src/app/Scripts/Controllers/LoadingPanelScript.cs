/*
 * Polls a WWW request every 0.1 s from Init until the panel is destroyed. It shows progress as a
 * percentage tinted from red to green, and cancelling only sets cancelPressed.
 */
using TMPro;
using UnityEngine;

public class LoadingPanelScript : PanelScript {
	public bool cancelPressed = false;
	WWW request;

	protected override void NoButtonHandler() {
		base.NoButtonHandler();

		cancelPressed = true;
	}

	public override void DestroyPanel() {
		base.DestroyPanel();

		CancelInvoke("UpdateProgress");
	}

	public void Init( WWW request ){
		this.request = request;
		InvokeRepeating ("UpdateProgress", 0.0f, 0.1f);
	}

	void UpdateProgress(){
		if( request != null ){
			// The escaped % prints literally, so progress is scaled by hand: 0.5 shows as 50.00%.
			description.text = (request.progress * 100f).ToString("0.00\\%");
			description.color = Color.Lerp( Color.red, Color.green, request.progress );
		}
	}
}
