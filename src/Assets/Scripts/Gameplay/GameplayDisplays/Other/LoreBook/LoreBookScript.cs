/*
 * Builds the story book panel: one grid of helper buttons in rows of ten and a matching scroll
 * list of story entries. Entry 0 is always the fixed story chapter; the rest come from the sorted
 * helper list and appear only when that helper is unlocked or its story is. Buttons call back into
 * ScrollToHelper or ScrollToStory, which set a target position; Update then animates the scroll
 * view toward it while user scrolling is blocked. InitPanel must run before Update, which reads
 * selectedButton and lastHelperButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoreBookScript : PanelScript {

    public Canvas canvas;
    public Transform scrollListParent;
    /// <summary>
    /// Index 0 is the story chapter and index i is helper i - 1; locked helpers leave null slots.
    /// </summary>
    private GameObject[] bookListObjects;

    private GameObject[] helperButtonObjects;
    private GameObject[] helperButtonRowObjects;
    public GameObject LoreBookItem;

    public ScrollRect scrollRect;
    public float totalHeightOfScrollList;

    public Canvas bottomCanvas;
    public Transform bottomScrollListParent;
    public GameObject HelperButtonRowPrefab;
    public GameObject HelperButtonPrefab;
    public GameObject helperButtonBorder;
    private List<HelperInfo> helperInfos;

    public LoreBookHelperButton selectedButton;
    /// <summary>
    /// The last button that was created, used to highlight it when the list reaches the bottom.
    /// </summary>
    LoreBookHelperButton lastHelperButton;

    public bool scrollToHelper;
    private float scrollTime = 0.75f;
    
    float scrolledTime = 0;
    float normalizedPositionToScrollFrom;
    /// <summary>
    /// Normalized vertical position, where 1 is the top of the list and 0 the bottom.
    /// </summary>
    float normalizedPositionToScrollTo;

    bool panelLoaded = false;

    void Awake()
    {
        base.Awake();

        // The panel is scaled uniformly according to the screen aspect.
        var scale = GHTool.ConvertBaseOnAspect(1f, 0.8f);
        transform.localScale = new Vector3(scale, scale, scale);
    }

    void Update()
    {
        if (scrollToHelper)
        {
            // Disabling the ScrollRect stops user dragging from fighting the animation.
            scrollRect.enabled = false;
            scrolledTime += Time.deltaTime;
            // The animation ends when within 0.001 of the target or after scrollTime + 0.25 = 1 s,
            // and then snaps exactly to the target.
            if (Mathf.Abs(scrollRect.verticalNormalizedPosition - normalizedPositionToScrollTo) < 0.001f || scrolledTime >= (scrollTime + 0.25f))
            {
                scrollToHelper = false;
                scrolledTime = 0;
                scrollRect.enabled = true;

                scrollRect.verticalNormalizedPosition = normalizedPositionToScrollTo;
            }
            else 
            {
                // The lerp factor grows as time runs out; with 0.25 s elapsed and a 0.016 s frame
                // the step is 0.016 / 0.5 = 0.032 of the remaining distance.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, normalizedPositionToScrollTo, Time.deltaTime / (scrollTime - scrolledTime));
            }
        }
        else
        {
            // Near the bottom the last entry may never reach the top of the view, so its button is
            // highlighted directly.
            if (scrollRect.verticalNormalizedPosition <= 0.02f && selectedButton.helperId != lastHelperButton.helperId)
            {
                lastHelperButton.SetBorder();
            }
        }
    }

    public void InitPanel(string selectedHelperId = "")
    {
        canvas.worldCamera = HUD.instance.HUDCamera;
        bottomCanvas.worldCamera = HUD.instance.HUDCamera;

        title.text = (LocalizationModel.GetLocalizedString("STORY"));

        // The static counter is reset before the items are created again.
        LoreBookItemScript.helpersLoaded = 0;

        helperInfos = HelperModel.instance.GetAllHelperInfosSorted();

        bookListObjects = new GameObject[helperInfos.Count + 1];
        helperButtonObjects = new GameObject[helperInfos.Count + 1];
        // (Count + 1) / 10 is integer division, so 25 helpers give 26 entries and 2 + 1 = 3 rows;
        // the loop adds rows only after ten shown buttons.
        helperButtonRowObjects = new GameObject[Mathf.FloorToInt((helperInfos.Count + 1) / 10) + 1];

        int helpersCount = helperInfos.Count;

        int orangHelperCount = 0;

        int currentRow = 0;
        int itemPerRow = 10;

        helperButtonRowObjects[currentRow] = Instantiate(HelperButtonRowPrefab, bottomScrollListParent.position,  Quaternion.identity, bottomScrollListParent.transform);
        var itemParent = helperButtonRowObjects[currentRow].transform.GetChild(0);

        LoreBookScript loreBook = gameObject.GetComponent<LoreBookScript>();

        for (int i = 0; i < helperInfos.Count + 1; i++)
        {
            // Only shown buttons increase the counter, so a new row is opened once ten buttons are
            // placed, at the start of the next entry.
            if (orangHelperCount >= itemPerRow)
            {
                currentRow++;
                helperButtonRowObjects[currentRow] = Instantiate(HelperButtonRowPrefab, bottomScrollListParent.position,  Quaternion.identity, bottomScrollListParent.transform);
                itemParent = helperButtonRowObjects[currentRow].transform.GetChild(0);

                orangHelperCount = 0;
            }

            int j = i - 1;

            string helperStoryKey = string.Empty;
            HelperID helperID = HelperID.None;

            if (i == 0)
            {
                helperStoryKey = "SWORDMASTER";    
            } else
            {
                helperID = helperInfos[j].ID;
            }
            
            // For i = 0 the first test is true and the rest are skipped, so helperInfos[-1] is
            // never read.
            if (((helperStoryKey != string.Empty && i == 0) || (HelperModel.instance.helperStoryUnlocked != null && HelperModel.instance.helperStoryUnlocked.Contains(helperID)) || helperInfos[j].isUnlocked))
            {
                helperButtonObjects[i] = Instantiate(HelperButtonPrefab, itemParent.position,  Quaternion.identity, itemParent);
                
                LoreBookHelperButton button = helperButtonObjects[i].GetComponent<LoreBookHelperButton>();
                // For the story entry the clamp turns index -1 into 0, so the first helper's
                // evolved level is passed along.
                button.Initialize(loreBook, helperID, helperButtonBorder, helperInfos[Mathf.Clamp(j, 0, 99999)].evolvedLevel, helperStoryKey);

                bookListObjects[i] = Instantiate(LoreBookItem, scrollListParent.position,  Quaternion.identity, scrollListParent.transform);
                
                string name;
                string storyDescription;

                // An empty story key marks a normal helper; the localization keys are built from
                // the helper ID.
                if (helperStoryKey == string.Empty)
                {
                    //normal helpers

                    name = GHTool.Format("HELPERNAME_" + helperID.ToString());
                    storyDescription = GHTool.Format("HELPER_LONGDESC_" + helperID.ToString());
                } else
                {
                    //story 
                    name = GHTool.Format(helperStoryKey);
                    storyDescription = GHTool.Format("STORY_" + helperStoryKey);  
                }

                bookListObjects[i].GetComponent<LoreBookItemScript>().Init(name, storyDescription, helperID, button, loreBook, helperInfos[Mathf.Clamp(j, 0, 99999)].evolvedLevel, helperStoryKey);

                button.mainIcon.color = GHTool.getColorWithAlpha(button.mainIcon.color, 1f);
                button.helperButton.enabled = true;

                lastHelperButton = button;

                // The story entry has helperID None, so a matching ID selects a helper button and
                // any later match replaces an earlier one.
                if (GHTool.GetEnumString(helperID) == selectedHelperId)
                {
                    selectedButton = button;
                }

                orangHelperCount++;
            }

            // Entry 0 is always created, so when no ID matches, the story button becomes the
            // selection after the first pass.
            if (selectedButton == null)
                selectedButton = helperButtonObjects[0].GetComponent<LoreBookHelperButton>();
        }
    }

    public void ScrollToHelper()
    {
        ScrollToStory(selectedButton.lengthBeforeThisItem);
        selectedButton.SetBorder();
    }

    public void ScrollToStory(float sizeBeforeItem)
    {
        normalizedPositionToScrollFrom = scrollRect.verticalNormalizedPosition;
        // Maps the height above an item onto the normalized range; with a total of 1010 and 250
        // above, the target is 1 - 250 / 1000 = 0.75, clamped to 0–1.
        normalizedPositionToScrollTo = Mathf.Clamp(1 - (sizeBeforeItem / ( totalHeightOfScrollList - 10f)), 0f, 1f);
            
        scrollToHelper = true;
    }

    
}
