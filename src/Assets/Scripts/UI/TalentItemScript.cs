using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// One talent button of the skill tree panel
/// </summary>
public class TalentItemScript : MonoBehaviour
{
    public TalentID skillTreeID;
    public string localizationTextHeader;

    public GameObject mainIcon;
    public tk2dSprite highlightSprite;
    public tk2dSprite blinkSprite;
    public GameObject lockIcon;
    public GameObject prereqLockIcon;
    public GameObject canUpgradeIcon;
    public TextMeshPro levelText;

    public bool isUnlocked { get; private set; }
    public bool isPrereqLocked { get; private set; }
    public bool canUpgrade { get; private set; }
    public bool isHighlighted { get; private set; }

    bool isTweening = false;

    public void Init(int iLevel, bool iUnlocked)
    {
        SetLevelText(iLevel.ToString());
        Unlock(iUnlocked);
    }

    public void SetLevelText(string iLevel)
    {
        levelText.text = iLevel;
    }

    public void Unlock(bool iUnlock)
    {
        isUnlocked = iUnlock;
        lockIcon.SetActive(!iUnlock);
        mainIcon.GetComponent<tk2dSprite>().color = iUnlock ? Color.white : Color.gray;
    }

    public void SetPrereqLocked(bool iPrereqUnlocked)
    {
        isPrereqLocked = !iPrereqUnlocked;
        prereqLockIcon.SetActive(isPrereqLocked);
    }

    public void CanUpgrade(bool iCanUpgrade)
    {
        canUpgrade = iCanUpgrade;
        canUpgradeIcon.SetActive(iCanUpgrade);
    }

    public void Highlight(bool iHighlight)
    {
        isHighlighted = iHighlight;
        highlightSprite.gameObject.SetActive(iHighlight);
    }

    public void BlinkUpgrade()
    {
        StartCoroutine(BlinkAnimation());
    }

    public void TweenUpgrade()
    {
        if (isTweening)
        {
            return;
        }

        isTweening = true;
        StartCoroutine(PulseAnimation());
    }

    public void StopTweenUpgrade()
    {
        isTweening = false;
        mainIcon.transform.localScale = Vector3.one;
    }

    IEnumerator PulseAnimation()
    {
        float timer = 0;
        while (isTweening)
        {
            mainIcon.transform.localScale = Vector3.one * (1f + 0.1f * Mathf.Abs(Mathf.Sin(timer * Mathf.PI)));
            yield return null;
            timer += Time.deltaTime;
        }
        mainIcon.transform.localScale = Vector3.one;
    }

    IEnumerator BlinkAnimation()
    {
        Color whiteWithAlpha = new Color(1f, 1f, 1f, 0.7f);
        blinkSprite.color = whiteWithAlpha;
        yield return new WaitForEndOfFrame();

        float colorFadeTime = 0.5f;
        float timer = 0;
        while (timer < colorFadeTime)
        {
            blinkSprite.color = Color.Lerp(whiteWithAlpha, Color.clear, timer / colorFadeTime);
            yield return null;
            timer += Time.deltaTime;
        }
        blinkSprite.color = Color.clear;
    }
}
