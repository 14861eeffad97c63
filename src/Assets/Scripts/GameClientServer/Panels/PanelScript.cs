/*
 * Base behaviour for popup panels. Awake wires whichever of the yes, no and close buttons are
 * assigned to their handlers and subscribes to language changes. When enabled, it also plays a
 * scale-up tween and a dark-screen fade that end in loadComplete. Each button handler does the
 * same three things in order: an optional click sound, optional self-destruction governed by the
 * behaviour flags, then the caller-supplied delegate with this panel as argument. Text setters
 * route through LocalizationModel so fonts match the current language. The closability flags can
 * be cleared permanently or for a timed window after which they are restored.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Sets up all base panel functionality
/// </summary>
public class PanelScript : MonoBehaviour
{
    /// <summary>
    /// Root whose scale is tweened on open; it must be assigned whenever playAwakeAnimation is
    /// true, because Awake dereferences it.
    /// </summary>
    public GameObject panelGO;
    
    // --- Items
    public tk2dUIItem yesButton;
    public tk2dUIItem noButton;
    public tk2dUIItem smallCloseButton;
    public tk2dUIItem bigCloseButton;
    
    // Texts
    public TextMeshPro title;
    public TextMeshPro description;
    public TextMeshPro yesButtonText;
    public TextMeshPro noButtonText;
    
    public tk2dSprite darkScreen;

    // --- Behaviour
    public bool playAwakeAnimation = true;
    public bool limitPanelHeightToScreen = true;
    public bool playClickSound = true;
    public bool pressButtonDestroyPanel = true; // does pressing on yes/no button destroy panel?
    /// <summary>
    /// Only the big close button reads this; when false, that button neither plays the click sound
    /// nor destroys the panel, but closeButtonDelegate still runs.
    /// </summary>
    public bool bigCloseButtonNeedToDestroyPanel = true;
    /// <summary>
    /// Checked in OnDestroy, where Resources.UnloadUnusedAssets frees assets that are no longer
    /// referenced once the panel is gone.
    /// </summary>
    public bool unloadAssetOnClose = false;
    /// <summary>
    /// Callbacks receive the panel itself, so one handler can serve several panels; each is
    /// optional and skipped when null.
    /// </summary>
    public System.Action<PanelScript> yesButtonDelegate;
    public System.Action<PanelScript> noButtonDelegate;
    public System.Action<PanelScript> closeButtonDelegate;

    protected virtual void Awake()
    {
        // Buttons left unassigned in the inspector are skipped, so a panel may offer any subset of
        // them.
        if (yesButton != null)
        {
            yesButton.OnClick += YesButtonHandler;
        }

        if (noButton != null)
        {
            noButton.OnClick += NoButtonHandler;
        }

        if (smallCloseButton != null)
        {
            smallCloseButton.OnClick += SmallCloseButtonHandler;
        }

        if (bigCloseButton != null)
        {
            bigCloseButton.OnClick += BigCloseButtonHandler;
        }

        LocalizationModel.instance.LanguageChangedDelegate += UpdateLanguage;
        
        // The panel starts at half size and springs to full size in 0.2 seconds, and the tween
        // then calls loadComplete; the dark screen fades in over the same time, from transparent
        // to whatever color it was authored with.
        if (playAwakeAnimation == true)
        {
            panelGO.transform.localScale = Vector3.one * 0.5f;
            System.Action openCompleteDel = loadComplete;
            GHTool.ScaleTo(panelGO, Vector3.one, 0.2f, 0, LeanTweenType.easeSpring, null, openCompleteDel);
            
            if(darkScreen)
            {
                GHTool.Fade(darkScreen.gameObject, Color.clear, darkScreen.color, 0.2f);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // Unsubscribing keeps LocalizationModel from calling UpdateLanguage on a destroyed panel.
        LocalizationModel.instance.LanguageChangedDelegate -= UpdateLanguage;
        
        if (unloadAssetOnClose == true)
        {
            Resources.UnloadUnusedAssets();
        }
    }
    
    /// <summary>
    /// Only swaps fonts for the new language; the texts themselves are left as they were set.
    /// </summary>
    public virtual void UpdateLanguage(Language language)
    {
        LocalizationModel.instance.SetFont(title, language);
        LocalizationModel.instance.SetFont(description, language);
        LocalizationModel.instance.SetFont(yesButtonText, language);
        LocalizationModel.instance.SetFont(noButtonText, language);
    }

    // Button actions
    protected virtual void YesButtonHandler()
    {
        if (playClickSound == true && AudioController.instance != null)
        {
            AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }

        // Unity's Destroy is deferred until the end of the frame, so the delegate below still
        // receives a live panel even though destruction was requested first.
        if (pressButtonDestroyPanel == true)
        {
            DestroyPanel();
        }

        if (yesButtonDelegate != null)
        {
            yesButtonDelegate(this);
        }
    }

    protected virtual void NoButtonHandler()
    {
        if (playClickSound == true && AudioController.instance != null)
        {
            AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }

        if (pressButtonDestroyPanel == true)
        {
            DestroyPanel();
        }

        if (noButtonDelegate != null)
        {
            noButtonDelegate(this);
        }
    }
    
    protected virtual void SmallCloseButtonHandler()
    {
        if (playClickSound == true && AudioController.instance != null)
        {
            AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }

        // Unlike the other buttons, the small close button destroys the panel regardless of the
        // behaviour flags.
        DestroyPanel();

        if (closeButtonDelegate != null)
        {
            closeButtonDelegate(this);
        }
    }

    protected virtual void BigCloseButtonHandler()
    {
        // The sound is tied to bigCloseButtonNeedToDestroyPanel as well, so a big close button
        // that only forwards to the delegate stays silent.
        if (playClickSound == true && bigCloseButtonNeedToDestroyPanel == true && AudioController.instance != null)
        {
            AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }

        if (bigCloseButtonNeedToDestroyPanel == true)
        {
            DestroyPanel();
        }

        if (closeButtonDelegate != null)
        {
            closeButtonDelegate(this);
        }
    }
    
    /// <summary>
    /// Shrinks a panel taller than the HUD camera view so it fits, comparing the camera's
    /// orthographicSize (half the visible height) with the collider's world-space half height.
    /// Example: orthographicSize 5 and extents.y 8 give a uniform scale of 5 / 8 = 0.625. The
    /// result is assigned rather than multiplied into the current scale, and panels that already
    /// fit keep their scale.
    /// </summary>
    public virtual void AutoResizePanel()
    {
        if (limitPanelHeightToScreen == true)
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
            {
                Camera hudCamera = HUD.instance.HUDCamera;
                float cameraHalfHeight = hudCamera.orthographicSize;
                
                if (box.bounds.extents.y > cameraHalfHeight)
                {
                    transform.localScale = Vector3.one * (cameraHalfHeight / box.bounds.extents.y);
                }
            }
            else if (GameModel.isTestMode == true)
            {
                // A missing collider is reported only in test mode; otherwise the height limit is
                // skipped without notice.
                GHDebug.LogError(gameObject.name + ": using limitPanelHeightToScreen without a collider");
            }
        }
    }
    
    // Panels that use text meshes
    public virtual void SetTitle(string iString)
    {
        // With no title mesh assigned, an empty string is accepted quietly and only a non-empty
        // one is logged as an error.
        if (title == null)
        {
            if (iString.Length > 0)
            {
                GHDebug.LogError(name + "title is null! Go drag it in!");
            }
        }
        else
        {
            LocalizationModel.instance.SetFontAndText(title, LocalizationModel.currentLanguage, iString);
        }
    }
    
    public virtual void SetDescription(string iDescription)
    {
        if (description == null)
        {
            if (iDescription.Length > 0)
            {
                GHDebug.LogError(name + "description is null! Go drag it in!");
            }
        }
        else
        {
            LocalizationModel.instance.SetFontAndText(description, LocalizationModel.currentLanguage, iDescription);
        }
    }
    
    public virtual void SetYesButtonText(string iString)
    {
        // The button text setters ignore a missing mesh without logging, unlike the title and
        // description setters.
        if (yesButtonText != null)
        {
            LocalizationModel.instance.SetFontAndText(yesButtonText, LocalizationModel.currentLanguage, iString);
        }
    }
    
    public virtual void SetNoButtonText(string iString)
    {
        if (noButtonText != null)
        {
            LocalizationModel.instance.SetFontAndText(noButtonText, LocalizationModel.currentLanguage, iString);
        }
    }
    
    public virtual void SetTitleAlignCenter()
    {
        // Centers the text and moves it to x = 0 in its parent so it sits in the middle of the
        // panel; y and z are kept.
        title.alignment = TextAlignmentOptions.Midline;
        Vector3 titleNewPos = title.transform.localPosition;
        titleNewPos.x = 0;
        title.transform.localPosition = titleNewPos;
    }
    
    public virtual void SetDescriptionAlignCenter()
    {
        description.alignment = TextAlignmentOptions.Midline;
        Vector3 descriptionNewPos = description.transform.localPosition;
        descriptionNewPos.x = 0;
        description.transform.localPosition = descriptionNewPos;
    }
    
    public virtual void ShowSmallCloseButton(bool iShow)
    {
        if (smallCloseButton != null)
        {
            smallCloseButton.gameObject.SetActive(iShow);
        }
    }
    
    public virtual void HideNoButton()
    {
        if (noButton != null)
        {
            noButton.gameObject.SetActive(false);
            
            // With the no button hidden, the yes button is moved to x = 0 so it sits centered on
            // its own.
            Vector3 newPos = yesButton.transform.localPosition;
            newPos.x = 0;
            yesButton.transform.localPosition = newPos;
        }
    }
    
    /// <summary>
    /// Hides the small close button and stops every other button from destroying the panel;
    /// delegates still fire, so callers are still told about presses.
    /// </summary>
    public virtual void MakePanelNotClosable()
    {
        ShowSmallCloseButton(false);
        this.bigCloseButtonNeedToDestroyPanel = false;
        this.pressButtonDestroyPanel = false;
    }
    
    public void SetNotClosableForDuration(float seconds)
    {
        StartCoroutine(SetNotClosableForDurationEnum(seconds));
    }
    
    /// <summary>
    /// Captures the current closability first so it can be put back after the wait; a missing small
    /// close button counts as hidden. Example: with both flags true and the small button shown,
    /// SetNotClosableForDuration(3) blocks closing for three seconds, then restores all three. As
    /// with any Unity coroutine, the restore never happens if the object is destroyed or
    /// deactivated during the wait.
    /// </summary>
    IEnumerator SetNotClosableForDurationEnum(float seconds)
    {
        bool showSmallCloseButton = smallCloseButton != null ? smallCloseButton.gameObject.activeSelf : false;
        bool bigCloseButton = bigCloseButtonNeedToDestroyPanel;
        bool pressButton = pressButtonDestroyPanel;
        
        MakePanelNotClosable();
        
        yield return(new WaitForSeconds(seconds));
        
        ShowSmallCloseButton(showSmallCloseButton);
        this.bigCloseButtonNeedToDestroyPanel = bigCloseButton;
        this.pressButtonDestroyPanel = pressButton;
    }

	public virtual void DestroyPanel()
	{
		// Guards against calls after the object is already destroyed, where Unity's overloaded
		// equality makes this compare equal to null.
		if (this != null && gameObject != null)
		{
			Destroy(gameObject);
		}
	}
    
    /// <summary>
    /// Empty hook called when the opening tween finishes; subclasses override it to start work that
    /// should wait until the panel is fully shown.
    /// </summary>
    public virtual void loadComplete()
    {
    }
}
