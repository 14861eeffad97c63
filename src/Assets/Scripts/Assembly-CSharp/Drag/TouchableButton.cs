using UnityEngine;

/// <summary>
/// A touchable object that is clicked when a touch that began on it ends on it
/// </summary>
public class TouchableButton : TouchableObject {
    public System.Action OnClick;
    public TouchEventDelegate onTouch;

    public override void TouchAction(int touchIndex, TouchType touchType, Vector3 position) {
        base.TouchAction(touchIndex, touchType, position);

        if (onTouch != null) {
            onTouch(touchIndex, touchType, position);
        }

        if (touchType == TouchType.Ended && IsOnObject(position) && OnClick != null) {
            OnClick();
        }
    }
}
