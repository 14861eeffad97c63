/*
 * Tracks one finger at a time: a Began touch while idle claims that finger, and its later touches
 * go to DragAction until Ended releases it. Other fingers are ignored during a drag, and
 * subclasses override the empty DragAction.
 */
using UnityEngine;

public class DraggableObject : TouchableObject {
    private bool isDragging = false;
    private int fingerIndex = -1;

    public override void TouchAction(int touchIndex, TouchType touchType, Vector3 position) {
        base.TouchAction(touchIndex, touchType, position);

        if (!isDragging) {
            if (touchType == TouchType.Began) {
                isDragging = true;
                fingerIndex = touchIndex;
                DragAction(touchType, position);
            }
        } else {
            if (touchIndex == fingerIndex) {
                if (touchType == TouchType.Ended) {
                    isDragging = false;
                    fingerIndex = -1;
                }
                DragAction(touchType, position);
            }
        }
    }

    public virtual void DragAction(TouchType touchType, Vector3 position) {

    }
}
