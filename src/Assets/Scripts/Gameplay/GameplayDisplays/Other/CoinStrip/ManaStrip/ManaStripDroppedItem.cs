/*
 * A dropped mana pickup that adds its mana to the player when its flight ends.
 */
using UnityEngine;

public class ManaStripDroppedItem : DroppedItem 
{
    public ParticleSystem collectedPS;
    public TrailRenderer trail;

    float manaStripAmount;

    /// <summary>
    /// Init must be called before the flight ends, or zero mana is added.
    /// </summary>
    public void Init(float amount)
    {
        manaStripAmount = amount;
        trail.sortingOrder = -1;
    }

    protected override void OnFlyCompletedAction()
    {
        PlayerModel.instance.AddMana(manaStripAmount);

        GameObject psGameObject = Instantiate(collectedPS.gameObject, transform.position, Quaternion.identity);
        psGameObject.SetActive(true);

        // The mesh is hidden at once while the object stays alive for 0.25 s before DestroyStrip
        // removes it.
        GetComponent<MeshRenderer>().enabled = false;

        StatsDisplayScript.instance.FlashManaBar();

        Invoke("DestroyStrip", 0.25f);
    }

    void DestroyStrip()
    {
        Destroy(gameObject);
    }
}
