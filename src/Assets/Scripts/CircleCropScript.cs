using UnityEngine;

// Crops a tk2dSprite by the UVs so it appears to be circular (as opposed to the default rectangular shape)
public class CircleCropScript : MonoBehaviour {

	protected tk2dSprite icon;
	protected Material mat;
	protected Shader circleShader;
	
	/// <summary>
	/// CropSprite must run after Start; before it circleShader is still null. Resources.Load gives
	/// null if the asset is missing.
	/// </summary>
	protected virtual void Start () {
		circleShader = Resources.Load("Shader/CircleCropShader") as Shader;
	}
	
	// Crop the sprite - all sprites on this object will be cropped to appear circular.
	public void CropSprite() {
		icon = GetComponent<tk2dSprite>();
		// Reading Renderer.material gives this renderer its own material copy, so other sprites
		// keep their shader.
		mat = icon.GetComponent<Renderer>().material;
		mat.shader = circleShader;
		
		// find the uv's of the sprite
		Vector2 uv0 = icon.GetCurrentSpriteDef().uvs[0];
		Vector2 uv3 = icon.GetCurrentSpriteDef().uvs[3];
		
		// find the dimensions
		float tUVWidth = uv3.x - uv0.x;
		float tUVHeight = uv3.y - uv0.y;

		// pass the paramenters to the shader
		mat.SetFloat("_CenterX", (uv0.x + uv3.x) / 2.0f);
		mat.SetFloat("_CenterY", (uv0.y + uv3.y) / 2.0f);
		mat.SetFloat("_SizeX", tUVWidth / 2.0f);
		mat.SetFloat("_SizeY", tUVHeight / 2.0f);
	}
}
