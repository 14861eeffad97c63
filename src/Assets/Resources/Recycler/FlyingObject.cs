using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flies from a start point to a target along a randomized bezier, spinning, then recycles itself.
/// </summary>
public class FlyingObject : Recyclable 
{
	// The type of easing for launch
	public enum FlyingCurve
	{
		Explode,
		Magical,
		Custom
	}
	
	// Ending position of the flying object
	Vector3 destination;
	// Starting position of flying object
	Vector3 start;
	// Points for smoothing flying object movement
	Vector3 p1, p2;
	
	// The angle which the iamge will be launched at
	[Range(0f, 360f)] 
	public float launchAngle = 180f;
	// The type of easing for launch
	public FlyingCurve flightEase;
	// Curve is we want to set curve as per our liking
	public AnimationCurve a;
	// How intense is this parameter from start
	public float p1curveIntensity = 7.0f;
	// Up down motion towards the end
	public float p2curveIntensity = 5f;
	// Min time
	public float minTimeToMove = 1.84f;
	// Max time
	public float maxTimeToMove = 2.00f;

	public SoundEnum spawnSound;

	public bool showPath;

	protected virtual void Awake () 
	{
	}
	
	/// <summary>
	/// Sets up animation curve based on selected ease enum and flies coin
	/// </summary>
	/// <param name="startPos">Start position.</param>
	/// <param name="targetPos">Target position.</param>
	public virtual void Fly (Vector3 startPos, Vector3 targetPos) 
	{
		// Explode and Magical rebuild the curve on every call. Custom keeps whatever curve is
		// assigned to a.
		switch (flightEase)
		{
		case FlyingCurve.Explode:
			List<Keyframe> keyframes = new List<Keyframe>();
        
			Keyframe key = new Keyframe(0f, 0f, 0.3691298f, 0.3691298f);
			key.tangentMode = 0;
			keyframes.Add(key);
        
			Keyframe key1 = new Keyframe(0.05611026f, 0.05330608f, 2.744278f, 2.744278f);
			key1.tangentMode = 0;
			keyframes.Add(key1);
        
			Keyframe key2 = new Keyframe(0.0824248f, 0.1152204f, 0.9691715f, 0.9691715f);
			key2.tangentMode = 0;
			keyframes.Add(key2);
        
			Keyframe key3 = new Keyframe(1f, 1f, 1.158052f, 1.158052f);
			key3.tangentMode = 0;
			keyframes.Add(key3);
			a = new AnimationCurve(keyframes.ToArray());
		break;
		case FlyingCurve.Magical:
			List<Keyframe> keyframes1 = new List<Keyframe>();
        
			Keyframe key4 = new Keyframe(0f, 0f, 2.579015f, 2.579015f);
			key4.tangentMode = 0;
			keyframes1.Add(key4);
        
			Keyframe key5 = new Keyframe(0.7902567f, 0.9339657f, -0.0442813f, -0.0442813f);
			key5.tangentMode = 0;
			keyframes1.Add(key5);
        
			Keyframe key6 = new Keyframe(1f, 1f, 2.283509f, 2.283509f);
			key6.tangentMode = 0;
			keyframes1.Add(key6);
			a = new AnimationCurve(keyframes1.ToArray());
		break;
		}

		// A random delay of up to 0.1 s keeps objects spawned together from sounding at the same
		// instant.
		Invoke("PlaySpawnSound",Random.Range(0.0f,0.1f));

		OnFlyAction();

		// Set position
		transform.position = startPos;

		start = startPos;
		destination = targetPos;

		// To make it look different every time
		float var = Random.value;

		// Ramdom angle to make it appear different every time
		float angle = Random.Range(-0.5f * launchAngle, 0.5f * launchAngle);
		
		// Direction
		Vector3 dir = destination - start;
		// Rotate it by angle
		dir = Quaternion.AngleAxis(angle, Vector3.back) * dir;
		// Normalize it
		dir = dir.normalized;

		// P1
		p1 = start + dir * var * p1curveIntensity;

		// Half the time the approach direction is mirrored. With normal (-1,0,0) and dir
		// (0.6,0.8,0), dirToB2 becomes (-0.6,0.8,0).
		if (Random.value < 0.5f) 
		{
			// Normalized direction from target to start
			Vector3 normal = start - destination;
			normal.Normalize ();

			Vector3 dirToB2 = dir - 2 * Vector3.Dot (dir, normal) * normal;
			// P2
			p2 = destination + dirToB2.normalized * var * p2curveIntensity;
		} 
		else 
		{
			// P2
			p2 = destination + dir * var * p2curveIntensity;
		}

		// The same duration drives both the move and the spin, so they end together.
		float timeToMove = Random.Range(minTimeToMove,maxTimeToMove);
		
		// LeanTween reads a bezier array as start, second control, first control, end, which is
		// why p2 comes before p1.
		LeanTween.move (gameObject, new Vector3[] { start, p2, p1, destination }, timeToMove).setEase (a).setOnComplete (OnFlyCompletedAction);

		// Rotate to make it look more interesting
		LeanTween.rotate (gameObject, Vector3.back * Random.Range (-1.0f, 1.0f) * 360f * 8f, timeToMove).setEase (a);
	}

	/// <summary>
	/// Draw path in editor mode
	/// </summary>
	void OnDrawGizmos() 
	{
		// These points stay at zero until Fly has run.
		if(showPath)
		LeanTween.drawBezierPath(start,p1,p2,destination,0,null);
	}

	/// <summary>
	/// On fly completed action for particle recycle
	/// </summary>
	protected virtual void OnFlyCompletedAction()
	{
		Recycle();
	}

	/// <summary>
	/// On fly action for secondary effects
	/// </summary>
	protected virtual void OnFlyAction()
	{}

	void PlaySpawnSound()
	{
		Singleton<AudioController>.instance.PlaySound(spawnSound,AudioGroupEnum.SoundEffects,1f);
	}
}
