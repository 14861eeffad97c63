using UnityEngine;

public delegate void OnEndpointUnavailableDelegate(string message);

public delegate void RequestFinishedDelegate(ServerResponse result);

public delegate void OnNeedToLoginDelegate();

public delegate void TouchEventDelegate(int touchIndex, TouchType touchType, Vector3 position);

public enum TouchType
{
    Began,
    Moved,
    Ended
}
