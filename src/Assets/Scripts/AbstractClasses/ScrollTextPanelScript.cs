/*
 * Panel that shows a localized description in an ExpandingTextListItem and renders its canvas
 * through the HUD camera.
 */
using UnityEngine;

public class ScrollTextPanelScript : PanelScript
{
	
	public ExpandingTextListItem textItem;
	
	private string currText;
	
	public Canvas canvas;
	
	protected virtual void Awake()
	{
		base.Awake();
		
		this.canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}
	
	public override void SetDescription (string iDescription)
	{
		this.SetText (LocalizationModel.GetLocalizedString (iDescription));
	}
	
	private void SetText( string s )
	{
		this.currText = s;

		// A missing textItem only logs an error, while currText still keeps the new string.
		if (this.textItem != null)
		{
			this.textItem.SetText(s);	
		}
		else
		{
			Debug.LogError(this.name + " text Item is null");
		}
	}
}
