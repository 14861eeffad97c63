/*
 * Drives one pet's on-screen behaviour. It reskins the pet and swaps its effect objects from a
 * customization prefab, moves and teleports it, and plays the visuals for three quick-time events
 * (boss, mash and gold). Most actions start a coroutine that chains LeanTween moves, animation
 * calls on petLwfSprite and timed waits, then runs an optional completion callback. Several of
 * these sequences set isMoving while they run, and within this class only PetReset reads it,
 * skipping its work while it is set. Mash orbs fill strictly in order through mashQTEOrbsCharged,
 * which PetInitState and PetReset set back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PetObject : MonoBehaviour
{
    public PetLWFSprite petLwfSprite;
    public GameObject petTrail;
    /// <summary>
    /// Kept inactive as a template: each normal attack spawns an active copy, and PetInit uses its
    /// position to place the gold effects.
    /// </summary>
    public GameObject petAttackGO;

    [Header("Boss QTE GameObjects")]
    public GameObject bossQTEContainer;
    public GameObject bossQTEIndicator;
    public GameObject bossQTEAttackGO;
    public GameObject bossQTEBurstGO;

    [Header("Mash QTE GameObjects")]
    public GameObject mashQTEContainer;
    public GameObject mashQTEBurstGO;
    public List<PetOrb> mashQTEPetOrbList;
    /// <summary>
    /// Recomputed from the PetQTE talent in PetOrbCountChange; PetQTECharge divides the overall
    /// charge into this many equal slices.
    /// </summary>
    public int mashQTENumOrbs;
    public float mashQTEChargeMaxScale = 1.0f;
    /// <summary>
    /// Index of the orb now filling; every orb below this index is complete.
    /// </summary>
    int mashQTEOrbsCharged;

    [Header("Gold QTE GameObjects")]
    public GameObject goldQTEContainer;
    public GameObject goldQTEActivePS;
    public GameObject goldQTECollectPS;

    /// <summary>
    /// Flipped after every random boss move, so consecutive moves land on opposite sides of the
    /// screen.
    /// </summary>
    bool onLeftSide = false;

    [Header("Attributes")]
    public bool isMoving = false;
    Texture2D petSkinTexture;

    [Header("Positions")]
    public Vector2 initPosition = new Vector2(1.55f, 0.5f);
    public Vector2 widthBound = new Vector2(-4.0f, 4.0f);
    public Vector2 heightBound = new Vector2(0.0f, 5.4f);
    /// <summary>
    /// Target of the mash QTE approach and of the charge-complete move.
    /// </summary>
    public Vector2 finalPosition = Vector2.up * 6.3f;

    void Awake()
    {
        // Snaps the pet to the ground once, when the object wakes.
        Singleton<BackgroundModel>.instance.AdjustToGround(gameObject);
    }

    /// <summary>
    /// Replaces each effect object for which the prefab supplies one; where the prefab field is
    /// null, the existing object is kept. Every replacement is parented and left inactive until a
    /// QTE or attack turns it on.
    /// </summary>
    public void PetInit(PetCustomizationPrefab petPrefab)
    {
        // An inactive pet is left unchanged, keeping its current skin and effects.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        PetInitSkin(petPrefab);

        if (petPrefab.petTrail != null)
        {
            Destroy(petTrail);
            // Offset half a unit along z so the trail sits behind the pet.
            petTrail = Instantiate(petPrefab.petTrail, transform.position + Vector3.forward * 0.5f, Quaternion.identity);
            petTrail.transform.SetParent(transform);
            petTrail.SetActive(false);
        }

        if (petPrefab.petAttackGO != null)
        {
            Destroy(petAttackGO);
            petAttackGO = Instantiate(petPrefab.petAttackGO, transform.position, Quaternion.identity);
            petAttackGO.transform.SetParent(transform);
            petAttackGO.SetActive(false);
        }

        if (petPrefab.bossQTEIndicator != null)
        {
            Destroy(bossQTEIndicator);
            // Destroy takes effect at the end of the frame, so the old indicator's transform can
            // still supply the position for its replacement.
            bossQTEIndicator = Instantiate(petPrefab.bossQTEIndicator, bossQTEIndicator.transform.position, Quaternion.identity);
            bossQTEIndicator.transform.SetParent(bossQTEContainer.transform);
            bossQTEIndicator.SetActive(false);
        }

        if (petPrefab.bossQTEAttackGO != null)
        {
            Destroy(bossQTEAttackGO);
            bossQTEAttackGO = Instantiate(petPrefab.bossQTEAttackGO, bossQTEAttackGO.transform.position, Quaternion.identity);
            bossQTEAttackGO.transform.SetParent(bossQTEContainer.transform);
            bossQTEAttackGO.SetActive(false);
        }

        if (petPrefab.bossQTEBurstGO != null)
        {
            Destroy(bossQTEBurstGO);
            bossQTEBurstGO = Instantiate(petPrefab.bossQTEBurstGO, bossQTEBurstGO.transform.position, Quaternion.identity);
            bossQTEBurstGO.transform.SetParent(bossQTEContainer.transform);
            bossQTEBurstGO.SetActive(false);
        }

        if (petPrefab.mashQTEChargeSprite != null)
        {
        }

        if (petPrefab.mashQTEBurstGO != null)
        {
            Destroy(mashQTEBurstGO);
            mashQTEBurstGO = Instantiate(petPrefab.mashQTEBurstGO, mashQTEBurstGO.transform.position, Quaternion.identity);
            mashQTEBurstGO.transform.SetParent(mashQTEContainer.transform);
            mashQTEBurstGO.SetActive(false);
        }

        // Runs on every init, so the orb count follows the current talent level even when the
        // prefab has no orb prefab.
        PetOrbCountChange(petPrefab.mashQTEOrbPrefab);

        if (petPrefab.goldQTEActivePS)
        {
            Destroy(goldQTEActivePS);
            // Uses petAttackGO after its replacement above, so the gold effects start at the new
            // attack object's position.
            goldQTEActivePS = Instantiate(petPrefab.goldQTEActivePS, petAttackGO.transform.position, Quaternion.identity);
            goldQTEActivePS.transform.SetParent(goldQTEContainer.transform);
            goldQTEActivePS.SetActive(false);
        }

        if (petPrefab.goldQTECollectPS != null)
        {
            Destroy(goldQTECollectPS);
            goldQTECollectPS = Instantiate(petPrefab.goldQTECollectPS, petAttackGO.transform.position, Quaternion.identity);
            goldQTECollectPS.transform.SetParent(goldQTEContainer.transform);
            goldQTECollectPS.SetActive(false);
        }
    }

    public void PetOrbCountChange(GameObject mashOrbPrefab)
    {
        // Mathf.Lerp clamps t to 0..1 and the cast truncates. For example, level 0 gives 3 orbs,
        // level 10 gives 5.5, which becomes 5, and level 20 or above gives 8.
        mashQTENumOrbs = (int)Mathf.Lerp(3, 8, Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.PetQTE) / 20.0f);
        // With no prefab, the existing orbs are kept and only repositioned, so the list size can
        // differ from mashQTENumOrbs.
        if (mashOrbPrefab != null)
        {
            for (int i = 0; i < mashQTEPetOrbList.Count; i++)
            {
                Destroy(mashQTEPetOrbList[i].gameObject);
            }
            mashQTEPetOrbList.Clear();
            for (int i = 0; i < mashQTENumOrbs; i++)
            {
                GameObject newOrbPS = Instantiate(mashOrbPrefab);
                newOrbPS.transform.SetParent(mashQTEContainer.transform);
                newOrbPS.SetActive(false);
                newOrbPS.name = "Orb" + i;
                mashQTEPetOrbList.Add(newOrbPS.GetComponent<PetOrb>());
            }
        }
        float radius = 1;
        for (int i = 0; i < mashQTEPetOrbList.Count; i++)
        {
            // Spaces the orbs evenly on a unit circle, with x from Sin and y from Cos, so orb 0
            // sits at the top and later orbs follow clockwise. With 4 orbs the positions are
            // (0,1), (1,0), (0,-1) and (-1,0).
            float angle = i * Mathf.PI * 2f / (mashQTEPetOrbList.Count);
            Vector3 pos = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius);
            mashQTEPetOrbList[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Applies the skin only when the prefab has one, and only after switching the sprite to its
    /// combined-mesh renderer.
    /// </summary>
    public void PetInitSkin(PetCustomizationPrefab petPrefab)
    {
        if (petPrefab.petSkin != null)
        {
            petSkinTexture = petPrefab.petSkin;
            petLwfSprite.UseCombinedMeshRenderer();

            LWF.CombinedMeshRenderer.CombinedMeshComponent cmc = petLwfSprite.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
            if (cmc != null)
            {
                GameObject itemToChange = cmc.GetComponent<Renderer>().gameObject;
                if (itemToChange != null)
                {
                    MeshRenderer meshRenderer = itemToChange.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        // Changes the shared material, so every renderer using that material shows
                        // the new texture.
                        meshRenderer.sharedMaterial.mainTexture = petSkinTexture;
                    }
                    else
                    {
                        Debug.LogError(meshRenderer + " is null");
                    }
                }
                else
                {
                    Debug.LogError(itemToChange + " is null");
                }

            }

        }
    }

    /// <summary>
    /// Only BossQTE, Idle and MashQTE are handled; any other state leaves the pet unchanged.
    /// </summary>
    public void PetInitState(PetState petState)
    {
        switch (petState)
        {
            case PetState.BossQTE:
                bossQTEContainer.gameObject.SetActive(true);
                petTrail.gameObject.SetActive(true);
                petLwfSprite.PlayAnimation(PetAnimations.TeleportOut);
                break;
            case PetState.Idle:
                petTrail.gameObject.SetActive(false);
                petLwfSprite.PlayAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop);
                break;
            case PetState.MashQTE:
                mashQTEContainer.gameObject.SetActive(true);
                mashQTEOrbsCharged = 0;
                petTrail.SetActive(true);
                // The pet flies to finalPosition over half a second, then idles there in a loop
                // until charging begins.
                PetMove(finalPosition, 0.5f, delegate
                {
                    petLwfSprite.QueueAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop);
                });
                break;
        }
    }

    public void PetMove(Vector2 position, float time, Action completeDelegate = null)
    {
        StartCoroutine(PetMoveAnim(position, time, completeDelegate));
    }

    /// <summary>
    /// The callback fires after waiting the full tween time instead of on a tween event, and
    /// isMoving is left untouched.
    /// </summary>
    IEnumerator PetMoveAnim(Vector2 positionTo, float time, Action completeDelegate)
    {
        LeanTween.move(gameObject, positionTo, time).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(time);
        if (completeDelegate != null)
        {
            completeDelegate();
        }
    }

    public void PetTeleport(Vector2 position, bool isPlayInstantly, Action completeDelegate = null)
    {
        StartCoroutine(PetTeleportAnim(position, isPlayInstantly, completeDelegate));
    }

    /// <summary>
    /// Spends 0.25 s teleporting out, jumps to the target with z at -11, then spends 0.25 s
    /// teleporting in. Instant mode plays each animation at once, while the other mode queues it
    /// after the current clip.
    /// </summary>
    IEnumerator PetTeleportAnim(Vector2 position, bool isPlayInstantly, Action completeDelegate = null)
    {
        isMoving = true;

        if (isPlayInstantly)
        {
            petLwfSprite.PlayAnimation(PetAnimations.TeleportOut);
        }
        else
        {
            petLwfSprite.QueueAnimation(PetAnimations.TeleportOut);
        }

        yield return new WaitForSeconds(0.25f);

        transform.position = new Vector3(position.x, position.y, -11);

        if (isPlayInstantly)
        {
            petLwfSprite.PlayAnimation(PetAnimations.TeleportIn);
        }
        else
        {
            petLwfSprite.QueueAnimation(PetAnimations.TeleportIn);
        }

        yield return new WaitForSeconds(0.25f);
        isMoving = false;

        if (completeDelegate != null)
        {
            completeDelegate();
        }
    }

    public void PetNormalAttack()
    {
        // Skipped until the sprite has played some clip.
        if (petLwfSprite.currentAnimationClip == null)
        {
            return;
        }
        petLwfSprite.PlayAnimation(PetAnimations.Attack.ToString(), LWFAnimationClipType.PlayOnce);
        petLwfSprite.QueueAnimation(PetAnimations.Idle.ToString(), LWFAnimationClipType.Loop);
        if (petAttackGO != null)
        {
            GameObject newAttackPS = Instantiate(petAttackGO, transform.position, Quaternion.identity);
            newAttackPS.transform.SetParent(Singleton<PetController>.instance.transform);
            // Placed one unit nearer the camera than the pet, and parented under the
            // PetController, so the effect stays behind if the pet moves.
            newAttackPS.transform.position = transform.position + Vector3.forward * -1;
            newAttackPS.gameObject.SetActive(true);
        }
    }

    // MASH QTING
    public void PetQTECharge(float percentage)
    {
        // Maps the overall mash progress (0 to 1) onto the orb now filling. It advances at most
        // one orb per call, links the finished orb to the next one with lightning and starts the
        // next orb at zero.
        if (mashQTEPetOrbList.Count > mashQTEOrbsCharged && mashQTENumOrbs != 0)
        {
            float orbMaxPercentageAmount = 1.0f / mashQTENumOrbs;


            percentage -= orbMaxPercentageAmount * mashQTEOrbsCharged;
            // Each orb owns a slice of 1/N of the overall progress. With 4 orbs and 1 already
            // charged, an overall 0.4 becomes (0.4 - 0.25) / 0.25 = 0.6 for orb 1.
            percentage /= orbMaxPercentageAmount;

            mashQTEPetOrbList[mashQTEOrbsCharged].gameObject.SetActive(true);
            mashQTEPetOrbList[mashQTEOrbsCharged].OrbCharge(percentage);

            if (percentage >= 1)
            {
                // The modulo links the last orb back to orb 0, closing the ring.
                mashQTEPetOrbList[mashQTEOrbsCharged].SetLightning(mashQTEPetOrbList[(mashQTEOrbsCharged + 1) % mashQTEPetOrbList.Count].transform);
                mashQTEOrbsCharged++;
                if (mashQTEOrbsCharged < mashQTEPetOrbList.Count)
                {
                    mashQTEPetOrbList[mashQTEOrbsCharged].OrbCharge(0);
                }
            }
        }
    }

    public void PetQTEChargeComplete()
    {
        StartCoroutine(PetChargeComplete());
    }

    IEnumerator PetChargeComplete()
    {
        isMoving = true;

        // Overall progress of 1 always fills the current orb. With 5 orbs and 4 charged, (1 - 0.8)
        // / 0.2 = 1.
        PetQTECharge(1f);

        LeanTween.move(gameObject, finalPosition, 0.15f);
        yield return new WaitForSeconds(0.15f);

        // Returns each orb to the local position recorded when its lightning was set.
        for (int i = 0; i < mashQTEPetOrbList.Count; ++i)
        {
            mashQTEPetOrbList[i].gameObject.SetActive(true);
            mashQTEPetOrbList[i].ReturnToOrbPosition();
        }

        petLwfSprite.PlayAnimation(PetAnimations.FillOrb_CompleteStart, LWFAnimationClipType.PlayOnce);
        petLwfSprite.QueueAnimation(PetAnimations.FillOrb_Complete, LWFAnimationClipType.Loop);
        petTrail.SetActive(false);

        yield return new WaitForSeconds(0.15f);
        isMoving = false;
    }

    public void PetQTEBurst(Action completeDelegate = null)
    {
        StartCoroutine(QTEBurst(completeDelegate));
    }

    /// <summary>
    /// Pulls the orbs into the pet and fires the burst effect, hides the pet for 2 s at its rest
    /// position, then teleports it back in. The callback fires about 2.3 s after the start.
    /// </summary>
    IEnumerator QTEBurst(Action completeDelegate = null)
    {
        isMoving = true;

        for (int i = 0; i < mashQTEPetOrbList.Count; ++i)
        {
            LeanTween.move(mashQTEPetOrbList[i].gameObject, transform.position, 0.15f);
        }

        petLwfSprite.PlayAnimation(PetAnimations.FinalBurstAttack, LWFAnimationClipType.PlayOnce);
        petLwfSprite.QueueAnimation(PetAnimations.FinalBurstEnd, LWFAnimationClipType.PlayOnce);

        yield return new WaitForSeconds(0.15f);

        // Runs after the 0.15 s pull-in, so the orbs are hidden and sent back only once they reach
        // the pet.
        for (int i = 0; i < mashQTEPetOrbList.Count; ++i)
        {
            mashQTEPetOrbList[i].EndOrb();
            mashQTEPetOrbList[i].ReturnToOrbPosition();
        }

        if (mashQTEBurstGO != null)
        {
            GameObject newAttackPS = Instantiate(mashQTEBurstGO, transform.position, Quaternion.identity);
            newAttackPS.transform.SetParent(Singleton<PetController>.instance.transform);
            newAttackPS.transform.position += Vector3.forward * -1;
        }

        Singleton<MainCamera>.instance.ShakeCamera(.2f, 0.02f, false);

        petLwfSprite.gameObject.SetActive(false);
        // Moves the hidden pet to its rest position so the later teleport-in appears there.
        transform.position = new Vector3(initPosition.x, initPosition.y, -11);

        yield return new WaitForSeconds(2);
        petLwfSprite.gameObject.SetActive(true);
        petLwfSprite.PlayAnimation(PetAnimations.TeleportIn);
        petLwfSprite.QueueAnimation(PetAnimations.Idle);
        isMoving = false;

        yield return new WaitForSeconds(0.15f);

        if (completeDelegate != null)
        {
            completeDelegate();
        }
    }

    // BOSS BATTLE QTEing
    public void PetBossQTEMove()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.SoundEffects, 1);

        // x comes from the far outer part of one side, and y anywhere within heightBound. With the
        // default bounds, a false flag picks x in -4..-1.6 and a true flag picks x in 1.6..4.
        PetBossQTEMove(new Vector2(UnityEngine.Random.Range(onLeftSide ? widthBound.y * .4f : widthBound.x, onLeftSide ? widthBound.y : widthBound.x * .4f), UnityEngine.Random.Range(heightBound.x, heightBound.y)), 0.15f, true);
        onLeftSide = !onLeftSide;
    }

    public void PetBossQTEMove(Vector2 position, float duration, bool isAttack = false)
    {
        StartCoroutine(PetBossMove(position, duration));
    }

    /// <summary>
    /// Hides the indicator, teleports out, waits 0.05 s and tweens to the target. It spawns the
    /// attack effect at the halfway point, and after the full duration shows the indicator again
    /// with a looping attack animation.
    /// </summary>
    IEnumerator PetBossMove(Vector2 position, float duration, bool isAttack = false)
    {
        isMoving = true;
        bossQTEIndicator.gameObject.SetActive(false);

        petLwfSprite.PlayAnimation(PetAnimations.TeleportOut);

        yield return new WaitForSeconds(0.05f);
        petTrail.gameObject.SetActive(true);
        LeanTween.move(gameObject, position, duration).setEase(LeanTweenType.easeOutCubic);

        yield return new WaitForSeconds(duration / 2);
        if (bossQTEAttackGO != null)
        {
            GameObject newAttackPS = Instantiate(bossQTEAttackGO, transform.position, Quaternion.identity);
            newAttackPS.transform.SetParent(Singleton<PetController>.instance.transform);
            newAttackPS.transform.position += Vector3.forward * -1;
        }
        yield return new WaitForSeconds(duration / 2);
        isMoving = false;
        bossQTEIndicator.gameObject.SetActive(true);

        petLwfSprite.PlayAnimation(PetAnimations.FinalBurstAttack, LWFAnimationClipType.Loop);
    }

    public void PetBossQTEBurst(Action completeDelegate = null)
    {
        StartCoroutine(BossQTEBurst(completeDelegate));
    }

    /// <summary>
    /// The indicator is hidden at once; the pet returns to its rest position about 1.15 s in, and
    /// the callback fires 0.15 s after that.
    /// </summary>
    IEnumerator BossQTEBurst(Action completeDelegate = null)
    {
        petLwfSprite.PlayAnimation(PetAnimations.FinalBurst, LWFAnimationClipType.PlayOnce);

        petLwfSprite.QueueAnimation(PetAnimations.FinalBurstAttack, LWFAnimationClipType.PlayOnce);
        bossQTEIndicator.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        if (bossQTEBurstGO != null)
        {
            GameObject newAttackPS = Instantiate(bossQTEBurstGO, transform.position, Quaternion.identity);
            newAttackPS.transform.SetParent(Singleton<PetController>.instance.transform);
            newAttackPS.transform.position += Vector3.forward * -1;
        }

        petLwfSprite.QueueAnimation(PetAnimations.FinalBurstEnd, LWFAnimationClipType.PlayOnce);

        // Leaves one second for the queued burst animations before the pet leaves the boss.
        yield return new WaitForSeconds(1);


        transform.position = new Vector3(initPosition.x, initPosition.y, -11);
        petLwfSprite.QueueAnimation(PetAnimations.TeleportIn);
        yield return new WaitForSeconds(0.15f);

        if (completeDelegate != null)
        {
            completeDelegate();
        }
    }

    /// <summary>
    /// Turns on the gold container with the active effect showing and the collect effect hidden.
    /// </summary>
    public void PetGoldActivate()
    {
        goldQTEContainer.gameObject.SetActive(true);
        goldQTEActivePS.SetActive(true);
        goldQTECollectPS.SetActive(false);
    }

    public void PetGoldCollect()
    {
        goldQTEActivePS.SetActive(false);
        goldQTECollectPS.SetActive(true);
        // The method name passed as a string must match TurnOffGoldQTE exactly, or the collect
        // effect stays on.
        Invoke("TurnOffGoldQTE", 0.35f);
    }

    void TurnOffGoldQTE()
    {
        goldQTECollectPS.SetActive(false);
    }

    public void PetReset(Action completeAction = null)
    {
        StartCoroutine(PetResetAnim(completeAction));
    }

    IEnumerator PetResetAnim(Action completeAction = null)
    {
        // While another sequence has isMoving set, this call does nothing and completeAction is
        // never called.
        if (isMoving == false)
        {
            isMoving = true;
            mashQTEOrbsCharged = 0;
            petLwfSprite.gameObject.SetActive(true);

            petTrail.gameObject.SetActive(false);
            bossQTEContainer.gameObject.SetActive(false);
            bossQTEIndicator.SetActive(false);
            bossQTEAttackGO.SetActive(false);
            bossQTEBurstGO.SetActive(false);

            mashQTEContainer.gameObject.SetActive(false);
            for (int i = 0; i < mashQTEPetOrbList.Count; i++)
            {
                mashQTEPetOrbList[i].EndOrb();
            }

            petLwfSprite.PlayAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop);
            // A local target at the rest position with z -11, separate from the finalPosition
            // field.
            Vector3 finalPosition = new Vector3(initPosition.x, initPosition.y, -11);
            LeanTween.move(gameObject, finalPosition, 0.35f).setEase(LeanTweenType.easeOutCubic);

            yield return new WaitForSeconds(0.35f);
            // Snaps to the exact target once the 0.35 s tween should have finished.
            transform.position = finalPosition;

            petLwfSprite.PlayAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop);
            if (completeAction != null)
            {
                completeAction();
            }

            isMoving = false;
        }
    }
}
