/*
 * Abstract component whose subclasses implement DoAnimation and expose an end delegate.
 */
using System;
using UnityEngine;

public abstract class BaseAnimation : MonoBehaviour
{
	public Action animationEndedDelegate;

	public abstract void DoAnimation();
}
