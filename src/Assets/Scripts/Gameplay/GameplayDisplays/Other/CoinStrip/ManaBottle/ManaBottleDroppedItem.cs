/*
 * A dropped mana bottle that simply destroys itself once its flight ends.
 */
using UnityEngine;

public class ManaBottleDroppedItem : DroppedItem
{
    public ParticleSystem collectedPS;
    
    protected override void OnFlyCompletedAction()
    {
        Destroy(gameObject);
    }
}
