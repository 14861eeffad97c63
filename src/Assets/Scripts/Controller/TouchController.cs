using UnityEngine;

/// <summary>
/// Turns the touches (or the mouse) of each frame into touch events at their world positions.
/// </summary>
public class TouchController : Singleton<TouchController>
{
    public TouchEventDelegate touchEvent;

    /// <summary>
    /// Raised with the world position of each swipe attack (Power of Swipe).
    /// </summary>
    public System.Action<Vector3> SwipeAttackedDelegate;

    private Vector3 lastMousePosition;

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        RaiseTouchEvent(touch.fingerId, TouchType.Began, touch.position);
                        break;
                    case TouchPhase.Moved:
                        RaiseTouchEvent(touch.fingerId, TouchType.Moved, touch.position);
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        RaiseTouchEvent(touch.fingerId, TouchType.Ended, touch.position);
                        break;
                }
            }
        }
        else if (Input.mousePresent)
        {
            Vector3 mousePosition = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                RaiseTouchEvent(0, TouchType.Began, mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                RaiseTouchEvent(0, TouchType.Ended, mousePosition);
            }
            else if (Input.GetMouseButton(0) && mousePosition != lastMousePosition)
            {
                RaiseTouchEvent(0, TouchType.Moved, mousePosition);
            }
            lastMousePosition = mousePosition;
        }
    }

    private void RaiseTouchEvent(int iTouchIndex, TouchType iTouchType, Vector3 iScreenPosition)
    {
        if (touchEvent == null)
        {
            return;
        }

        Vector3 worldPosition = iScreenPosition;
        if (Camera.main != null)
        {
            worldPosition = Camera.main.ScreenToWorldPoint(iScreenPosition);
        }

        touchEvent(iTouchIndex, iTouchType, worldPosition);
    }

    public void SwipeAttacked(Vector3 iPosition)
    {
        if (SwipeAttackedDelegate != null)
        {
            SwipeAttackedDelegate(iPosition);
        }
    }
}
