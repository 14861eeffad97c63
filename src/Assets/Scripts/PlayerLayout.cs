using UnityEngine;

public class PlayerLayout
{
	public PlayerLayout(Vector2 iPoint, bool iRotated)
	{
		point = iPoint;
		rotated = iRotated;
	}

	public Vector2 point { get; private set; }

	public bool rotated { get; private set; }
}
