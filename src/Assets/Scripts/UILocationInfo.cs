/*
 * Stores two positions for a UI element, in and out, in normalized form so they adapt to different
 * parent box sizes and screen aspects. BakePosition and BakePositionSpecial first add an anchor
 * offset taken from the element's own BoxCollider. They then express the position as fractions of
 * the half-size of the parent BoxCollider, or of the camera's orthographic view when there is no
 * such parent. GetBakedPosition reverses that to a world position. Reposition places the element
 * at the stored in or out position, and Awake does this once using moveInOnStart.
 */
using UnityEngine;

public enum UIAnchor {TopLeft, TopCenter, TopRight,
	CenterLeft, Center, CenterRight,
	BottomLeft, BottomCenter, BottomRight};

public class UILocationInfo : MonoBehaviour {

	/// <summary>
	/// Changed only through SetIsIn, which does not move the object; call Reposition afterwards to
	/// apply it.
	/// </summary>
	public bool isIn {get;private set;}

	public Vector2 Pos_IN = Vector2.zero;
	public Vector2 Pos_OUT = Vector2.zero;
	public Vector2 Pos_IN_IPAD = Vector2.zero;
	public Vector2 Pos_OUT_IPAD = Vector2.zero;
	public UIAnchor anchor = UIAnchor.Center;
	public LeanTweenType easeInAnimation = LeanTweenType.easeSpring;
	public LeanTweenType easeOutAnimation = LeanTweenType.easeSpring;
	public float animDuration = 0.5f;
	public float delay = 0f;
	public bool moveInOnStart = true;

	// Use this for initialization
	void Awake () {
		SetIsIn( moveInOnStart );
		Reposition();
	}

	public void BakePosition( bool isIn ){
		Vector2 pos = Vector2.zero;
		float sizeY = 1f;
		float sizeX = 1f;
		if( transform.parent!=null && transform.parent.GetComponent<BoxCollider>()!=null ){
			BoxCollider coll = transform.parent.GetComponent<BoxCollider>();
			// These are half-extents, so a stored coordinate of 1 reaches the box edge. With no
			// anchor offset, a 4×2 box and a local offset of (1, 0.5) from its center store (0.5,
			// 0.5).
			sizeX = coll.size.x / 2f;
			sizeY = coll.size.y / 2f;
			
			pos = transform.localPosition - coll.center;
		}else{
			Camera cam = Singleton<HUD>.instance != null ? Singleton<HUD>.instance.HUDCamera : Camera.main;
			sizeY = cam.orthographicSize;
			// The width half-extent follows the pixel aspect, so orthographic size 5 on a
			// 1920×1080 view gives about 8.89.
			sizeX = ((float)sizeY * cam.pixelWidth) / cam.pixelHeight;
			pos = transform.position - cam.transform.position;
		}

		pos += GetAnchorPosition();
		pos.x = pos.x / sizeX;
		pos.y = pos.y / sizeY;
		
		if( isIn )
			Pos_IN = pos;
		else
			Pos_OUT = pos;
	}

	public Vector3 GetBakedPosition( bool isIn = true ){
		Vector3 pos = Vector3.zero;

		float sizeY = 1f;
		float sizeX = 1f;
		if( transform.parent!=null && transform.parent.GetComponent<BoxCollider>()!=null ){
			BoxCollider coll = transform.parent.GetComponent<BoxCollider>();
			sizeX = coll.size.x / 2f;
			sizeY = coll.size.y / 2f;
			
			pos = coll.transform.position + coll.center;
		}else{
			Camera cam = Singleton<HUD>.instance != null ? Singleton<HUD>.instance.HUDCamera : Camera.main;
			sizeY = cam.orthographicSize;
			sizeX = ((float)sizeY * cam.pixelWidth) / cam.pixelHeight;
			pos = cam.transform.position;
		}
		
		Vector2 relativePos = isIn? Pos_IN : Pos_OUT;
		pos.x += (relativePos.x * sizeX);
		pos.y += (relativePos.y * sizeY);
		pos.z = transform.position.z;
		// -= anchor
		pos -= (Vector3)GetAnchorPosition();

		return pos;
	}
	
	public void BakePositionSpecial( Vector3 pos, bool isIn ){
		Vector2 relativePos = Vector2.zero;		
		
		float sizeY = 1f;
		float sizeX = 1f;
		if( transform.parent!=null && transform.parent.GetComponent<BoxCollider>()!=null ){
			BoxCollider coll = transform.parent.GetComponent<BoxCollider>();
			sizeX = coll.size.x / 2f;
			sizeY = coll.size.y / 2f;
			
			relativePos = pos - coll.center;
		}else{
			Camera cam = Singleton<HUD>.instance != null ? Singleton<HUD>.instance.HUDCamera : Camera.main;
			sizeY = cam.orthographicSize;
			sizeX = ((float)sizeY * cam.pixelWidth) / cam.pixelHeight;
			
			relativePos = pos - cam.transform.position;
		}
		
		relativePos += GetAnchorPosition();
		relativePos.x = relativePos.x / sizeX;
		relativePos.y = relativePos.y / sizeY;
		
		if( isIn )
			Pos_IN = relativePos;
		else
			Pos_OUT = relativePos;
	}

	public Vector2 GetAnchorPosition(){
		Vector2 anchorPos = Vector2.zero;
		
		// With no BoxCollider on this object the offset is zero. Center leaves both signs at 0,
		// which gives just the collider center.
		BoxCollider hud = GetComponent<BoxCollider>();
		if( hud != null ){
			int signX = 0, signY = 0;
			if( anchor == UIAnchor.TopLeft ){
				signX = -1; signY = 1;
			}else if( anchor == UIAnchor.TopCenter ){
				signX = 0; signY = 1;
			}else if( anchor == UIAnchor.TopRight ){
				signX = 1; signY = 1;
			}else if( anchor == UIAnchor.CenterLeft ){
				signX = -1; signY = 0;
			}else if( anchor == UIAnchor.CenterRight ){
                signX = 1; signY = 0;
			}else if( anchor == UIAnchor.BottomLeft ){
				signX = -1; signY = -1;
			}else if( anchor == UIAnchor.BottomCenter ){
				signX = 0; signY = -1;
			}else if( anchor == UIAnchor.BottomRight ){
				signX = 1; signY = -1;
			}
			
			anchorPos = hud.center;
			// For example, TopLeft on a 2×1 box centered at the origin gives (-1, 0.5).
			anchorPos.x += hud.size.x * 0.5f * signX;
			anchorPos.y += hud.size.y * 0.5f * signY;
		}
		return anchorPos;
	}
	public void SetIsIn( bool isIn ){
		this.isIn = isIn;
	}

	/// <summary>
	/// Outside play mode the in/out choice comes from moveInOnStart instead of isIn.
	/// </summary>
	public void Reposition(){
		if( Application.isPlaying )
			transform.position = GetBakedPosition( isIn );
		else
			transform.position = GetBakedPosition( moveInOnStart );
	}
}
