using UnityEngine;

/// <summary>
/// Destroys its object when its timer runs out
/// </summary>
public class AutoDestroyObject : MonoBehaviour
{
    float destroyTimer = -1f;

    public void ResetDestroyTimer(float seconds)
    {
        destroyTimer = seconds;
    }

    void Update()
    {
        if (destroyTimer < 0f)
        {
            return;
        }

        destroyTimer -= Time.deltaTime;
        if (destroyTimer <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
