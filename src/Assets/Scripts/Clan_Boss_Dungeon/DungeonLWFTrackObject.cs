/*
 * Each frame, while the assigned sprite has tracking on, copies its tracked position and rotation
 * for trackIndex onto this object's local transform.
 */
using UnityEngine;

public class DungeonLWFTrackObject : MonoBehaviour {

	public DungeonMonsterLWFSprite sprite;
	public int trackIndex;

	void Start () 
	{

	}
	
	void Update () 
	{
		if(sprite != null && sprite.trackObject)
		{
			var tempPos = sprite.GetTrackedItemPosition(trackIndex);
			var tempRot = sprite.GetTrackeItemRotation(trackIndex);
			transform.localPosition = tempPos;
			transform.localEulerAngles = tempRot;
		}
	}
}
