using UnityEngine;
using TMPro;

/// <summary>
/// One lore book entry with a localized title, story and icon. After a 0.4-second delay it sizes
/// itself to the rendered story, records its start offset in the book's running scroll height, and
/// counts itself as loaded. The last entry then triggers ScrollToHelper. While it overlaps the
/// book's trigger during manual scrolling, it marks its own button as selected.
/// </summary>
public class LoreBookItemScript : MonoBehaviour 
{
    public TextMeshPro titleText;
    public TextMeshPro storyText;
    public UnityEngine.UI.LayoutElement layoutElementScript;
    public tk2dSprite icon;

    public LoreBookHelperButton helperButtonScript;

    /// <summary>
    /// Static, so it counts entries across every item, and the scroll-to-helper check uses the
    /// total.
    /// </summary>
    public static int helpersLoaded = 0;

    private LoreBookScript loreBookScript;

	public void Init(string title)
	{
		titleText.text = title;
	}

    public void Init(string title, string storyText, HelperID helperId, LoreBookHelperButton buttonScript, LoreBookScript bookScript, int evolvedLevel = 0, string buttonId = "")
    {
		layoutElementScript = gameObject.GetComponent<UnityEngine.UI.LayoutElement>();
        Singleton<LocalizationModel>.instance.SetFontAndText(titleText, LocalizationModel.currentLanguage, title);
        Singleton<LocalizationModel>.instance.SetFontAndText(this.storyText, LocalizationModel.currentLanguage, storyText);
		if (helperId != HelperID.None) {
			icon.SetSprite(helperId + "_" + evolvedLevel);
		} else {
			icon.SetSprite(buttonId);
		}
        helperButtonScript = buttonScript;
        loreBookScript = bookScript;
        
		// Deferred so the story text has a rendered height to measure.
		Invoke("SetTextPart2", 0.4f);
    }

    void SetTextPart2()
    {
    	// For example, a rendered height of 4.2 gives a min height of 5.2; the clamp keeps it at
    	// least 1.
    	layoutElementScript.minHeight = Mathf.Clamp(storyText.renderedHeight + 1, 1, 9999999f); 

        // Offsets depend on the order the delayed calls run. For example, heights 5 and 3 give
        // offsets 0 and 5.25, leaving a total of 8.5.
        helperButtonScript.lengthBeforeThisItem = loreBookScript.totalHeightOfScrollList;

        loreBookScript.totalHeightOfScrollList += layoutElementScript.minHeight + 0.25f;
        gameObject.GetComponent<BoxCollider>().size = new Vector3(9, layoutElementScript.minHeight, 3);

        helpersLoaded++;

        // Fires once the count reaches the number of unlocked helpers, unless the selected button
        // is SWORDMASTER.
        if (helpersLoaded >= Singleton<HelperModel>.instance.GetUnlockedHelpers().Count && loreBookScript.selectedButton.buttonId != "SWORDMASTER")
        {
            loreBookScript.ScrollToHelper();
        }
    }

    void OnTriggerStay(Collider other)
    {
    	LoreBookScript bookScript = other.gameObject.GetComponent<LoreBookScript>();
    	// Ignored during automatic scrolling and when the list is within 0.02 of the bottom.
    	if (bookScript != null && !bookScript.scrollToHelper && bookScript.scrollRect.verticalNormalizedPosition > 0.02f)
    	{
            bookScript.selectedButton = helperButtonScript;
            helperButtonScript.SetBorder();
		}
    }
}
