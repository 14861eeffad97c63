/*
 * A panel of language buttons. Tapping one plays a sound, switches the language and closes the
 * panel, and UpdateSelectedLanguageUI marks the current choice.
 */
using TMPro;
using UnityEngine;

public class LanguageSelectPanelScript : PanelScript {

	public LanguageButtonUIItem[] buttons;
	public GameObject checkmark;
	public TextMeshPro languageTitleText;

	protected override void Awake() {
		base.Awake();

		for (int i = 0; i < buttons.Length; i++) {
			// Copied into a per-iteration local so each click handler keeps its own button's
			// language.
			var language = buttons[i].language;

			buttons[i].OnClick += () => {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
				SetLanguage(language);
			};
		}
	}

	void SetLanguage(Language language) {
		Singleton<LocalizationModel>.instance.SetLanguage(language);
		DestroyPanel();
	}

	/// <summary>
	/// Only the first button matching the current language is recolored; the checkmark moves to its
	/// height and keeps its own x and z.
	/// </summary>
	public void UpdateSelectedLanguageUI() {
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i].language == LocalizationModel.currentLanguage) {
				buttons[i].background.color = new Color(0.23f, 0.23f, 0.3f);
				var toPosition = new Vector3(checkmark.transform.localPosition.x, buttons[i].transform.localPosition.y, checkmark.transform.localPosition.z);
				checkmark.MoveToLocal(toPosition);
				break;
			}
		}
	}
}
