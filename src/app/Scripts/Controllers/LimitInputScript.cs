/*
 * Rate-limits taps. A counter caps accepted taps in each one-second window, and each accepted tap
 * also blocks input until the cooldown timer next runs out. Callers check InputAllowed and report
 * accepted taps with IncrementTapCount.
 */
using UnityEngine;

public class LimitInputScript : MonoBehaviour {
    public TouchEventDelegate limitedTouchEvent;

    int currentTapsPerSecond;
    float maxInputsPerSecTimer;
    float coolDownTimer;
    bool isInCoolDown;


    public float maxInputsPerSecond { get; private set; }
    public float coolDownDuration { get; private set; }

    void Awake() {
        maxInputsPerSecond = ServerVarsModel.tapsPerSecondLimit;
        coolDownDuration = .01f;
    }


    void Update() {
        maxInputsPerSecTimer -= Time.deltaTime;
        coolDownTimer -= Time.deltaTime;
        if (maxInputsPerSecTimer < 0) {
            maxInputsPerSecTimer = 1f;
            currentTapsPerSecond = 0;
        }
        // A tap doesn't restart the cooldown timer, so a cooldown ends at the next expiry, at most
        // coolDownDuration later.
        if (coolDownTimer < 0) {
            coolDownTimer = coolDownDuration;
            isInCoolDown = false;
        }
    }

    public void SetMaxInputsPerSec(int maxInputs)
    {
        maxInputsPerSecond = maxInputs;
    }

    public void SetCoolDownDuration(float duration)
    {
        coolDownDuration = duration;
    }

    /// <summary>
    /// With a limit of 5, a sixth tap inside one window is refused until Update resets the count.
    /// </summary>
    public bool InputAllowed() {
        return !isInCoolDown && currentTapsPerSecond < maxInputsPerSecond;
    }

    public void IncrementTapCount() {
        if(InputAllowed()) {
            isInCoolDown = true;
            currentTapsPerSecond++;
        }
    }
}
