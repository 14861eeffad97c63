using UnityEngine;

/// <summary>
/// Holds the asset references for one pet. PetController loads it from Resources by PetID name and
/// passes it to petObject.PetInit.
/// </summary>
public class PetCustomizationPrefab : MonoBehaviour
{
	// DISPLAY,TRACKING DEFINITIONS
	// petSkin (Texture2D)
	// petTrail (StarterTrail)
	// petAttackGO (Generic GO for effect)
	
	// bossQTEIndicator (DEmon statue prefab)
	// bossQTEAttackGO (Generic GO)
	// bossQTEBurstGO (Generic GO)
	
	// mashQTEChargeSprite (prefab)
	// mashQTEBurstGO (Generic GO)
	// mashQTEOrbPrefab (prefab)
	
	// goldQTEActivePS (ps in prefab)
	// goldQTECollectPS (ps in prefab)
	
	[Header("Reference to Texture")]
	public Texture2D petSkin;
	public GameObject petTrail;
	public GameObject petAttackGO;
	
	[Header("Boss QTE GameObjects")]
	public GameObject bossQTEIndicator;
	public GameObject bossQTEAttackGO;
	public GameObject bossQTEBurstGO;

	[Header("Mash QTE GameObjects")]
	public GameObject mashQTEChargeSprite;
	public GameObject mashQTEBurstGO;
	public GameObject mashQTEOrbPrefab;
	
	[Header("Gold QTE GameObjects")]
	public GameObject goldQTEActivePS;
	public GameObject goldQTECollectPS;
}
