/*
 * Start subscribes to clicks on the dark overlay and forwards each one to
 * darkScreenClickedDelegate when it is assigned.
 */
using System;
using UnityEngine;

public class RewardScreenScript : MonoBehaviour
{
	public tk2dUIItem darkScreen;
	public Action darkScreenClickedDelegate;

	// Use this for initialization
	protected void Start ()
	{
		darkScreen.OnClick += delegate ()
		{
			if (darkScreenClickedDelegate != null) darkScreenClickedDelegate();
		};
	}
	

}
