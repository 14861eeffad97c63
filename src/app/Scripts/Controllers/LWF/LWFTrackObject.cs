using UnityEngine;

public class LWFTrackObject : MonoBehaviour {
	public LWFSprite sprite;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Applied as local position and Euler angles. When the sprite is inactive or not tracking,
		// the last pose is kept.
		if (sprite != null && sprite.gameObject.activeSelf && sprite.trackObject) {
			var position = sprite.GetTrackedItemPosition();
			var rotation = sprite.GetTrackeItemRotation();
			
			transform.localPosition = position;
			transform.localEulerAngles = rotation;
		}
	}
}
