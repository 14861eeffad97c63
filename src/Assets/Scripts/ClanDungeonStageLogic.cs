/*
 * Disables every HelperLWFSprite component found in the scene when activated and re-enables them
 * on deactivation, after the base teardown. Activate replaces the base behaviour entirely, so it
 * neither redirects to tournament logic nor sets up a stage.
 */
using UnityEngine;

public class ClanDungeonStageLogic : StageLogic
{
	public override void Activate()
	{
		HelperLWFSprite [] helpers = UnityEngine.Object.FindObjectsOfType<HelperLWFSprite>();
		for (int i = 0; i < helpers.Length; i++) 
		{
			helpers[i].enabled = false;
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();

		HelperLWFSprite [] helpers = UnityEngine.Object.FindObjectsOfType<HelperLWFSprite>();
		for (int i = 0; i < helpers.Length; i++) 
		{
			helpers[i].enabled = true;
		}
	}
}
