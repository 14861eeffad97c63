using UnityEngine;

public class ScrollBarScript : MonoBehaviour
{
    //Store the x value is the lower bound & y is the upper bound
    public Vector2 BottomAndTopY;
    public UnityEngine.UI.ScrollRect scrollRect;

    void Update()
    {
        // Scroll position 0 (bottom) maps to x and 1 (top) to y. For example, x=-2 and y=2 at 0.5
        // gives 0.
        this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, Mathf.Lerp(BottomAndTopY.x, BottomAndTopY.y, scrollRect.verticalNormalizedPosition), this.gameObject.transform.localPosition.z);
    }
}
