using System.Xml.XPath;
using UnityEngine;
using DebugUtil = Debuggers.DebugUtils;

/// <summary>
/// Values are explicit, so 0 to 2 stay fixed if members are reordered.
/// </summary>
public enum LWFAnimationClipType : int
{
	PlayOnce = 0,
	Loop     = 1,
	Stop     = 2,
}

/// <summary>
/// One animation to play on an LWFSprite: which frames, how (once, looped), from which offset,
/// what to call when it starts and ends, and its events still to raise
/// </summary>
public class LWFAnimationClip
{
	public LWFAnimationInfo animInfo;
	public LWFAnimationClipType clipType;
	public int offset;
	public System.Action clipStartDelegate;
	public System.Action clipEndDelegate;
	public System.Collections.Generic.Queue<LWFEventInfo> eventQueue;

	public LWFAnimationClip(LWFAnimationInfo iAnimInfo, LWFAnimationClipType iClipType, int iOffset, System.Action iClipStartDelegate, System.Action iClipEndDelegate, System.Collections.Generic.List<LWFEventInfo> iEventList)
	{
		// A null animInfo is only logged; construction still completes and animInfo is left null.
		if (iAnimInfo == null)
		{
			DebugUtil.LogError("LWFAnimationClip: no animation info");
		}

		animInfo = iAnimInfo;
		clipType = iClipType;
		offset = iOffset;
		clipStartDelegate = iClipStartDelegate;
		clipEndDelegate = iClipEndDelegate;
		// The list is copied into a new queue, so dequeuing events does not change the caller's
		// list; a null list leaves eventQueue null.
		eventQueue = iEventList != null ? new System.Collections.Generic.Queue<LWFEventInfo>(iEventList) : null;
	}
}
