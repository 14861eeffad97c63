using UnityEngine;

/// <summary>
/// The pet shown beside a clan member in the member info panel, with that member's pet skin
/// </summary>
public class ClanMemberInfoPetLWF : MonoBehaviour
{
	public PetLWFSprite petLwfSprite;

	public void PetInitSkin(Texture2D petSkin)
	{
		if (petSkin == null)
		{
			return;
		}

		petLwfSprite.UseCombinedMeshRenderer();
		LWF.CombinedMeshRenderer.CombinedMeshComponent cmc = petLwfSprite.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
		if (cmc != null)
		{
			MeshRenderer meshRenderer = cmc.GetComponent<Renderer>().gameObject.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				meshRenderer.sharedMaterial.mainTexture = petSkin;
			}
		}
	}
}
