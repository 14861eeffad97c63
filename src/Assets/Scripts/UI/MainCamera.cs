/*
 * Shakes the camera by moving it to a new random offset in the XY plane each frame and taking the
 * previous offset away first, so the base position is restored. The intensity drops by the decay
 * once per frame, so 0.4 with 0.02 lasts 20 frames at any frame rate. After a shake stops, new
 * shakes are refused for 0.25 s unless forced.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))] 
public class MainCamera : Singleton<MainCamera>
{
    protected float shakeDecay;
    protected float shakeIntensity;
    protected Vector3 currentShakeVector;

    public Camera camera;

    public bool isShaking { get; protected set; }
    private bool canShake = true;

    private void Update()
    {
        if (isShaking)
        {
            if (shakeIntensity > 0)
            {
                transform.position -= currentShakeVector;
                currentShakeVector = UnityEngine.Random.insideUnitSphere * shakeIntensity;
                currentShakeVector.z = 0;
                transform.position += currentShakeVector;

                shakeIntensity -= shakeDecay;
            }
            else
            {
                StopShake();
            }
        }
    }

    public void ShakeCamera(float iShakeIntensity, float iShakeDecay, bool forceShake = false)
    {
        // While shaking, canShake is false, so only a forced call can restart a shake that is
        // running.
        if (!canShake && !forceShake) return;

        // A forced call keeps the current offset so that Update can still subtract it on the next
        // frame.
        if (!isShaking && !forceShake) currentShakeVector = Vector3.zero;

        shakeIntensity = iShakeIntensity;
        shakeDecay = iShakeDecay;
        isShaking = true;
        canShake = false;
    }

    public void StopShake()
    {
        isShaking = false;
        transform.position -= currentShakeVector;
        currentShakeVector = Vector3.zero;
        shakeIntensity = 0;
        shakeDecay = 1;

        Invoke("CanShake", 0.25f); // delay can shake so shake doesn't happen so often
    }

    void CanShake()
    {
        canShake = true;
    }
}
