/*
 * Leads the player to the artifact tab once they hold relics, then to the artifact buy button. It
 * completes at once if an artifact is already unlocked. Init either activates immediately or waits
 * on relic changes. Activate chains a tab-click handler that in turn hooks the buy button. The
 * captured finger variable is reused, so each step destroys the previous pointer.
 */
using UnityEngine;
using System;

public class ArtifactTabTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.ArtifactTab; } }
	
	public override void Init()
	{
		base.Init();
		
		// Any unlocked artifact skips straight to completion, so no finger or handler is ever set
		// up.
		if (Singleton<ArtifactModel>.instance.unlockedArtifactCount > 0) {
			Complete();
			return;
		}
		
		if (Singleton<PlayerModel>.instance.relics > 0) {
			Activate();
		}
		else {
			System.Action<double> relicChangedHandler = null;
			relicChangedHandler = delegate(double relics) {
				if (relics > 0) {
					PlayerModel.instance.RelicChangedDelegate -= relicChangedHandler;
					Activate();
				}
			};
			PlayerModel.instance.RelicChangedDelegate += relicChangedHandler;
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(Singleton<MenuBar>.instance.tab5TabButton.transform.position + new Vector3(0, 0.5f, -1), Vector3.forward * 340, true, true);
		System.Action artifactTabClickedHandler = null;
		artifactTabClickedHandler = delegate() {
			Singleton<MenuBar>.instance.tab5TabButton.OnClick -= artifactTabClickedHandler;
			if (finger != null) finger.Destroy();
			
			// The second finger is made only when both the list item and the buy button exist.
			// Without a buy button, no click handler is attached and Complete is not reached from
			// here.
			if (ArtifactListScript.instance.buyArtifactListItem != null && ArtifactListScript.instance.buyButton != null) {
				finger = TutorialModel.instance.CreateTutorialFinger(ArtifactListScript.instance.buyButton.transform.position + new Vector3(-1, 0, -1), Vector3.forward * 90, false, true, ArtifactListScript.instance.buyArtifactListItem.transform);
			}
			
			System.Action artifactBuyButtonClickedHandler = null;
			artifactBuyButtonClickedHandler = delegate() {
				if (ArtifactListScript.instance.buyButton != null) {
					ArtifactListScript.instance.buyButton.OnClick -= artifactBuyButtonClickedHandler;
				}
				
				if (finger != null) finger.Destroy();
				Complete();
			};
			if (ArtifactListScript.instance.buyButton != null) {
				ArtifactListScript.instance.buyButton.OnClick += artifactBuyButtonClickedHandler;
			}
		};
		Singleton<MenuBar>.instance.tab5TabButton.OnClick += artifactTabClickedHandler;
		
		
		return true;
	}
	
	public override bool Complete()
	{
		return base.Complete();
	}
}
