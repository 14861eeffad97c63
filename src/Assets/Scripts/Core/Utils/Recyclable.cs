using System;
using UnityEngine;

/// <summary>
/// An object handed out by a RecycleQueue; Recycle() gives it back to its queue
/// </summary>
public class Recyclable : MonoBehaviour
{
	/// <summary>
	/// Set by the queue that handed this object out
	/// </summary>
	public Action<Recyclable> recycleAction;

	public bool isRecycled { get; set; }

	public virtual void Recycle()
	{
		if (isRecycled)
		{
			return;
		}

		if (recycleAction != null)
		{
			recycleAction(this);
		}
		else
		{
			isRecycled = true;
			gameObject.SetActive(false);
		}
	}
}
