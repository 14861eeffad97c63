using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An object that receives the touches of the TouchController that begin on its collider,
/// and every later touch of those fingers until they end
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TouchableObject : MonoBehaviour
{
    protected BoxCollider touchCollider;
    List<int> fingersOnObject = new List<int>();

    protected virtual void Awake() {
        touchCollider = GetComponent<BoxCollider>();
    }

    protected virtual void OnEnable() {
        Singleton<TouchController>.instance.touchEvent += TouchEventHandler;
    }

    protected virtual void OnDisable() {
        if (Singleton<TouchController>.instance != null) {
            Singleton<TouchController>.instance.touchEvent -= TouchEventHandler;
        }
        fingersOnObject.Clear();
    }

    void TouchEventHandler(int touchIndex, TouchType touchType, Vector3 position) {
        if (touchType == TouchType.Began) {
            if (!IsOnObject(position)) {
                return;
            }
            fingersOnObject.Add(touchIndex);
        }
        else if (!fingersOnObject.Contains(touchIndex)) {
            return;
        }

        if (touchType == TouchType.Ended) {
            fingersOnObject.Remove(touchIndex);
        }

        TouchAction(touchIndex, touchType, position);
    }

    public bool IsOnObject(Vector3 position) {
        if (touchCollider == null || !touchCollider.enabled) {
            return false;
        }

        Bounds bounds = touchCollider.bounds;
        position.z = bounds.center.z;
        return bounds.Contains(position);
    }

    public virtual void TouchAction(int touchIndex, TouchType touchType, Vector3 position) {
    }
}
