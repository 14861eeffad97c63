/*
 * Drives a radial skill indicator built from two semicircle sprites and a blocker semicircle.
 * FillSkillCircle sweeps the first half by rotating semicircle 1, then hides it and rotates the
 * blocker through the second half, while TimerReduction counts the remaining time down in the
 * text. OnActive and OnCooldown cancel any running coroutines before starting new ones, and
 * SetPercentage draws a still frame with the same geometry. Awake must run first, because every
 * colour change goes through the sprite references it caches.
 */
using System;
using System.Collections;

using UnityEngine;

public class CircleSkillFiller : MonoBehaviour {
    public GameObject skillSemiCircle1;
    public GameObject skillSemiCircle2;
    public GameObject blockerSemiCircle;
    public tk2dSprite backgroundColor1;
    public tk2dSprite backgroundColor2;
    public tk2dSprite mainIcon;

    public Color skillColor;
    public Color usingColor;

    public tk2dTextMesh timerText;

    tk2dSprite semiCircle1Sprite;
    tk2dSprite semiCircle2Sprite;
    tk2dSprite blockerSprite;

    void Awake() {
        // Each of the three objects needs a child named "sprite" with a tk2dSprite, or the lookup
        // fails here.
        semiCircle1Sprite = skillSemiCircle1.transform.FindChild("sprite").GetComponent<tk2dSprite>();
        semiCircle2Sprite = skillSemiCircle2.transform.FindChild("sprite").GetComponent<tk2dSprite>();
        blockerSprite = blockerSemiCircle.transform.FindChild("sprite").GetComponent<tk2dSprite>();
    }

    public void OnActive(float duration, float percentage = 0, Action callback = null) {
        // Cancelling the previous sweep first stops an old coroutine from overwriting colours or
        // firing its callback after the new state begins.
        StopAllCoroutines();
        StartCoroutine(FillSkillCircle(true, duration, percentage, callback));
        // The countdown covers only the unfinished part: a 10 s skill at percentage 0.3 shows 7 s.
        StartCoroutine(TimerReduction(duration * (1-percentage)));
        timerText.gameObject.SetActive(true);
    }
    public void OnCooldown(float duration, float percentage = 0, Action callback = null) {
        StopAllCoroutines();
        StartCoroutine(FillSkillCircle(false, duration, percentage, callback));
        timerText.gameObject.SetActive(false);
    }
    public void OnReady()
    {
        // Only cancels the coroutines and hides the timer, so the sprites keep the colours and
        // rotations the last sweep left them in.
        StopAllCoroutines();
        timerText.gameObject.SetActive(false);
    }
    public void SetPercentage(float percentage)
    {
        StopAllCoroutines();
        timerText.gameObject.SetActive(false);
        // Fixed to true, so the still frame always uses the colours of the active (filling) sweep.
        bool isFill = true;
        Color cooldownColor = isFill ? usingColor : Color.white;

        backgroundColor1.color = isFill ? skillColor : cooldownColor;
        backgroundColor2.color = isFill ? skillColor : cooldownColor;

        blockerSemiCircle.SetActive(false);
        blockerSemiCircle.transform.rotation = Quaternion.identity;
        blockerSprite.color = isFill ? skillColor : cooldownColor;
        blockerSemiCircle.transform.localScale = isFill ?
                                                    Vector3.one * 1.0099f :
                                                    Vector3.one;

        skillSemiCircle1.SetActive(true);
        skillSemiCircle1.transform.rotation = Quaternion.identity;
        semiCircle1Sprite.color = isFill ? cooldownColor : skillColor;
        skillSemiCircle1.transform.localScale = isFill ?
                                                    Vector3.one :
                                                    Vector3.one * 1.0099f;

        skillSemiCircle2.SetActive(true);
        semiCircle2Sprite.color = isFill ? cooldownColor : skillColor;
        skillSemiCircle2.transform.localScale = isFill ?
                                                    Vector3.one :
                                                    Vector3.one * 1.0099f;

        // For example, 0.25 turns semicircle 1 by 90 degrees with the blocker hidden, while 0.75
        // hides semicircle 1 and shows the blocker turned by 90 degrees (360 × 0.25).
        bool isOver50 = percentage >= 0.5f;
        float overrideRotate1 = isOver50 ? 180 : 360 * (percentage);
        float overrideRotate2 = isOver50 ? 360 * (percentage - 0.5f) : 0;

        if(!isOver50) {
            skillSemiCircle1.transform.rotation = Quaternion.Euler(Vector3.back * overrideRotate1);
        } else {
            skillSemiCircle1.SetActive(false);
            blockerSemiCircle.SetActive(true);
            blockerSemiCircle.transform.rotation = Quaternion.Euler(Vector3.back * overrideRotate2);
        }
    }

    IEnumerator FillSkillCircle(bool isFill, float duration, float percentage = 0, Action callback = null) {
        GHTool.StopAnimation(skillSemiCircle1.gameObject);
        GHTool.StopAnimation(blockerSemiCircle.gameObject);

        Color cooldownColor = isFill ? usingColor : Color.white;

        mainIcon.color = isFill ? Color.white : Color.grey;
        backgroundColor1.color = isFill ? skillColor : cooldownColor;
        backgroundColor2.color = isFill ? skillColor : cooldownColor;

        blockerSemiCircle.SetActive(false);
        blockerSemiCircle.transform.rotation = Quaternion.identity;
        blockerSprite.color = isFill ? skillColor : cooldownColor;
        blockerSemiCircle.transform.localScale = isFill ?
                                                    Vector3.one * 1.0099f :
                                                    Vector3.one;

        skillSemiCircle1.SetActive(true);
        skillSemiCircle1.transform.rotation = Quaternion.identity;
        semiCircle1Sprite.color = isFill ? cooldownColor : skillColor;
        skillSemiCircle1.transform.localScale = isFill ?
                                                    Vector3.one :
                                                    Vector3.one * 1.0099f;

        skillSemiCircle2.SetActive(true);
        semiCircle2Sprite.color = isFill ? cooldownColor : skillColor;
        skillSemiCircle2.transform.localScale = isFill ?
                                                    Vector3.one :
                                                    Vector3.one * 1.0099f;

        bool isOver50 = percentage >= 0.5f;
        float overrideRotate1 = isOver50 ? 180 : 360 * (percentage);
        float overrideRotate2 = isOver50 ? 360 * (percentage - 0.5f) : 0;

        // time1 is the time left in the first half and time2 the rest. With duration 10 and
        // percentage 0.2, time1 = 3 and time2 = 8 − 3 = 5. With percentage 0.6, time1 = 0, so the
        // first half is skipped and the blocker starts at 36 degrees for 4 s.
        float time1 = isOver50 ? 0 : (duration * (0.5f - percentage));
        float time2 = (duration * (1 - percentage)) - time1;

        if (!isOver50) {
            GHTool.Rotate(skillSemiCircle1.gameObject, Vector3.back * overrideRotate1, Vector3.forward * 180, time1);
            // Waiting exactly time1 makes the swap to the blocker happen when the first rotation's
            // time has run out.
            yield return new WaitForSeconds(time1);
        }

        skillSemiCircle1.SetActive(false);
        blockerSemiCircle.SetActive(true);

        GHTool.Rotate(blockerSemiCircle.gameObject, Vector3.back * overrideRotate2, Vector3.forward * 180, time2);
        yield return new WaitForSeconds(time2);
        // A cooldown greys the icon at its start and restores it only when the sweep completes.
        // The callback runs last and is never reached if another call stops this coroutine first.
        if (!isFill) {
            mainIcon.color = Color.white;
        }
        if (callback != null) {
            callback();
        }
    }

    IEnumerator TimerReduction(float duration) {
        timerText.gameObject.SetActive(true);
        TimeSpan t = TimeSpan.FromSeconds(duration);
        // Deltas are subtracted once per frame, and the text shows minutes and seconds: 75.4 s
        // shows 01:15. The frame that drops the value to zero or below still writes the text once,
        // then the loop ends and hides it.
        while (duration > 0) {
            duration -= Time.deltaTime;
            t = TimeSpan.FromSeconds(duration);
            timerText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            yield return null;
        }
        timerText.gameObject.SetActive(false);
        yield return null;
    }
    public void SetIsUsable(bool isAble)
    {
        // Coroutines keep running, so a cooldown that finishes later still sets the icon back to
        // white.
        Color bw = isAble ? Color.white : Color.grey;
        mainIcon.color = bw;
        backgroundColor1.color = bw;
        backgroundColor2.color = bw;
        semiCircle1Sprite.color = bw;
        semiCircle2Sprite.color = bw;
        blockerSprite.color = bw;
    }
}
