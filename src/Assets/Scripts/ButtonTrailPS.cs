/*
 * Places a trail effect 0.55 units above a baked UI position, one unit nearer in z. While rotation
 * is on, it orbits that point about the z axis at 350 degrees per second. SetTrailIsRotating
 * switches the effect's visibility and its motion together.
 */
using UnityEngine;

public class ButtonTrailPS : MonoBehaviour {
	public UILocationInfo parent;
	public GameObject buttonTrailPS;
	private Vector3 rotatePoint;
	private bool isRotating = false;
	
	// Use this for initialization
	void Start () {
		rotatePoint = parent.GetBakedPosition();

		float inset = 0.55f;

		buttonTrailPS.transform.position = parent.GetBakedPosition() + new Vector3(0, inset, -1);
	}
	
	// Update is called once per frame
	void Update () {
		if(isRotating) {
			buttonTrailPS.transform.RotateAround(rotatePoint, new Vector3(0, 0, 1),  - 350 * Time.deltaTime);
		}
	}
	
	public void SetTrailIsRotating(bool isRotating) {
		buttonTrailPS.SetActive(isRotating);
		this.isRotating = isRotating;
	}
}
