using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Texts that pop up at a position (damage, gold, "x3"), rise and fade out; their objects are reused.
/// </summary>
public class FadingTextQueue : MonoBehaviour
{
    static FadingTextQueue _instance;
    static FadingTextQueue instance {
        get {
            if (_instance == null) {
                _instance = InstanceController.GetInstance(typeof(FadingTextQueue)) as FadingTextQueue;
            }
            return _instance;
        }
    }

    private static float DEFAULT_POP_TIME = 0.25f;
    private static float DEFAULT_LIFE_TIME = 3f;
    private static float RISE_DISTANCE = 1.5f;
    private static Vector3 MONSTER_TEXT_POSITION = new Vector3(0f, 2f, -29.1f);

    private Stack<tk2dTextMesh> freeTexts = new Stack<tk2dTextMesh>();

    /// <summary>
    /// Shows a number: it grows to iScale in iPopTime seconds, then rises and fades out in iLifeTime seconds.
    /// </summary>
    public static void ShowText(double iValue, Vector3 iPosition, GHtk2dFont iFont, Color iColor, float iScale, float iPopTime, float iLifeTime)
    {
        instance.Show(GHTool.ShowDoubleInShortString(iValue), iPosition, iFont, iColor, iScale, iPopTime, iLifeTime);
    }

    public static void ShowText(string iText, Vector3 iPosition, GHtk2dFont iFont, float iScale)
    {
        instance.Show(iText, iPosition, iFont, Color.white, iScale, DEFAULT_POP_TIME, DEFAULT_LIFE_TIME);
    }

    /// <summary>
    /// The number of monsters of a family killed at once.
    /// </summary>
    public static void ShowFamilyCountText(int iMonsterCount)
    {
        instance.Show("x" + iMonsterCount, MONSTER_TEXT_POSITION, GHtk2dFont.TitanOrange, Color.white, 1.7f, DEFAULT_POP_TIME, DEFAULT_LIFE_TIME);
    }

    /// <summary>
    /// The number of monsters killed by one blow with splash damage.
    /// </summary>
    public static void ShowMultiMonsterText(int iKillCount)
    {
        instance.Show("x" + iKillCount, MONSTER_TEXT_POSITION, GHtk2dFont.TitanRed, Color.white, 1.7f, DEFAULT_POP_TIME, DEFAULT_LIFE_TIME);
    }

    private void Show(string iText, Vector3 iPosition, GHtk2dFont iFont, Color iColor, float iScale, float iPopTime, float iLifeTime)
    {
        tk2dTextMesh textMesh = null;
        while (textMesh == null && freeTexts.Count > 0)
        {
            textMesh = freeTexts.Pop();
        }

        if (textMesh == null)
        {
            GameObject textGO = new GameObject("FadingText");
            textGO.transform.SetParent(transform, false);
            textMesh = textGO.AddComponent<tk2dTextMesh>();
        }

        textMesh.gameObject.SetActive(true);
        textMesh.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(iFont);
        textMesh.text = iText;
        textMesh.color = iColor;
        textMesh.transform.position = iPosition;
        textMesh.transform.localScale = Vector3.zero;

        StartCoroutine(Animate(textMesh, iColor, iScale, iPopTime, iLifeTime));
    }

    private IEnumerator Animate(tk2dTextMesh iTextMesh, Color iColor, float iScale, float iPopTime, float iLifeTime)
    {
        float time = 0;
        while (time < iPopTime)
        {
            time += Time.deltaTime;
            iTextMesh.transform.localScale = Vector3.one * iScale * Mathf.Clamp01(time / iPopTime);
            yield return null;
        }
        iTextMesh.transform.localScale = Vector3.one * iScale;

        Vector3 startPosition = iTextMesh.transform.position;
        Color clear = new Color(iColor.r, iColor.g, iColor.b, 0f);
        time = 0;
        while (time < iLifeTime)
        {
            time += Time.deltaTime;
            float frac = Mathf.Clamp01(time / iLifeTime);
            iTextMesh.transform.position = startPosition + Vector3.up * RISE_DISTANCE * frac;
            iTextMesh.color = Color.Lerp(iColor, clear, frac);
            yield return null;
        }

        iTextMesh.gameObject.SetActive(false);
        freeTexts.Push(iTextMesh);
    }
}
