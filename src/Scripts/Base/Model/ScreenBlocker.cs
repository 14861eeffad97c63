/*
 * Shows a full-screen blocker while any caller holds a request, and plays two white-overlay
 * animations. Each Add returns a new id and puts it in a static set for dim or clear requests. Dim
 * requests take priority: the dim layer and spinner start transparent and become visible 0.5 s
 * later through AddDimDelay. Remove and Reset show or hide each layer based on how many ids are
 * left in each set, and a duration passed to Add removes its id automatically through a coroutine.
 * PlayPrestigeBlocker and ThemeChangeAnimation both use the whiteBlocker sprite: one as a white
 * flash, the other as a dark backdrop behind a theme banner.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using TMPro;

public class ScreenBlocker : Singleton<ScreenBlocker>
{
    public GameObject clearBlocker;
    public GameObject dimBlocker;

    public tk2dSprite whiteBlocker;

    public GameObject spinner;

    public GameObject themeGO;
    public tk2dSlicedSprite themeBar;
    public tk2dSlicedSprite themeBar2;
    public SpriteRenderer themeIcon;
    public tk2dSprite themeIconFront;
    public tk2dSprite themeIconBack;
    public TextMeshPro themeText;

    /// <summary>
    /// Ids of open requests that should keep the blocker clear (not dimmed).
    /// </summary>
    private static HashSet<int> clearBlockers = new HashSet<int>();
    private static HashSet<int> dimBlockers = new HashSet<int>();
    /// <summary>
    /// Source of request ids; it only grows, and Reset does not clear it, so ids are never reused.
    /// </summary>
    private static int counter = 0;

    /// <summary>
    /// add a blocker with the ScreenBlocker
    /// if dimScreen == true, darken the screen
    /// </summary>
    /// <returns></returns>
    public static int Add(float duration = 0, bool dimScreen = true)
    {
        instance.transform.SetAsLastSibling(); // HACK force ScreenBlocker top

        counter++;
        if (dimScreen)
        {
            dimBlockers.Add(counter);
        }
        else
        {
            clearBlockers.Add(counter);
        }

        // While any dim request is open, the clear blocker is not activated here; it appears only
        // when no dim request exists.
        if (dimBlockers.Count > 0)
        {
            // The fade setup runs only when the dim layer first appears, so more dim requests do
            // not restart it.
            if (!instance.dimBlocker.activeSelf)
            {
                instance.dimBlocker.SetActive(true);
                instance.spinner.SetActive(true);
                instance.spinner.transform.rotation = Quaternion.identity;

                Color dimColor = instance.dimBlocker.GetComponent<tk2dSprite>().color;
                Color spinnerColor = instance.spinner.GetComponent<tk2dSprite>().color;
                dimColor.a = 0;
                spinnerColor.a = 0;
                instance.dimBlocker.GetComponent<tk2dSprite>().color = dimColor;
                instance.spinner.GetComponent<tk2dSprite>().color = spinnerColor;

                // A dim request removed within 0.5 s never becomes visible, because the layer is
                // still fully transparent.
                instance.Invoke("AddDimDelay", 0.5f);
            }
        }
        else if (!instance.clearBlocker.activeSelf)
        {
            instance.clearBlocker.SetActive(true);
        }

        // With duration 0 the caller must call Remove with the returned id itself.
        if (duration > 0)
        {
            instance.StartCoroutine(instance.DelayRemove(counter, duration));
        }

        return counter;
    }

    private void AddDimDelay()
    {
        // The check is needed because every dim request may have been removed, or Reset called,
        // during the 0.5 s delay.
        if ((dimBlockers.Count > 0) && instance.dimBlocker.activeSelf)
        {
            Color dimColor = instance.dimBlocker.GetComponent<tk2dSprite>().color;
            Color spinnerColor = instance.spinner.GetComponent<tk2dSprite>().color;
            dimColor.a = 0.7254902f;
            spinnerColor.a = 1;
            instance.dimBlocker.GetComponent<tk2dSprite>().color = dimColor;
            instance.spinner.GetComponent<tk2dSprite>().color = spinnerColor;
        }
    }

    /// <summary>
    /// remove a blocker from the ScreenBlocker
    /// screen will not be block if all blockers are removed
    /// </summary>
    /// <param name="ID"></param>
    public static void Remove(int ID)
    {
        // Removing an unknown or already removed id does nothing, so repeated or late calls do no
        // harm.
        dimBlockers.Remove(ID);
        clearBlockers.Remove(ID);

        // Once the last dim request goes, any open clear requests keep the clear blocker up, even
        // if Add never switched it on.
        instance.clearBlocker.SetActive(clearBlockers.Count > 0);
        instance.dimBlocker.SetActive(dimBlockers.Count > 0);
        instance.spinner.SetActive(dimBlockers.Count > 0);        
    }

    public static void Reset()
    {
        // Pending DelayRemove coroutines still fire later, but their ids are already gone, so
        // their Remove calls do nothing.
        clearBlockers.Clear();
        dimBlockers.Clear();

        instance.clearBlocker.SetActive(false);
        instance.dimBlocker.SetActive(false);
        instance.spinner.SetActive(false);
    }

    IEnumerator DelayRemove(int ID, float duration)
    {
        yield return new WaitForSeconds(duration);
        Remove(ID);
    }
    
    public static void DoPrestigeAnimation()
    {
        instance.StartCoroutine(instance.PlayPrestigeBlocker());
    }
    
    
    private IEnumerator PlayPrestigeBlocker()
    {
        Color newColor = new Color(1f, 1f, 1f, 0f);
        whiteBlocker.color = newColor;
        whiteBlocker.gameObject.SetActive (true);
        float fadeTime = 0.5f;
        // Mathf.Lerp clamps its input to 0–1, so the alpha stays 0 until 3.3 s have passed. It
        // then rises over fadeTime; for example, at 3.55 s the input is 0.5 and the alpha is 0.5.
        float startTime = Time.time + 3.3f;
        float endTime = Time.time + fadeTime;
            // The loop ends once the clamped input reaches 1, which is 3.8 s after the start.
            while(newColor.a < 1f ){
            newColor.a = Mathf.Lerp(0,1,(Time.time - startTime)/fadeTime);
            whiteBlocker.color = newColor;
                yield return null;
            }

        // Sets full opaque white explicitly before the fade-out, which starts 0.5 s later and
        // lasts 1 s.
        newColor = Color.white;
        whiteBlocker.color = newColor;

        fadeTime = 1f;
        startTime = Time.time + 0.5f;
        endTime = Time.time + fadeTime;
        while(newColor.a >0f ){
            newColor.a = Mathf.Lerp(1,0,(Time.time - startTime)/fadeTime);
            whiteBlocker.color = newColor;
            yield return null;
        }
        // The overlay is hidden only after its alpha has returned to 0.
        whiteBlocker.gameObject.SetActive (false);
        yield return null;
    }
    
    
    public static void PlayThemeChangeAnimation(BackgroundType backgroundType, Action onComplete = null)
    {
        instance.StartCoroutine(instance.ThemeChangeAnimation(backgroundType, onComplete)); 
    }

    IEnumerator ThemeChangeAnimation(BackgroundType backgroundType, Action onComplete = null)
    {
        whiteBlocker.gameObject.SetActive (true);
        themeGO.SetActive (true);

        string themeName = backgroundType.GetEnumString();

        // The icon sprite is loaded by theme name and released again with UnloadAsset at the end.
        themeIcon.sprite = Resources.Load<Sprite>("Sprites/StageTransitionIcons/" + themeName);

        // Theme names without a case keep a black bar.
        Color barColor = Color.black;
        switch (themeName.ToString()) 
        {
            case "ArcaneFields":
                barColor = new Color( 97/255f, 63/255f, 83/255f);
                break;
            case "Cybertown":
                barColor = new Color(13 / 255f, 160 / 255f, 182 / 255f);
                break;
            case "EnchantedForest":
                barColor = new Color(79 / 255f, 105 / 255f, 57 / 255f);
                break;
            case "FalloutLand":
                barColor = new Color(99 / 255f, 65 / 255f, 39 / 255f);
                break;
            case "FlamingCavern":
                barColor = new Color(226 / 255f, 102 / 255f, 0 / 255f);
                break;
            case "ForgottenRuins":
                barColor = new Color(154 / 255f, 146 / 255f, 130 / 255f);
                break;
            case "IceGuardians":
                barColor = new Color(81 / 255f, 147 / 255f, 168 / 255f);
                break;
            case "LostCity":
                barColor = new Color(75 / 255f, 111 / 255f, 115 / 255f);
                break;
            case "MechFactory":
                barColor = new Color(131 / 255f, 56 / 255f, 63 / 255f);
                break;
            case "Moonlight":
                barColor = new Color(0 / 255f, 69 / 255f, 98 / 255f);
                break;
            case "Savannah":
                barColor = new Color(115 / 255f, 137 / 255f, 131 / 255f);
                break;
            case "BushidoValley":
                barColor = new Color(134 / 255f, 54 / 255f, 22 / 255f);
                break;
            case "Meadow":
                barColor = new Color(79 / 255f, 105 / 255f, 57 / 255f);
                break;
            case "Planet13":
                barColor = new Color(107 / 255f, 76 / 255f, 32 / 255f);
                break;
        }
             
        Color blockerColor = new Color(0.1f, 0.1f, 0.1f);
        
        // Tweens still running from an earlier call are stopped first, so a quick second call
        // starts from the reset state below.
        GHTool.StopAnimation(themeBar.gameObject);
        GHTool.StopAnimation(whiteBlocker.gameObject);
        GHTool.StopAnimation(themeIcon.gameObject);
        GHTool.StopAnimation(themeIconFront.gameObject);
        GHTool.StopAnimation(themeText.gameObject);
        
        themeBar.color = barColor;
        themeBar2.color = barColor;
        whiteBlocker.color = Color.clear;
        themeIconFront.color = new Color(1, 1, 1, 0f);
        themeIconBack.color = Color.white;
        themeText.color = new Color(1, 1, 1, 0f);

        Singleton<LocalizationModel>.instance.SetFont(themeText);
        themeText.text = LocalizationModel.GetLocalizedString("BACKGROUND_NAME_" + themeName.ToString());
                
        themeBar.transform.localPosition = new Vector3(0f, 4f, 0.5f);
        themeIcon.transform.localPosition = new Vector3(-8f, 4f, -1f);
     
        GHTool.FadeTo(whiteBlocker.gameObject, blockerColor, 0.3f); 
        Action action = delegate 
        { 
            // This delegate settles the bar back to unit scale after it has been stretched to 1.2
            // in height.
            GHTool.ScaleTo(themeBar.gameObject, Vector3.one, 0.2f, 0f, LeanTweenType.linear);
        };

        GHTool.Scale(themeBar.gameObject, new Vector3(1f, 0f, 1f), new Vector3(1f, 1.2f, 1f), 0.3f, 0f, LeanTweenType.linear, null, action);
    
        GHTool.Rotate(themeIcon.gameObject, Vector3.forward * 90f, Vector3.zero, 0.3f, 0.3f, LeanTweenType.linear);
        
        action = delegate 
        { 
            GHTool.Fade(themeIconFront.gameObject, Color.white, new Color(1, 1, 1, 0), 0.2f);
        };
        
        GHTool.MoveToLocal(themeIcon.gameObject, new Vector3(3f, 4f, -1f), 0.3f, 0.3f, LeanTweenType.linear, null, action);

        GHTool.FadeTo(themeText.gameObject, Color.white, 0.2f, 0.6f);
        
        // 0.8 s equals the text fade's delay of 0.6 plus its 0.2 length, the latest of the intro
        // timings.
        yield return new WaitForSeconds(0.8f);
        
        if (onComplete != null)
        {
            // The callback runs while the screen is still covered, before the exit tweens start.
            onComplete();
        }
    
        GHTool.MoveToLocal(themeBar.gameObject, new Vector3(-12f, 4f, 0.5f), 0.2f, 0f, LeanTweenType.linear);

        GHTool.MoveToLocal(themeIcon.gameObject, new Vector3(8f, 4f, -1f), 0.2f, 0f, LeanTweenType.linear);

        GHTool.Rotate(themeIcon.gameObject, Vector3.zero, Vector3.forward * -90f, 0.2f, 0f, LeanTweenType.linear);
        
        GHTool.FadeTo(whiteBlocker.gameObject, Color.clear, 0.3f, 0.2f);

        // 0.5 s covers the backdrop fade-out, which has 0.3 plus a 0.2 delay.
        yield return new WaitForSeconds(0.5f);
        
        GHTool.StopAnimation(themeBar.gameObject);
        GHTool.StopAnimation(whiteBlocker.gameObject);
        GHTool.StopAnimation(themeIcon.gameObject);
        GHTool.StopAnimation(themeIconFront.gameObject);
        GHTool.StopAnimation(themeText.gameObject);
        
        whiteBlocker.gameObject.SetActive(false);
        // The animation leaves the sprite clear, so its colour is set back to white for later use.
        whiteBlocker.color = Color.white;

        Resources.UnloadAsset(themeIcon.sprite);
    }

}
