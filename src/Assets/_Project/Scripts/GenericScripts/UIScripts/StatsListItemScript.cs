/*
 * Row view for the stats panel. Every Init overload applies the current language's font to both
 * texts, sets the label, and formats the value by its type. The title-only overload leaves the
 * value text as the prefab has it. Doubles use the short number format, while ints and floats use
 * plain ToString.
 */
using UnityEngine;
using TMPro;

public class StatsListItemScript : MonoBehaviour {

    public TextMeshPro titleText;
    public TextMeshPro valueText;

    public void Init(string title)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        Singleton<LocalizationModel>.instance.SetFont(valueText);
        titleText.text = title;
    }

    public void Init(string title, string value)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        Singleton<LocalizationModel>.instance.SetFont(valueText);
        titleText.text = title;
        valueText.text = value;
    }

    public void Init(string title, int value)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        Singleton<LocalizationModel>.instance.SetFont(valueText);
        titleText.text = title;
        valueText.text = value.ToString();
    }

    /// <summary>
    /// Same short format the stats panel applies itself before passing strings, so either route
    /// shows identical text.
    /// </summary>
    public void Init(string title, double value)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        Singleton<LocalizationModel>.instance.SetFont(valueText);
        titleText.text = title;
        valueText.text = GHTool.ShowDoubleInShortString(value, true);
    }

    public void Init(string title, float value)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        Singleton<LocalizationModel>.instance.SetFont(valueText);
        titleText.text = title;
        valueText.text = value.ToString();
    }
}
