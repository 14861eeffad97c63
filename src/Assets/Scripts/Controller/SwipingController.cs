using UnityEngine;

/// <summary>
/// While Power of Swipe is on, a moving touch attacks, swipeAttackSpeed times a second at most.
/// </summary>
public class SwipingController : MonoBehaviour
{
    public bool canDoSwiping { get; private set; }

    private float swipeCooldown = 0f;

    private void Awake()
    {
        Singleton<TouchController>.instance.touchEvent += TouchEventHandler;
    }

    private void OnDestroy()
    {
        Singleton<TouchController>.instance.touchEvent -= TouchEventHandler;
    }

    private void Update()
    {
        if (swipeCooldown > 0)
        {
            swipeCooldown -= Time.deltaTime;
        }
    }

    public void SetCanDoSwiping(bool iCanDoSwiping)
    {
        canDoSwiping = iCanDoSwiping;
    }

    private void TouchEventHandler(int iTouchIndex, TouchType iTouchType, Vector3 iPosition)
    {
        if (!canDoSwiping || iTouchType != TouchType.Moved || swipeCooldown > 0)
        {
            return;
        }

        swipeCooldown = 1f / ServerVarsModel.swipeAttackSpeed;
        Singleton<PlayerController>.instance.SwipeAttack(iPosition);
    }
}
