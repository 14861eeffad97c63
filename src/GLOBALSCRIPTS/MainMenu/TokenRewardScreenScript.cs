/*
 * Plays a token reward popup in timed phases. A mystery chest shrinks in from a large scale, then
 * bobs with a shadow that follows its height, then tokens count up one flash at a time under a
 * floating "+N" label. Init must run before DoAnimation, because it sets the start, end and total
 * counts that every later coroutine reads. DoAnimation chains the phases by fixed waits rather
 * than by waiting for each one to end. When the count wraps past the total, a reward chest is
 * spawned and the screen fades and destroys itself; otherwise it waits for a dark screen click to
 * close it.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class TokenRewardScreenScript : BaseAnimation 
{
    [Header("Objects")]
    public GameObject chestPrefab;
    public tk2dUIItem darkScreen;
    public tk2dSprite token;
    public tk2dSprite tokenSilhouette;
    public GameObject mysteryChestHolder;
    public tk2dSprite chestShadow;
    public tk2dSprite chest;
    public TextMeshPro tokenCount;
    public TextMeshPro PlusOneText;
    public GameObject bottomRowContainer;
    public GameObject rewardChestAnchor;
    [Header("Chest")]
    public float startChestScale = 4f;
    public float chestShrinkTime = 0.55f;
    public float chestShadowXRatio = 0.3f;
    public float chestShadowYRatio = 0.3f;
    public float lowShadowOpacity = 132f;
    public float highShadowOpacity = 170f;
    public float bobAmplitude = 0.3f;
    public float bobTime = 1.75f;

    [Header("Token")]
    public float waitTime = 0.75f;
    public float flashTime = 1f;
    public float quickFlashTime = 0.4f;
    public float tokenFlashScale = 1.3f;

    [Header("Plus One Text")]
    public Vector3 startPlusOneTextPos;
    public Vector3 endPlusOneTextPos;
    public float plusOneTextTime;

    [Header("Chest Spawn Animation")]
    public float tokenCompleteScale = 1.3f;
    public float tokenCompleteFadeInTime = 0.1f;
    public float tokenCompleteFadeOutTime = 0.7f;

    private Vector3 chestOriginalLocalPos;
    private Vector3 chestOriginalShadowScale;
    private int startTokenCount;
    private int endTokenCount;
    private int totalTokenCount;
    private Vector3 originalTokenScale;
    private bool animFinished;
    private string chestString = string.Empty;
    
    public System.Action darkScreenClickedDelegate;

    protected void Start()
    {
        // Clicks go through darkScreenClickedDelegate so other code can add to the click response;
        // the handler added just below is the default, which closes the screen once the count is
        // done.
        darkScreen.OnClick += () =>
        {
            if(darkScreenClickedDelegate != null)
            {
                darkScreenClickedDelegate();
            }
        };

        darkScreenClickedDelegate += DarkScreenClickedHandler;

        // These resting values are captured once; the bob and flash coroutines measure every frame
        // from them, so they must be read before any animation moves the chest or scales the
        // token.
        chestOriginalLocalPos = chest.transform.localPosition;
        chestOriginalShadowScale = chestShadow.scale;
        originalTokenScale = token.scale;

        tokenSilhouette.scale = originalTokenScale;
        tokenSilhouette.color = new Color(1f, 1f, 1f, 0f);
        chestShadow.gameObject.SetActive(false);
        PlusOneText.gameObject.SetActive(false);
    }

    public void Init(int startTokenCount, int endTokenCount, string chestString = "")
    {
        // An end count at or below the start means the count wraps into a chest reward, which
        // needs a chest string. Without one, Init logs and returns, leaving the previous counts in
        // place.
        if (endTokenCount <= startTokenCount && chestString == string.Empty)
        {
            Debug.LogError("CHEST STRING ARGUMENT NEEDED. " + startTokenCount + " <= " + endTokenCount);
            return;
        }

        this.chestString = chestString;
        this.startTokenCount = startTokenCount;
        this.endTokenCount = endTokenCount;
        // The server chest cost is the wrap point: with a cost of 5, Init(4, 0, chest) counts from
        // 4 to 5 and then opens the chest.
        totalTokenCount = ServerVarsModel.dailyRewardChestTokenCost;


        tokenCount.text = startTokenCount + "/" + totalTokenCount;
    }

    public override void DoAnimation()
    {
        gameObject.SetActive(true);
        StartCoroutine("Animation");
    }

    private IEnumerator Animation()
    {
        // The phases overlap: the bob starts when the shrink should be done, and tokens start
        // waitTime later while the bob keeps running.
        StartCoroutine("MysteryChestSpawn");
        yield return new WaitForSeconds(chestShrinkTime);
        StartCoroutine("ChestBobUpAndDown");
        yield return new WaitForSeconds(waitTime);
        StartCoroutine("AddTokens");
    }

    private IEnumerator ChestBobUpAndDown()
    {
        chestShadow.gameObject.SetActive(true);
        float deltaY = 0f;
        float time = 0f;
        while (true)
        {
            // Cosine of the elapsed fraction of bobTime: at time 0 deltaY is +bobAmplitude (the
            // top), and half a period later it is -bobAmplitude. The loop has no exit, so the bob
            // runs until the object is destroyed.
            deltaY = bobAmplitude * Mathf.Cos(time / bobTime * 2 * Mathf.PI);
            chest.gameObject.transform.localPosition = chestOriginalLocalPos + deltaY * Vector3.up;
            // The shadow shrinks as the chest rises: x loses deltaY * chestShadowXRatio, scaled by
            // the shadow's x/y aspect, and y loses deltaY * chestShadowYRatio.
            chestShadow.scale = chestOriginalShadowScale - deltaY * chestShadowXRatio * Vector3.right * chestOriginalShadowScale.x / chestOriginalShadowScale.y - deltaY * chestShadowYRatio * Vector3.up;
            // (deltaY / bobAmplitude + 1) / 2 maps the height to 0 at the bottom and 1 at the top.
            // With the defaults, alpha goes from 170/255 at the bottom to 132/255 at the top.
            chestShadow.color = new Color(0f, 0f, 0f, Mathf.Lerp(highShadowOpacity, lowShadowOpacity, (deltaY / bobAmplitude + 1) / 2) / 255f);
            time += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator MysteryChestSpawn()
    {
        float currScale = startChestScale;
        // Linear shrink rate: with the defaults of 4 and 0.55 s, the scale drops by about 5.45 per
        // second.
        float deltaSizePerSecond = (startChestScale - 1) / chestShrinkTime;

        while (currScale > 1)
        {
            chest.transform.localScale = new Vector3(currScale, currScale, currScale);
            yield return null;
            currScale -= deltaSizePerSecond * Time.deltaTime;
        }

        // The last step usually carries the scale below 1 and the loop exits without applying it,
        // so the scale is set to exactly 1.
        chest.transform.localScale = new Vector3(1, 1, 1);
    }

    private IEnumerator FlashToken()
    {
        float frac = 0f;
        float frac2 = 0f;
        Color whiteClear = new Color(1f, 1f, 1f, 0f);

        while (frac < 1f)
        {
            // Two clocks: the silhouette fades over flashTime, while the token shrinks back over
            // quickFlashTime. Lerp clamps, so once frac2 passes 1 the token holds its original
            // scale until the fade ends.
            frac += Time.deltaTime / flashTime;
            frac2 += Time.deltaTime / quickFlashTime;
            tokenSilhouette.color = Color.Lerp(Color.white, whiteClear, frac);
            // The flash size is an absolute uniform scale, not a multiple of originalTokenScale.
            token.scale = Vector3.Lerp(Vector3.one*tokenFlashScale, originalTokenScale, frac2);
            tokenSilhouette.scale = token.scale;
            yield return null;
        }

        tokenSilhouette.color = whiteClear;
        token.scale = originalTokenScale;
        tokenSilhouette.scale = token.scale;

        yield return null;
    }

    private IEnumerator MultiFlashToken()
    {
        bool isReward = false;
        int end;

        // start >= end is the wrap case, which counts up to the full cost and then shows the
        // chest. With a cost of 5, start 2 and end 4 flash 3 and 4, while start 4 and end 0 flash
        // only 5.
        if (startTokenCount >= endTokenCount)
        {
            end = totalTokenCount;
            isReward = true;
        }
        else
        {
            end = endTokenCount;
        }

        for (int i = startTokenCount+1; i <= end; i++)
        {
            // No pause is made before the first step, so the first token flashes at once.
            if (i != startTokenCount + 1)
            {
                yield return new WaitForSeconds(quickFlashTime);
            }

            // Restarting FlashToken at each step cuts off the previous flash, so only one flash
            // drives the token scale at a time.
            StopCoroutine("FlashToken");
            StartCoroutine("FlashToken");
            tokenCount.text = i + "/" + totalTokenCount;
        }

        if (isReward)
        {
            StartCoroutine("RewardChestSpawn");
        }
        else
        {
            // Only this path sets animFinished, so a dark screen click can close only the
            // non-reward screen; the reward path closes itself after its fade.
            yield return new WaitForSeconds(RewardPS.SECONDS_DELAY_BEFORE_CLICKS_END_ANIMATION);
            animFinished = true;
        }

        yield return null;
    }

    private IEnumerator RewardChestSpawn()
    {
        mysteryChestHolder.SetActive(false);
        // The opened reward chest is spawned at the anchor's origin and replaces the hidden
        // mystery chest.
        GameObject rewardChestGO = Instantiate(chestPrefab, rewardChestAnchor.transform);
        rewardChestGO.transform.localPosition = Vector3.zero;
        ChestPrefabScript script = rewardChestGO.GetComponent<ChestPrefabScript>();
        script.OpenChest(chestString, true, true);

        // The bottom row pops up to tokenCompleteScale and eases back to 1, while the token and
        // the count text fade out over tokenCompleteFadeOutTime.
        LeanTween.scale(bottomRowContainer, Vector3.one * tokenCompleteScale, tokenCompleteFadeInTime);

        yield return new WaitForSeconds(tokenCompleteFadeInTime);

        LeanTween.scale(bottomRowContainer, Vector3.one, tokenCompleteFadeOutTime);
        float frac = 0f;
        Color whiteClear = new Color(1f, 1f, 1f, 0f);

        while (frac < 1f)
        {
            tokenCount.color = Color.Lerp(Color.white, whiteClear, frac);
            token.color = Color.Lerp(Color.white, whiteClear, frac);

            frac += Time.deltaTime/tokenCompleteFadeOutTime;

            yield return null;
        }

        if(animationEndedDelegate != null)
        {
            animationEndedDelegate();
        }

        Destroy(gameObject);
    }

    private IEnumerator AddTokens()
    {
        StartCoroutine("MultiFlashToken");

        Color whiteClear = new Color(1f, 1f, 1f, 0f);
        float frac = 0f;

        // Shows the tokens gained, adding the cost when the count wraps: start 4, end 0 and cost 5
        // give "+1".
        PlusOneText.text = "+" + ((endTokenCount-startTokenCount <= 0) ? endTokenCount-startTokenCount+totalTokenCount: endTokenCount-startTokenCount);
        PlusOneText.gameObject.SetActive(true);
        while(frac<1f)
        {
            frac += Time.deltaTime / plusOneTextTime;
            PlusOneText.color = Color.Lerp(Color.white, whiteClear, frac);
            PlusOneText.transform.localPosition = Vector3.Lerp(startPlusOneTextPos, endPlusOneTextPos, frac);
            yield return null;
        }

        PlusOneText.color = whiteClear;
        PlusOneText.transform.localPosition = endPlusOneTextPos;

        yield return null;
    }
    
    /// <summary>
    /// Ignores clicks until MultiFlashToken has finished a non-reward count and its closing delay.
    /// </summary>
    private void DarkScreenClickedHandler()
    {
        if(animFinished)
        {
            if(animationEndedDelegate != null)
            {
                animationEndedDelegate();
            }

            Destroy(gameObject);
        }
    }
}
