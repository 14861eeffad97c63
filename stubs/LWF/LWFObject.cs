// Stand-in for LWF's LWFObject, the MonoBehaviour that loads an LWF and plays it each frame.
// The stand-in does not read the LWF data or texture (nothing is drawn); it plays the root movie's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LWFObject : MonoBehaviour
{
	public LWF.LWF lwf;

	protected bool callUpdate = true;

	protected List<Action<LWFObject>> lwfLoadCallbacks = new List<Action<LWFObject>>();

	protected List<Action<LWFObject>> lwfDestroyCallbacks = new List<Action<LWFObject>>();

	private string lwfName;

	private bool useCombinedMeshRenderer = false;

	private LWF.ColorTransform colorTransform;

	private Texture2D texture;

	public virtual bool Load(string path, string texturePrefix = "", string fontPrefix = "",
		float zOffset = 0, float zRate = 1, int renderQueueOffset = 0,
		Camera renderCamera = null, Camera inputCamera = null, bool autoUpdate = true,
		bool useAdditionalColor = false, Action<LWFObject> lwfLoadCallback = null,
		Action<LWFObject> lwfDestroyCallback = null, Func<string, object> lwfDataCallback = null,
		Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null,
		Action<Texture2D> textureUnloader = null, string shaderName = "LWF")
	{
		lwfName = path;
		callUpdate = autoUpdate;
		if (lwfLoadCallback != null)
		{
			lwfLoadCallbacks.Add(lwfLoadCallback);
		}
		if (lwfDestroyCallback != null)
		{
			lwfDestroyCallbacks.Add(lwfDestroyCallback);
		}

		LWF.UnityRenderer.ResourceCache.SharedInstance().LoadLWFData(path);
		lwf = new LWF.LWF();
		// the LWF's texture, as its loader gives it; without art a blank one, as Resources gives blank art
		texture = textureLoader != null ? textureLoader(texturePrefix) : null;
		if (texture == null)
		{
			texture = new Texture2D();
		}
		if (useCombinedMeshRenderer)
		{
			CreateCombinedMeshRenderer();
		}

		foreach (Action<LWFObject> callback in lwfLoadCallbacks.ToArray())
		{
			callback(this);
		}
		lwfLoadCallbacks.Clear();
		return true;
	}

	public void UseCombinedMeshRenderer()
	{
		useCombinedMeshRenderer = true;
		if (lwf != null)
		{
			CreateCombinedMeshRenderer();
		}
	}

	// The combined mesh renderer draws the LWF on a child object with a MeshRenderer, whose material holds its texture.
	void CreateCombinedMeshRenderer()
	{
		if (GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>() != null)
		{
			return;
		}
		GameObject rendererObject = new GameObject(lwfName);
		rendererObject.transform.SetParent(transform, false);
		rendererObject.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = texture;
		rendererObject.AddComponent<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
	}

	public void SetColorTransform(LWF.ColorTransform c)
	{
		colorTransform = c;
	}

	public virtual void UpdateLWF(float tick, int pointX = int.MinValue, int pointY = int.MinValue, bool press = false, bool release = false)
	{
		if (lwf != null)
		{
			lwf.Exec(tick);
		}
	}

	public virtual void Update()
	{
		if (callUpdate)
		{
			UpdateLWF(Time.deltaTime);
		}
	}

	public virtual void Pause()
	{
		callUpdate = false;
	}

	void OnDestroy()
	{
		foreach (Action<LWFObject> callback in lwfDestroyCallbacks.ToArray())
		{
			callback(this);
		}
		lwfDestroyCallbacks.Clear();
	}
}
