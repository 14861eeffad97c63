// Stand-in for 2D Toolkit's tk2dUIItem, tk2dUITouch, tk2dUITweenItem and tk2dUITextInput.
// There is no touch manager: the host clicks an item with SimulateClick (a stand-in-only member), which goes
// through Press and Release as a real touch would and raises OnDown, OnUp, OnClick and OnRelease; a click is also
// sent by message to the item's sendMessageTarget, as the prefab sets it.
using System;
using UnityEngine;

public struct tk2dUITouch
{
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;

	public event Action OnUp;

	public event Action OnClick;

	public event Action OnRelease;

	// The object a click is sent to by message, and the method it calls there.
	public GameObject sendMessageTarget = null;

	public string SendMessageOnClickMethodName = "";

	protected bool isPressed = false;

	// The studio's mark that its modified copy of 2D Toolkit is in use; the stand-in has nothing to change.
	public static void GHModified()
	{
	}

	public virtual bool Press(tk2dUITouch touch, tk2dUIItem sentFromChild)
	{
		if (isPressed)
		{
			return false;
		}
		isPressed = true;
		if (OnDown != null)
		{
			OnDown();
		}
		return true;
	}

	public virtual void Release()
	{
		if (isPressed)
		{
			isPressed = false;
			if (OnUp != null)
			{
				OnUp();
			}
			if (OnClick != null)
			{
				OnClick();
			}
			// as GameObject.SendMessage: the method of that name on each of the target's scripts, given this item
			if (sendMessageTarget != null && SendMessageOnClickMethodName.Length > 0)
			{
				foreach (MonoBehaviour script in sendMessageTarget.GetComponents<MonoBehaviour>())
				{
					Engine.CallMessage(script, SendMessageOnClickMethodName, new object[] { this });
				}
			}
		}
		if (OnRelease != null)
		{
			OnRelease();
		}
	}

	// Stand-in only: a finger pressing and lifting on this item, if it is enabled and active and its collider,
	// if it has one, is enabled (touches reach an item through its collider).
	public bool SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy || Array.Exists(GetComponents<Collider>(), c => !c.enabled))
		{
			return false;
		}
		if (!Press(default(tk2dUITouch), null))
		{
			return false;
		}
		Release();
		return true;
	}
}

public class tk2dUITweenItem : MonoBehaviour
{
	public Vector3 onDownScale = new Vector3(0.9f, 0.9f, 0.9f);

	// The studio's mark that its modified copy of 2D Toolkit is in use; the stand-in has nothing to change.
	public static void GHModified()
	{
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	[SerializeField]
	private string text = string.Empty;

	private bool isSelected = false;

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; }
	}

	public void SetFocus(bool focus)
	{
		isSelected = focus;
	}
}
