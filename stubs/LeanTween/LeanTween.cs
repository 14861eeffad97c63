// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): tweens of a GameObject's position, local position,
// scale, rotation and colour, and of plain values, stepped each frame by scaled time from the Unity stand-in's
// frame hook (after the Update messages). Each reaches its end value and then calls its completion action.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	notUsed,
	linear,
	easeOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeInSine,
	easeOutSine,
	easeInOutSine,
	easeSpring,
	animationCurve
}

public class LTDescr
{
	internal enum Kind { Move, MoveLocal, MoveLocalX, MoveBezier, Scale, Rotate, RotateLocal, Color, ValueFloat, ValueColor }

	internal GameObject target;
	internal Kind kind;
	internal float time;
	internal float passed;
	internal bool started;
	internal Vector3 from;
	internal Vector3 to;
	internal Color fromColor;
	internal Color toColor;
	internal Vector3[] path;
	internal Action<float> onUpdateFloat;
	internal Action<Color> onUpdateColor;
	internal LeanTweenType easeType = LeanTweenType.linear;
	internal AnimationCurve easeCurve;
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public LTDescr setEase(AnimationCurve easeCurve)
	{
		this.easeType = LeanTweenType.animationCurve;
		this.easeCurve = easeCurve;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	// Takes the start values from the object on the tween's first step.
	internal void Start()
	{
		started = true;
		Transform t = target.transform;
		switch (kind)
		{
		case Kind.Move: from = t.position; break;
		case Kind.MoveLocal: from = t.localPosition; break;
		case Kind.MoveLocalX: from = new Vector3(t.localPosition.x, 0f, 0f); break;
		case Kind.Scale: from = t.localScale; break;
		case Kind.Rotate: from = t.eulerAngles; break;
		case Kind.RotateLocal: from = t.localEulerAngles; break;
		case Kind.Color: fromColor = LeanTween.GetColor(target); break;
		}
	}

	internal void Apply(float ratio)
	{
		Transform t = target.transform;
		float e = Ease(ratio);
		Vector3 v = from * (1f - e) + to * e;
		switch (kind)
		{
		case Kind.Move: t.position = v; break;
		case Kind.MoveLocal: t.localPosition = v; break;
		case Kind.MoveLocalX:
			Vector3 local = t.localPosition;
			local.x = v.x;
			t.localPosition = local;
			break;
		case Kind.MoveBezier: t.position = Bezier(e); break;
		case Kind.Scale: t.localScale = v; break;
		case Kind.Rotate: t.eulerAngles = v; break;
		case Kind.RotateLocal: t.localEulerAngles = v; break;
		case Kind.Color: LeanTween.SetColor(target, fromColor * (1f - e) + toColor * e); break;
		case Kind.ValueFloat: onUpdateFloat(from.x * (1f - e) + to.x * e); break;
		case Kind.ValueColor: onUpdateColor(fromColor * (1f - e) + toColor * e); break;
		}
	}

	// path holds start, end control, start control, end (the order LeanTween's callers give).
	Vector3 Bezier(float u)
	{
		Vector3 p0 = path[0], c0 = path[2], c1 = path[1], p1 = path[3];
		float v = 1f - u;
		return p0 * (v * v * v) + c0 * (3f * v * v * u) + c1 * (3f * v * u * u) + p1 * (u * u * u);
	}

	float Ease(float r)
	{
		switch (easeType)
		{
		case LeanTweenType.easeOutQuad: return -r * (r - 2f);
		case LeanTweenType.easeInCubic: return r * r * r;
		case LeanTweenType.easeOutCubic: r -= 1f; return r * r * r + 1f;
		case LeanTweenType.easeInOutCubic:
			if (r < 0.5f) { return 4f * r * r * r; }
			r = 2f * r - 2f;
			return 0.5f * r * r * r + 1f;
		case LeanTweenType.easeInSine: return 1f - Mathf.Cos(r * Mathf.PI * 0.5f);
		case LeanTweenType.easeOutSine: return Mathf.Sin(r * Mathf.PI * 0.5f);
		case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * r) - 1f);
		case LeanTweenType.easeSpring:
			return (Mathf.Sin(r * Mathf.PI * (0.2f + 2.5f * r * r * r)) * Mathf.Pow(1f - r, 2.2f) + r) * (1f + 1.2f * (1f - r));
		case LeanTweenType.animationCurve: return easeCurve != null ? easeCurve.Evaluate(r) : r;
		default: return r;
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static bool hooked;

	static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, float time)
	{
		if (!hooked)
		{
			hooked = true;
			Engine.frameUpdate += () => Step(Time.deltaTime);
		}
		LTDescr tween = new LTDescr();
		tween.target = gameObject;
		tween.kind = kind;
		tween.time = time;
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Move, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.MoveBezier, time);
		tween.path = path;
		return tween;
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.MoveLocal, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.MoveLocalX, time);
		tween.to = new Vector3(to, 0f, 0f);
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Scale, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Rotate, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.RotateLocal, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Color, time);
		tween.toColor = to;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.ValueFloat, time);
		tween.onUpdateFloat = callOnUpdate;
		tween.from = new Vector3(from, 0f, 0f);
		tween.to = new Vector3(to, 0f, 0f);
		tween.started = true;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.ValueColor, time);
		tween.onUpdateColor = callOnUpdate;
		tween.fromColor = from;
		tween.toColor = to;
		tween.started = true;
		return tween;
	}

	// Stops every tween of the object where it is, without calling their completion actions.
	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(tween => tween.target == gameObject);
	}

	// An editor gizmo: the stand-in has no editor view to draw the path in.
	public static void drawBezierPath(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float arrowSize = 0f, Transform arrowTransform = null)
	{
	}

	// LeanTween.color tints the object's renderer material.
	internal static Color GetColor(GameObject gameObject)
	{
		Renderer renderer = gameObject.GetComponent<Renderer>();
		return renderer != null && renderer.material != null ? renderer.material.color : Color.white;
	}

	internal static void SetColor(GameObject gameObject, Color color)
	{
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if (renderer != null && renderer.material != null)
		{
			renderer.material.color = color;
		}
	}

	static void Step(float deltaTime)
	{
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (!tweens.Contains(tween))
			{
				continue;
			}
			if (tween.target == null)
			{
				tweens.Remove(tween);
				continue;
			}
			try
			{
				if (!tween.started)
				{
					tween.Start();
				}
				tween.passed += deltaTime;
				float ratio = tween.time > 0f ? Mathf.Clamp01(tween.passed / tween.time) : 1f;
				tween.Apply(ratio);
				if (ratio >= 1f)
				{
					tweens.Remove(tween);
					if (tween.onComplete != null)
					{
						tween.onComplete();
					}
				}
			}
			catch (Exception e)
			{
				tweens.Remove(tween);
				Debug.LogException(e);
			}
		}
	}
}
