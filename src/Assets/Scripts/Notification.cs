/*
 * One on-screen message. InitWithText sets its font and text, schedules its own destruction, and
 * derives its height and text width from the background sprite for NotificationModel's layout.
 */
using UnityEngine;

public class Notification : MonoBehaviour {
    public TMPro.TextMeshPro text;
    public tk2dSprite background;
    private float textScaleSize = 0.0184f;

    public float height { get; private set; }

    public void InitWithText(string iText, float iDestroyTime = 5) {
        Singleton<LocalizationModel>.instance.SetFont(this.text);
        SetText(iText);
        // Invoke finds the method by its name string, so renaming DestroySoon would silently stop
        // the timer.
        Invoke("DestroySoon", iDestroyTime);
        this.height = this.background.scale.y / this.background.Collection.halfTargetHeight;
        this.text.textContainer.width = this.background.scale.x * this.textScaleSize;
    }

    public void RemoveOverflow() {
        DestroySoon();
    }

    private void SetText(string iText) {
        text.text = iText;
    }

    private void DestroySoon() {
        Destroy(gameObject);
    }
}
