using System.Xml.XPath;
using UnityEngine;
using DebugUtil = Debuggers.DebugUtils;

public enum LWFAnimationClipType : int
{
	PlayOnce = 0,
	Loop     = 1,
	Stop     = 2,
}

/// <summary>
/// One animation clip queued on an LWFSprite: which frames, how it plays, and the events still to raise
/// </summary>
public class LWFAnimationClip
{
	public LWFAnimationInfo animInfo;
	public LWFAnimationClipType clipType;
	public int offset;
	public System.Action clipStartDelegate;
	public System.Action clipEndDelegate;
	public System.Collections.Generic.Queue<LWFEventInfo> eventQueue;

	public LWFAnimationClip(LWFAnimationInfo iAnimInfo, LWFAnimationClipType iClipType, int iOffset, System.Action iClipStart, System.Action iClipEnd, System.Collections.Generic.List<LWFEventInfo> iEventList)
	{
		if (iAnimInfo == null)
		{
			DebugUtil.LogError("LWFAnimationClip without animation info");
		}

		animInfo = iAnimInfo;
		clipType = iClipType;
		offset = iOffset;
		clipStartDelegate = iClipStart;
		clipEndDelegate = iClipEnd;

		if (iEventList != null)
		{
			eventQueue = new System.Collections.Generic.Queue<LWFEventInfo>(iEventList);
		}
	}
}
