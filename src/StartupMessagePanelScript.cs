/*
 * Startup message panel whose text comes from localization and whose behavior comes from server
 * values. If a header link is set, the panel is enlarged and an image is downloaded; the server
 * values can also make the panel unclosable and give the yes button a link to open. A check toggle
 * marks the message id as ignored when the yes button is pressed. After the download ends, whether
 * it succeeds or fails, the layout heights are recomputed after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StartupMessagePanelScript : PanelScript
{
    [Header("Panel")]
    bool dontShowAgain;
    public Canvas scrollCanvas;
    public tk2dSlicedSprite panelBG;
    public tk2dUIItem checkButton;
    public GameObject checkImage;
    public TMPro.TextMeshPro checkText;
    public MeshRenderer descImage;
    public TMPro.TextMeshPro descTitleText;
    public TMPro.TextMeshPro descText;
    public LayoutElement layoutElementDescImage;
    public LayoutElement layoutElementDescTitle;
    public LayoutElement layoutElementDesc;

    protected override void Awake()
    {
        base.Awake();

        if (checkButton != null)
        {
            // Toggles the don't-show-again flag on each tap.
            checkButton.OnClick += CheckButtonHandler;
        }
    }

    // Use this for initialization
    void Start ()
    {       
        // The scroll canvas renders with the HUD camera, so it lines up with the HUD.
        scrollCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

        Language language = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(title, language);
        Singleton<LocalizationModel>.instance.SetFont(descTitleText, language);
        Singleton<LocalizationModel>.instance.SetFont(descText, language);
        Singleton<LocalizationModel>.instance.SetFont(checkText, language);
        Singleton<LocalizationModel>.instance.SetFont(yesButtonText, language);

        title.text = LocalizationModel.GetLocalizedString("START_UP_TITLE");
        descTitleText.text = LocalizationModel.GetLocalizedString("START_UP_TITLE_DESC");
        descText.text = LocalizationModel.GetLocalizedString("START_UP_DESC");
        checkText.text = LocalizationModel.GetLocalizedString("START_UP_CHECK");
        yesButtonText.text = LocalizationModel.GetLocalizedString("START_UP_BUTTON");        

        if (!string.IsNullOrEmpty(ServerVarsModel.startMessageHeaderLink))
        {
            // Only a message with a header link enlarges the panel and starts the download;
            // otherwise the image row is hidden.
            UpsizePanel();
            StartCoroutine("DownloadImage");
        }
        else
        {
            layoutElementDescImage.gameObject.SetActive(false);
        }

        if (!ServerVarsModel.startMessageCanClose)
        {
            MakePanelNotClosable();
        }
        
        // Hides the yes button only when it could neither open a link nor close the panel.
        if (string.IsNullOrEmpty(ServerVarsModel.startMessageButtonLink) && !ServerVarsModel.startMessageCanClose)
        {
            yesButton.gameObject.SetActive(false);
        }
    }

    protected override void YesButtonHandler()
    {
        // The ignore is recorded before the base handler runs.
        if(dontShowAgain)
        {
            Singleton<GameModel>.instance.AddIgnoredStartupMessage(ServerVarsModel.startMessageId);
        }

        if (!string.IsNullOrEmpty(ServerVarsModel.startMessageButtonLink))
        {
            // Opens the link first; base.YesButtonHandler still runs afterwards.
            Application.OpenURL(ServerVarsModel.startMessageButtonLink);
        }

        base.YesButtonHandler();
    }

    protected void CheckButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

        // Each tap flips the flag, and the check image mirrors it.
        dontShowAgain = !dontShowAgain;
        checkImage.SetActive(dontShowAgain);
    }

    private void UpsizePanel()
    {        
        RectTransform rt = panelGO.GetComponent<RectTransform>();
        if (rt != null)
        {
            // Fixed enlarged sizes for the panel, scroll area and background, applied only when a
            // header image is expected.
            rt.sizeDelta = new Vector2(10.2f, 12.8f);
        }

        rt = scrollCanvas.GetComponent<RectTransform>();
        if (rt != null)
        {
            rt.sizeDelta = new Vector2(10f, 9.7f);
        }

        if(panelBG != null)
        {
            panelBG.dimensions = new Vector2(1024f, 1280f);
        }
    }

    public override void MakePanelNotClosable()
    {
        base.MakePanelNotClosable();

        // Hides the toggle so an unclosable message can't be set to stay hidden.
        checkButton.gameObject.SetActive(false);
    }

    IEnumerator DownloadImage ()
    {
        WWW www = new WWW(ServerVarsModel.startMessageHeaderLink);

        // Suspends the coroutine until the request finishes.
        yield return www;

        // On an error or a missing texture the image stays as it was, but the layouts are still
        // resized below.
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D headerTex = www.texture;
            if (headerTex != null)
            {
                descImage.gameObject.SetActive(true);
                descImage.material.SetTexture("_MainTex", headerTex);
            }
        }
        //Delay resize to make sure text changes are applied
        Invoke("ResizeLayouts", 0.25f);
    }

    private void ResizeLayouts()
    {
        // Heights are clamped to 1 to 999; the image gets a 0.2 margin, so a 3.0-tall image gives
        // 3.2.
        layoutElementDescImage.minHeight = Mathf.Clamp(descImage.bounds.size.y + 0.2f, 1f, 999f);
        layoutElementDescTitle.minHeight = Mathf.Clamp(descTitleText.renderedHeight, 1f, 999f);
        layoutElementDesc.minHeight = Mathf.Clamp(descText.renderedHeight, 1f, 999f);
    }
}
