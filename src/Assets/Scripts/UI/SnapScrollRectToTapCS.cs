/*
 * Loops forever. Whenever the ScrollRect's vertical normalized position is above 1 (past the top),
 * each frame it snaps the position to exactly 1 once velocity is zero and the overshoot is under
 * threshold. Between checks it waits checkInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnapScrollRectToTopScript : MonoBehaviour
{
    public ScrollRect rect;
    public float threshold = 1.02f;
    public float checkInterval = 1;

    void Start()
    {
        StartCoroutine("Check");
    }

    IEnumerator Check()
    {
        while(true)
        {
            while (rect.verticalNormalizedPosition > 1)
            {

                if (rect.velocity == Vector2.zero && rect.verticalNormalizedPosition < threshold && rect.verticalNormalizedPosition > 1)
                {
                    rect.verticalNormalizedPosition = 1;
                }
                yield return null;
            }

            yield return new WaitForSeconds(checkInterval);
        }
    }
}
