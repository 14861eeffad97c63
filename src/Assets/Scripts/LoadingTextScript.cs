/*
 * Sets the loading label from a fixed translation table, without the localization doc. The
 * language comes from the same `current_language` preference that LocalizationModel.SetLanguage
 * writes, or from the system language when nothing is saved.
 */
using UnityEngine;

public class LoadingTextScript : MonoBehaviour {

	public TextMesh text;

	// Use this for initialization
	void Start () {
		string savedLanguage = PlayerPrefs.GetString("current_language", null);
		Language language = LocalizationModel.GetDefaultLanguage();
		if (!string.IsNullOrEmpty(savedLanguage)) {
			// The saved text is the enum name written by SetLanguage.
			language = GHTool.GetEnum<Language>(savedLanguage);
		}

		// Used for English and for any value without a case below.
		string strLoading = "LOADING...";
		switch (language) {
			case Language.ChineseSimp:strLoading = "装载...";break;
			case Language.ChineseTrad:strLoading = "裝載...";break;
			case Language.Danish:strLoading = "LÆSNING...";break;
			case Language.Dutch:strLoading = "LADEN...";break;
			case Language.English:strLoading = "LOADING...";break;
			case Language.French:strLoading = "CHARGEMENT...";break;
			case Language.German:strLoading = "LADEN...";break;
			case Language.Italian:strLoading = "CARICAMENTO...";break;
			case Language.Japanese:strLoading = "ローディング...";break;
			case Language.Korean:strLoading = "로드...";break;
			case Language.Norwegian:strLoading = "LASTING...";break;
			case Language.Portuguese:strLoading = "CARREGAMENTO...";break;
			case Language.Russian:strLoading = "ЗАГРУЗКА...";break;
			case Language.Spanish:strLoading = "CARGANDO...";break;
			case Language.Swedish:strLoading = "SPELET\nLASTNING...";break;
			case Language.Turkish:strLoading = "YÜKLENİYOR...";break;
		}
		text.text = strLoading;
	}
}
