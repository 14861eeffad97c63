/*
 * Slides in a banner with the crate sender's name highlighted, then slides it out and destroys it.
 * Init starts the chain: Remove is invoked after destroyTime seconds, and DestroyObj one
 * textSlideTime later, so the outward tween finishes before the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrateDropNotification : FairyRewardBarScript
{
    public Vector3 textInPos;
    public Vector3 textOutPos;
    public float textSlideTime;
    public GameObject bar;
    public tk2dSprite bg;
    public LeanTweenType inease;
    public LeanTweenType outease;
    public Text message;

    public void Init(string userName, float destroyTime = 5f)
    {
        bar.transform.localPosition = textInPos;
        // The localized format string takes the colour opening tag, the name and the closing tag
        // as arguments 0, 1 and 2.
        message.text = string.Format(LocalizationModel.GetLocalizedString("CRATEDROP_NOTIFICATION"), "<color=#facb1e>", userName, "</color>");
        LeanTween.moveLocal(bar, Vector3.zero, textSlideTime).setEase(inease);
        Invoke("Remove", destroyTime);
    }

    void Remove()
    {
        bg.scale = new Vector3(760f, 42f, 1f);
        bg.gameObject.transform.localPosition = new Vector3(-0.78f, 0f, 0f);
        LeanTween.moveLocal(bar, textOutPos, textSlideTime).setEase(outease);
        Invoke("DestroyObj", textSlideTime);
    }

    void DestroyObj()
    {
        Destroy(gameObject);
    }
}
