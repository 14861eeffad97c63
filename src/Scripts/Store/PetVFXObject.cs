/*
 * Shows one charge orb of the mash QTE. It grows the orb's indicator with the charge, plays a pop
 * and glow when the charge is full, and draws a lightning bolt to the next orb. It also remembers
 * the orb's local position so PetObject can pull the orb away and send it back.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;

public class PetOrb : MonoBehaviour
{
    public ParticleSystem onClickPS;
    public GameObject orbIndicator;
    public GameObject orbGrowthIndicator;
    public GameObject completedGlow;
    public LightningBoltScript lightningPS;
    /// <summary>
    /// Local return point; stays at zero until SetLightning records it.
    /// </summary>
    Vector3 orbPos;

    /// <summary>
    /// Indicator scale at a charge just below full, before it jumps to 1.25.
    /// </summary>
    public float maxScaleBeforeComplete = 0.75f;

    /// <summary>
    /// Hides every part of the orb and collapses the growth indicator, so the next charge starts
    /// from zero scale.
    /// </summary>
    public void EndOrb()
    {
        onClickPS.gameObject.SetActive(false);
        orbIndicator.SetActive(false);
        orbGrowthIndicator.gameObject.SetActive(false);
        completedGlow.SetActive(false);
        lightningPS.gameObject.SetActive(false);
        orbGrowthIndicator.transform.localScale = Vector2.zero;
    }

    public void OrbCharge(float percentage)
    {
        completedGlow.gameObject.SetActive(false);
        orbIndicator.SetActive(true);
        orbGrowthIndicator.SetActive(true);
        // Scale grows in proportion to charge. With the default 0.75, a charge of 0.5 gives 0.375.
        orbGrowthIndicator.transform.localScale = Vector2.one * maxScaleBeforeComplete * percentage;
        orbGrowthIndicator.transform.localPosition = Vector3.zero;


        // A full charge emits one particle, enlarges the indicator to 1.25 and scales the glow
        // from zero to full over 0.25 s.
        if (percentage >= 1)
        {
            onClickPS.gameObject.SetActive(true);
            onClickPS.Emit(1);
            percentage = 1;
            orbGrowthIndicator.transform.localScale = Vector2.one * 1.25f;
            completedGlow.SetActive(true);
            completedGlow.transform.localScale = Vector3.zero;
            LeanTween.scale(completedGlow, Vector3.one, 0.25f);
        }
    }

    public void SetLightning(Transform nextOrbTransform)
    {
        // Records this orb's ring position for ReturnToOrbPosition.
        orbPos = transform.localPosition;
        lightningPS.gameObject.SetActive(true);
        lightningPS.StartObject.transform.position = transform.position;
        lightningPS.StartObject.transform.SetParent(transform);
        lightningPS.EndObject.transform.position = nextOrbTransform.position;
        // The bolt's end points are reparented onto the two orbs, so the bolt follows them as they
        // move.
        lightningPS.EndObject.transform.SetParent(nextOrbTransform);
    }

    public void ReturnToOrbPosition()
    {
        // Tweens back over 0.15 s in local space, matching the burst timing in PetObject.
        LeanTween.moveLocal(gameObject, orbPos, 0.15f);
    }
}
