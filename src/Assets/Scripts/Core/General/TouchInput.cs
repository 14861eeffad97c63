/*
 * Touch callback signature and the three touch phases it reports.
 */
using UnityEngine;

public delegate void TouchEventDelegate(int touchIndex, TouchType touchType, Vector3 position);

public enum TouchType
{
    Began,
    Moved,
    Ended
}
