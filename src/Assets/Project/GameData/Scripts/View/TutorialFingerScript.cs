/*
 * Bobs the finger sprite upward from its starting local position by |sin(timer·π·speed)|·distance,
 * so with the defaults of 1 it rises to 1 unit and back once per second; Destroy removes the whole
 * GameObject.
 */
using UnityEngine;

public class TutorialFingerScript : MonoBehaviour {

	public tk2dSprite fingerSprite;

	private Vector3 startPos;

	private float timer;
	private float movementSpeed = 1f;
	private float movementDistance = 1f;

	void Awake () {
		startPos = fingerSprite.transform.localPosition;
	}
	
	void Update () {
		fingerSprite.transform.localPosition = startPos + Vector3.up * Mathf.Abs(movementDistance * Mathf.Sin (timer * Mathf.PI * movementSpeed));

		timer += Time.deltaTime;
	}

	public void Destroy()
	{
		Destroy (this.gameObject);
	}
}
