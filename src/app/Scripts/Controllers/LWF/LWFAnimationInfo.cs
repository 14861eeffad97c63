using System.Collections.Generic;

public class LWFAnimationInfo
{
	public string animation;
	public int startFrame;
	public int frameCount;
	public List<LWFEventInfo> eventList;

	public LWFAnimationInfo()
	{
	}

	public LWFAnimationInfo(int iStartFrame, int iFrameCount, string iAnimation)
	{
		startFrame = iStartFrame;
		frameCount = iFrameCount;
		animation = iAnimation;
	}
}

public class LWFEventInfo
{
	public string eventID;
	public int eventStart;

	public LWFEventInfo(string iEventID, int iEventStart)
	{
		eventID = iEventID;
		eventStart = iEventStart;
	}
}
