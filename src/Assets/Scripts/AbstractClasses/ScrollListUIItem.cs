using UnityEngine;


/************************************************************************
This UIItem is a clone of the tk2dUIItem execept that it only counts button presses
if the finger doesn't move about the screen.
*************************************************************************/
public class ScrollListUIItem : tk2dUIItem 
{
	
	private Vector3 startPosition;
	
	/// <summary>
	/// Compared with a squared distance, so 0.1 allows about 0.32 world units of movement.
	/// </summary>
	public float maxMoveAmountSquared = 0.1f;
	
	public override bool Press (tk2dUITouch touch, tk2dUIItem sentFromChild)
	{
		this.startPosition = this.gameObject.transform.position;
		
		return base.Press (touch, sentFromChild);
	}
	
    public override void Release ()
	{
		Vector3 newPosition = this.transform.position;
		// Measures how far the item itself moved, such as the list scrolling under the finger.
		float moveAmount = (newPosition - this.startPosition).sqrMagnitude;

		if (moveAmount > this.maxMoveAmountSquared)
		{
			// Cleared before base.Release so a drag is not counted as a press.
			this.isPressed = false;
		}
		
		base.Release ();
	}
}
