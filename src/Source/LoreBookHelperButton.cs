/*
 * A lore book icon button for a helper or a named entry. Clicking it plays a tap sound, moves the
 * shared border onto this icon and asks the lore book panel to scroll to this entry's story
 * offset. LoreBookItemScript sets that offset and calls SetBorder while scrolling.
 */
using UnityEngine;

public class LoreBookHelperButton : MonoBehaviour 
{
    public tk2dSprite mainIcon;
    public GameObject border;
    public HelperID helperId;
    public string buttonId;

    public tk2dUIItem helperButton;

    private LoreBookScript parentPanel;

    /// <summary>
    /// Scroll offset of this entry's story, assigned by LoreBookItemScript.SetTextPart2.
    /// </summary>
    public float lengthBeforeThisItem;

    void OnDestroy()
    {
        helperButton.OnClick -= HelperButtonHandler;
    }

    public void Initialize(LoreBookScript iPanel, HelperID iHelperId, GameObject borderObject, int evolvedLevel, string myButtonId = "")
    {
        // Helper icons use the sprite "<helperId>_<evolvedLevel>"; otherwise the button ID is the
        // sprite name and helperId is left unchanged.
        if (iHelperId != HelperID.None)
        {
            helperId = iHelperId;
            mainIcon.SetSprite(helperId + "_" + evolvedLevel);
        }
        else
        {
            buttonId = myButtonId;
            mainIcon.SetSprite(myButtonId);
        }

        parentPanel = iPanel;
        helperButton.enabled = true;
        helperButton.OnClick += HelperButtonHandler;
        // The click handler stays attached, but the tk2dUIItem ends disabled.
        helperButton.enabled = false;

        border = borderObject;
    }

    public void HelperButtonHandler()
    {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);

        // The border is one shared object, so reparenting it here moves it away from whichever
        // icon held it before.
        border.transform.parent = mainIcon.transform;
        border.transform.localPosition = Vector3.zero;

        border.transform.localScale = Vector3.one;

        parentPanel.ScrollToStory(lengthBeforeThisItem);
    }

    public void SetBorder()
    {
        border.transform.parent = mainIcon.transform;
        border.transform.localPosition = Vector3.zero;
        border.transform.localScale = Vector3.one;
    }
}
