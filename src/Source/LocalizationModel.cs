/*
 * Loads translations from the LocalizationInfo doc, with LocalizationUpdateInfo rows overriding
 * them, into a static table of string ID to per-language text. It resolves IDs for the current
 * language, falling back to the ID itself. It also tracks and persists the current language,
 * raising LanguageChangedDelegate on changes once the game is loaded. It assigns each TextMeshPro
 * text a per-language font and line spacing, and caches tk2d fonts for lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public enum Language
{
    English,
    ChineseSimp,
    ChineseTrad,
    Japanese,
    Korean,
    Danish,
    Dutch,
    French,
    German,
    Italian,
    Norwegian,
    Portuguese,
    Russian,
    Spanish,
    Swedish,
    Turkish,
    /// <summary>
    /// Marks the count of languages and is not a language itself; CycleLanguage wraps before
    /// reaching it.
    /// </summary>
    MaxLanguageSize
}

public class LocalizationModel : Singleton<LocalizationModel>, ISavable<ISavableGlobal>, IServerSave
{
	/// <summary>
	/// Static, so the static GetLocalizedString works without the singleton instance; Awake
	/// rebuilds it.
	/// </summary>
	private static Dictionary<string, Dictionary<Language, string>> localizations = new Dictionary<string, Dictionary<Language, string>>();
    /// <summary>
    /// Counts every enum value, including MaxLanguageSize, so 17; it is only used as a dictionary
    /// capacity.
    /// </summary>
    private static int NUM_OF_LANGUAGES = Enum.GetValues(typeof(Language)).Length;

    public static Language currentLanguage { get; private set; }

    public TMPro.TMP_FontAsset fontDefault;
    public tk2dFontData fontTitanOrange;
    public tk2dFontData fontTitanRed;
    public tk2dFontData fontTitanWhite;
    public tk2dFontData fontRedOutline;
    public tk2dFontData fontStageRed;
    public tk2dFontData fontStagePurple;
    public tk2dFontData fontStageGreen;
    public tk2dFontData fontStageBlue;
    public tk2dFontData fontBattle;
    public tk2dFontData fontBigBoss;
    public tk2dFontData fontMiniBoss;

    /// <summary>
    /// Cache of TextMeshPro fonts. SetFont fills missing entries from Resources on first use.
    /// </summary>
    private Dictionary<GHFont, TMPro.TMP_FontAsset> fontDict = new Dictionary<GHFont, TMPro.TMP_FontAsset>(GHComparers.GHFontComparer);
    private Dictionary<GHtk2dFont, tk2dFontData> fontTK2D_Dict = new Dictionary<GHtk2dFont, tk2dFontData>(GHComparers.GHtk2dFontComparer);

    /// <summary>
    /// Raised by SetLanguage only after GameController.isGameLoaded; LocalizedText subscribes to
    /// it.
    /// </summary>
    public System.Action<Language> LanguageChangedDelegate;

    void Awake()
    {
        // Runs before the font tables are filled. The info docs must already be available when
        // this object wakes, or no strings load.
        ParseLocalizationInfoDoc();
        fontDict[GHFont.OpenSans] = fontDefault;
        fontTK2D_Dict[GHtk2dFont.TitanOrange] = fontTitanOrange;
        fontTK2D_Dict[GHtk2dFont.TitanRed] = fontTitanRed;
        fontTK2D_Dict[GHtk2dFont.TitanWhite] = fontTitanWhite;
        fontTK2D_Dict[GHtk2dFont.RedOutline] = fontRedOutline;
        fontTK2D_Dict[GHtk2dFont.StageRed] = fontStageRed;
        fontTK2D_Dict[GHtk2dFont.StagePurple] = fontStagePurple;
        fontTK2D_Dict[GHtk2dFont.StageGreen] = fontStageGreen;
        fontTK2D_Dict[GHtk2dFont.StageBlue] = fontStageBlue;
        fontTK2D_Dict[GHtk2dFont.Battle] = fontBattle;
        fontTK2D_Dict[GHtk2dFont.BigBoss] = fontBigBoss;
        fontTK2D_Dict[GHtk2dFont.MiniBoss] = fontMiniBoss;
    }

    #region ISavaable
    public void SaveToSaveDict(SaveDict<ISavableGlobal> writeToThis)
    {
        // The same key is used locally and on the server, so both paths go through
        // LoadFromSaveDict.
        writeToThis["currentLanguage"] = currentLanguage;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> readFromThis)
    {
        // Without a saved value, the device's system language is used. Going through SetLanguage
        // also writes PlayerPrefs and may raise the change event.
        SetLanguage(readFromThis.GetValueOrDefault("currentLanguage", GetDefaultLanguage()));
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        saveDict["currentLanguage"] = currentLanguage;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // Wraps the raw server dictionary so the local load path can be reused.
        SaveDict<ISavableGlobal> readFromThis = new SaveDict<ISavableGlobal>(saveDict);
        LoadFromSaveDict(readFromThis);
    }

    public void SyncToServer(Dictionary<string, object> saveDict) { }

    #endregion

    public void SetFont(TMPro.TextMeshPro tmpText)
    {
		Language language = currentLanguage;
		SetFont(tmpText, language);
	}

    public void SetFont(TMPro.TextMeshPro tmpText, Language iLanguage)
    {
        if (tmpText == null)
            return;

        // English, Dutch and any other language not matched below keep this font and a spacing of
        // -17.
        GHFont targetFont = GHFont.OpenSans;
		tmpText.lineSpacing = -17.0f;
        if (iLanguage == Language.ChineseSimp || iLanguage == Language.ChineseTrad || iLanguage == Language.Japanese)
        {
			// Font : (Use On PC) Ya Eye
			targetFont = GHFont.Yuanti;
			tmpText.lineSpacing = -10.0f;
        }
        else if (iLanguage == Language.Korean)
		{
			// Font : Adobe Gothic Std
			targetFont = GHFont.KoreanAdobeGothic;
			tmpText.lineSpacing = -22.0f;
		}
		else if (iLanguage == Language.Russian || iLanguage == Language.Norwegian || iLanguage == Language.Danish ||
				iLanguage == Language.French || iLanguage == Language.German || iLanguage == Language.Portuguese ||
				iLanguage == Language.Spanish || iLanguage == Language.Turkish || iLanguage == Language.Italian ||
				iLanguage == Language.Swedish)
        {
			// Font : (Mobile) RobotoCondensedArialBlack
			targetFont = GHFont.RoWArialBlack;
			tmpText.lineSpacing = -13.0f;
		}

        TMPro.TMP_FontAsset targetTmpFont;
        // A font not set in Awake is loaded once from "Font/<enum name>" and then served from the
        // cache.
        if (fontDict.ContainsKey(targetFont))
        {
            targetTmpFont = fontDict[targetFont];
        }
        else
        {
            targetTmpFont = Resources.Load<TMPro.TMP_FontAsset>("Font/" + targetFont.ToString());
            fontDict.Add(targetFont, targetTmpFont);
        }

        // The font is only reassigned when it differs.
        if (tmpText.font != targetTmpFont)
        {
            tmpText.font = targetTmpFont;
        }
    }

    public void SetFontAndText(TMPro.TextMeshPro tmpText, string text)
    {
        SetFontAndText(tmpText, currentLanguage, text);
    }

    public void SetFontAndText(TMPro.TextMeshPro tmpText, Language iLanguage, string text)
    {
        if (tmpText == null)
            return;

        SetFont(tmpText, iLanguage);
        // The text is treated as a string ID and resolved for the current language, not for
        // iLanguage; an unknown ID is shown as given.
        tmpText.text = GetLocalizedString(text);
    }

    private void ParseLocalizationInfoDoc()
    {
        // Replacing the table means a re-parse drops every earlier entry, including update rows,
        // until ParseUpdateLocalizationInfoDoc runs again below.
        localizations = new Dictionary<string, Dictionary<Language, string>>(3000);
        InfoDoc doc = InfoDocs.GetInfoDoc("LocalizationInfo");
        if (doc != null)
        {
            string stringID;
            for (int i = 0; i < doc.GetRowCount(); ++i)
            {
                // Rows without a StringID cell are skipped.
                if (!doc.TryGetCell(i, "StringID", out stringID, false))
                    continue;

                // Every row gets an entry for each of the 16 real languages, so lookups by any of
                // them find a key.
                Dictionary<Language, string> localizationDoc = new Dictionary<Language, string>(NUM_OF_LANGUAGES, GHComparers.LanguageComparer);
                localizationDoc.Add(Language.English, doc.GetCellString(i, "English"));
                localizationDoc.Add(Language.ChineseTrad, doc.GetCellString(i, "ChineseTrad"));
                localizationDoc.Add(Language.ChineseSimp, doc.GetCellString(i, "ChineseSimp"));
                localizationDoc.Add(Language.Japanese, doc.GetCellString(i, "Japanese"));
                localizationDoc.Add(Language.Korean, doc.GetCellString(i, "Korean"));
                localizationDoc.Add(Language.Danish, doc.GetCellString(i, "Danish"));
                localizationDoc.Add(Language.Dutch, doc.GetCellString(i, "Dutch"));
                localizationDoc.Add(Language.French, doc.GetCellString(i, "French"));
                localizationDoc.Add(Language.German, doc.GetCellString(i, "German"));
                localizationDoc.Add(Language.Italian, doc.GetCellString(i, "Italian"));
                localizationDoc.Add(Language.Norwegian, doc.GetCellString(i, "Norwegian"));
                localizationDoc.Add(Language.Russian, doc.GetCellString(i, "Russian"));
                localizationDoc.Add(Language.Spanish, doc.GetCellString(i, "Spanish"));
                localizationDoc.Add(Language.Swedish, doc.GetCellString(i, "Swedish"));
                localizationDoc.Add(Language.Turkish, doc.GetCellString(i, "Turkish"));
                localizationDoc.Add(Language.Portuguese, doc.GetCellString(i, "Portuguese"));

                // For a duplicated ID the later row wins; test mode logs it.
                if (localizations.ContainsKey(stringID))
                {
                    if (GameModel.isTestMode)
                    {
                        GHDebug.LogError("Duplicated Localization Key:" + stringID);
                    }
                    // Guard for Duplicated Key
                    localizations[stringID] = localizationDoc;
                }
                else
                    localizations.Add(stringID, localizationDoc);

                // In test mode, this flags rows that contain this literal text under an ID other
                // than LOADING.
                if (GameModel.isTestMode && localizationDoc.ContainsValue("Loading...") && !stringID.Equals("LOADING"))
                {
                    GHDebug.LogError("Fix " + stringID + " in the LocalizationInfo.cvs.\n" + MiniJSON.Json.Serialize(localizationDoc));
                }
            }
            // Only runs when the base doc exists, so update rows are never applied on their own
            // from here.
            ParseUpdateLocalizationInfoDoc();
        }
    }

    /// <summary>
    /// Replaces whole per-language entries for the IDs it lists and adds new IDs; other entries
    /// stay as they are.
    /// </summary>
    public void ParseUpdateLocalizationInfoDoc()
    {
        if (localizations == null)
        {
            localizations = new Dictionary<string, Dictionary<Language, string>>(3000);
        }
        InfoDoc doc = InfoDocs.GetInfoDoc("LocalizationUpdateInfo");
        if (doc != null)
        {
            string stringID;
            for (int i = 0; i < doc.GetRowCount(); ++i)
            {
                if (!doc.TryGetCell(i, "StringID", out stringID, false))
                    continue;

                Dictionary<Language, string> localizationDoc = new Dictionary<Language, string>(NUM_OF_LANGUAGES, GHComparers.LanguageComparer);
                localizationDoc.Add(Language.English, doc.GetCellString(i, "English"));
                localizationDoc.Add(Language.ChineseTrad, doc.GetCellString(i, "ChineseTrad"));
                localizationDoc.Add(Language.ChineseSimp, doc.GetCellString(i, "ChineseSimp"));
                localizationDoc.Add(Language.Japanese, doc.GetCellString(i, "Japanese"));
                localizationDoc.Add(Language.Korean, doc.GetCellString(i, "Korean"));
                localizationDoc.Add(Language.Danish, doc.GetCellString(i, "Danish"));
                localizationDoc.Add(Language.Dutch, doc.GetCellString(i, "Dutch"));
                localizationDoc.Add(Language.French, doc.GetCellString(i, "French"));
                localizationDoc.Add(Language.German, doc.GetCellString(i, "German"));
                localizationDoc.Add(Language.Italian, doc.GetCellString(i, "Italian"));
                localizationDoc.Add(Language.Norwegian, doc.GetCellString(i, "Norwegian"));
                localizationDoc.Add(Language.Russian, doc.GetCellString(i, "Russian"));
                localizationDoc.Add(Language.Spanish, doc.GetCellString(i, "Spanish"));
                localizationDoc.Add(Language.Swedish, doc.GetCellString(i, "Swedish"));
                localizationDoc.Add(Language.Turkish, doc.GetCellString(i, "Turkish"));
                localizationDoc.Add(Language.Portuguese, doc.GetCellString(i, "Portuguese"));

                if (localizations.ContainsKey(stringID))
                    localizations[stringID] = localizationDoc;
                else
                    localizations.Add(stringID, localizationDoc);
            }
        }
    }

	/// <summary>
	/// Maps Unity's system language to a Language. Generic Chinese becomes ChineseTrad, and any
	/// value not listed becomes English.
	/// </summary>
	public static Language GetDefaultLanguage() 
	{
		SystemLanguage systemLang = Application.systemLanguage;
		Language toBeSet = Language.English;
		                                                                       
		switch (systemLang) {
			case SystemLanguage.Chinese:        toBeSet = Language.ChineseTrad; break;	
			case SystemLanguage.Japanese:       toBeSet = Language.Japanese; break;
			case SystemLanguage.Korean:         toBeSet = Language.Korean; break;
			case SystemLanguage.Danish:         toBeSet = Language.Danish; break;
            case SystemLanguage.Dutch:          toBeSet = Language.Dutch; break;
			case SystemLanguage.French:         toBeSet = Language.French; break;
			case SystemLanguage.German:         toBeSet = Language.German; break;
			case SystemLanguage.Italian:        toBeSet = Language.Italian; break;
			case SystemLanguage.Norwegian:      toBeSet = Language.Norwegian; break;
			case SystemLanguage.Russian:        toBeSet = Language.Russian; break;
			case SystemLanguage.Spanish:        toBeSet = Language.Spanish; break;
			case SystemLanguage.Swedish:        toBeSet = Language.Swedish; break;
			case SystemLanguage.Turkish:        toBeSet = Language.Turkish; break;
			case SystemLanguage.Portuguese:     toBeSet = Language.Portuguese; break;	
		}	
		return toBeSet;
	}
	
    public void SetLanguage(Language iLanguage)
    {
        currentLanguage = iLanguage;
        // Stored as the enum name under `current_language`, which LoadingTextScript reads at
        // startup.
        PlayerPrefs.SetString("current_language", GHTool.GetEnumString(iLanguage));
        PlayerPrefs.Save();
        // Before the game is loaded, the language and preference change but no listener is told.
        if (LanguageChangedDelegate != null && GameController.isGameLoaded)
            LanguageChangedDelegate(currentLanguage);
    }

    public static string GetLocalizedString(string iStringID)
    {
        // A missing ID returns the ID itself, so untranslated keys appear as raw text.
        if (localizations.ContainsKey(iStringID))
            return localizations[iStringID][currentLanguage];
        else
            return iStringID;
    }

    public string GetLocalizedString(string iStringID, Language iLanguage)
    {
        if (localizations.ContainsKey(iStringID))
            return localizations[iStringID][iLanguage];
        else
            return iStringID;
    }

    /// <summary>
    /// Steps to the next enum value and wraps. For example, Turkish (15) becomes 16, which is past
    /// MaxLanguageSize - 1 = 15, so it goes back to English (0).
    /// </summary>
    public void CycleLanguage()
    {
        int languageIndex = (int)(currentLanguage);
        languageIndex++;
		if (languageIndex > (int)Language.MaxLanguageSize-1)
            languageIndex = 0;
        currentLanguage = (Language)languageIndex;
        SetLanguage(currentLanguage);
        GHDebug.Log("New Language:" + currentLanguage);
    }

    /// <summary>
    /// A font missing from the table logs an error, is loaded from
    /// "Font/tk2dFont/Font&lt;name&gt;data", and is cached for later calls.
    /// </summary>
    public tk2dFontData GetTk2dFontData(GHtk2dFont font)
    {
        if (!fontTK2D_Dict.ContainsKey(font))
        {
            GHDebug.LogError("font:Font/tk2dFont/Font" + font.ToString());
            fontTK2D_Dict[font] = Resources.Load<tk2dFontData>("Font/tk2dFont/Font" + font.ToString() + "data");
        }
        return fontTK2D_Dict[font];
    }
}
