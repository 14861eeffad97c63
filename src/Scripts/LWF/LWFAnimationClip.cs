using System.Xml.XPath;
using UnityEngine;
using DebugUtil = Debuggers.DebugUtils;

public enum LWFAnimationClipType : int
{
	PlayOnce = 0,
	Loop     = 1,
	Stop     = 2,
}
