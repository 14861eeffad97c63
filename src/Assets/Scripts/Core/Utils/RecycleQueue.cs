using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of a prefab: GetRecycled hands out a free copy (or makes a new one),
/// Recycle (through Recyclable.Recycle) takes it back and raises OnObjectRecycled
/// </summary>
public class RecycleQueue<T> : MonoBehaviour where T : Recyclable
{
	public T prefab;

	public Action<T> OnObjectRecycled;

	private Stack<T> recycledObjects = new Stack<T>();
	private List<T> activeObjects = new List<T>();

	protected virtual void Awake()
	{
		// a prefab kept under the queue is only a template
		if (prefab != null && prefab.transform.parent == transform)
		{
			prefab.gameObject.SetActive(false);
		}
	}

	public T GetRecycled()
	{
		T recycled = null;
		while (recycled == null && recycledObjects.Count > 0)
		{
			recycled = recycledObjects.Pop();
		}

		if (recycled == null)
		{
			if (prefab == null)
			{
				GHDebug.LogError(GetType().Name + " has no prefab to recycle", this);
				return null;
			}

			GameObject newGO = Instantiate(prefab.gameObject, transform.position, transform.rotation);
			newGO.transform.SetParent(transform, true);
			newGO.name = prefab.gameObject.name;
			recycled = newGO.GetComponent<T>();
			recycled.recycleAction = RecycleHandler;
		}

		recycled.isRecycled = false;
		activeObjects.Add(recycled);
		recycled.gameObject.SetActive(true);

		return recycled;
	}

	public void Recycle(T recycled)
	{
		if (recycled == null || recycled.isRecycled)
		{
			return;
		}

		recycled.isRecycled = true;
		activeObjects.Remove(recycled);

		if (OnObjectRecycled != null)
		{
			OnObjectRecycled(recycled);
		}

		recycled.gameObject.SetActive(false);
		recycledObjects.Push(recycled);
	}

	/// <summary>
	/// Takes back every object that is out
	/// </summary>
	public void RecycleAll()
	{
		List<T> allActive = new List<T>(activeObjects);
		for (int i = 0; i < allActive.Count; i++)
		{
			if (allActive[i] != null)
			{
				LeanTween.cancel(allActive[i].gameObject);
				Recycle(allActive[i]);
			}
		}
		activeObjects.Clear();
	}

	private void RecycleHandler(Recyclable recyclable)
	{
		Recycle(recyclable as T);
	}
}
