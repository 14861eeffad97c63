/*
 * Shows the translation of stringID on a TextMeshPro and/or a UI Text found on the same object. It
 * applies the current language in Start and again whenever LocalizationModel reports a language
 * change. Only TextMeshPro holders subscribe to that event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using TMPro;

public class LocalizedText : MonoBehaviour {

    public TextMeshPro targetText;
    public Text uiText;
    public string stringID;

    void Awake()
    {
        if (targetText == null)
        {
            targetText = GetComponent<TextMeshPro>();
        }
        if (uiText == null)
        {
            uiText = GetComponent<Text>();
        }

		if (targetText != null) {
			// UI-Text-only objects do not subscribe, so they update only in Start or through
			// SetStringID.
			Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
		}
    }

    void OnDestroy()
    {
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
    }

    void Start()
    {
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    void UpdateLanguage(Language language)
    {
        // The text always comes from the current language; the language argument only chooses the
        // TextMeshPro font.
        StringBuilder str = new StringBuilder(LocalizationModel.GetLocalizedString(stringID));
        if (targetText != null)
        {
            Singleton<LocalizationModel>.instance.SetFont(targetText, language);
            targetText.text = str.ToString();
        }
        if (uiText != null)
        {
            uiText.text = str.ToString();
        }
    }

	/// <summary>
	/// Changing the ID alone does not redraw; pass true to refresh at once.
	/// </summary>
	public void SetStringID(string s, bool needToUpdateLanguage = false) {
		stringID = s;
		if (needToUpdateLanguage) UpdateLanguage (LocalizationModel.currentLanguage);
	}
}
