/*
 * Writes the localized "NEW" label whenever the language changes. For English it also resets the
 * text scale to one; every other listed language keeps whatever scale it already has.
 */
using UnityEngine;

public class NewIconFormatScript : MonoBehaviour {
    public tk2dTextMesh text;

    void Awake() {
        // The text is set only by the language event. Subscribing here and unsubscribing in
        // OnDestroy ties the listener to this object's lifetime.
        LocalizationModel.instance.LanguageChangedDelegate += SetLanguage;
    }

    void OnDestroy() { 
        LocalizationModel.instance.LanguageChangedDelegate -= SetLanguage;
    }

    void SetLanguage(Language l) {
        text.text = LocalizationModel.GetLocalizedString("NEW");

        // Every case other than English is empty. Sizing for another language means filling in its
        // case.
        switch (l) {
            case Language.English: 
                text.scale = Vector3.one;
                break;
            case Language.ChineseTrad:
                break;
            case Language.ChineseSimp: 
                break;
            case Language.Japanese:
                break;
            case Language.Korean:
                break;
            case Language.Danish:
                break;
            case Language.Dutch:
                break;
            case Language.French:
                break;
            case Language.German:
                break;
            case Language.Italian:
                break;
            case Language.Norwegian:
                break;
            case Language.Russian:
                break;
            case Language.Spanish:
                break;
            case Language.Swedish:
                break;
            case Language.Turkish:
                break;
            case Language.Portuguese:
                break;
        }
    }
}
