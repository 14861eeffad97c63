/*
 * Builds and sizes one announcement entry in a list from an AnnouncementInfo. InitListItem fills
 * in the text and icon, starts the image coroutine and, when there is a reward, shows the collect
 * area. Every height change goes through AddSize, which grows the item's RectTransform, the lower
 * background and the layout's minHeight by the same amount. Images load from the
 * Announcement_Images folder when cached; otherwise they are downloaded and saved there if
 * AnnouncementModel.SavingFile allows it. Collecting goes through
 * AnnouncementModel.CollectAnnouncementReward, and CollectCallBack switches the item to its
 * collected look.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;

public class AnnouncementListItem : MonoBehaviour
{
    private AnnouncementCategory announcementCategory;
    private RewardID rewardType;
    private float rewardAmount;

    private RectTransform rect;
    private UnityEngine.UI.LayoutElement layout;
    private AnnouncementModel aMod;

    /// <summary>
    /// Called with the flattened file name 0.1 s after an image download or load finishes without
    /// an error.
    /// </summary>
    public Action<string> DownloadCompleteDelegate;

    public RectTransform imageAnchor;
    public MeshRenderer image;
    public tk2dSlicedSprite imageBoarder;
    public UnityEngine.UI.Image upperBG;
    public UnityEngine.UI.Image lowerBG;
    public TMPro.TextMeshPro title;
    public UnityEngine.UI.Text desc;
    public UnityEngine.UI.Text time;
    public tk2dSprite icon;

    [Header("Collect Button")]
    public GameObject collectBG;

    public tk2dUIItem collectButton;
    public TMPro.TextMeshPro collectButtonText;
    public TMPro.TextMeshPro collectTypeText;
    public TMPro.TextMeshPro collectCollectedText;
    /// <summary>
    /// Stays -1 until InitListItem runs.
    /// </summary>
    private int announcementID = -1;

    /// <summary>
    /// Extra height added below the image, in the same units AddSize uses.
    /// </summary>
    private float imageBuffer = 0.2f;
    /// <summary>
    /// Height added for the collect area; the description is also moved up by this amount.
    /// </summary>
    private float collectBuffer = 2.2f;

    public void Awake()
    {
        // Subscribed here and removed in CollectCallBack, so a collected item stops reacting to
        // clicks.
        collectButton.OnClick += CollectButtonHandler;

        // AddSize needs rect and layout, and InitListItem reaches AddSize through SetUpText, so
        // Awake must run before InitListItem.
        rect = GetComponent<RectTransform>();
        layout = GetComponent<UnityEngine.UI.LayoutElement>();
    }

    public void InitListItem(AnnouncementInfo iInfo)
    {
        aMod = Singleton<AnnouncementModel>.instance;

        announcementID = iInfo.announcementID;
        announcementCategory = iInfo.category;
        rewardType = iInfo.reward;
        rewardAmount = iInfo.rewardAmount;

        // An empty imageID skips the image; the coroutine is started by its name string, so
        // DownloadImage must keep that name.
        if (iInfo.imageID != string.Empty)
        {
            StartCoroutine("DownloadImage", iInfo.imageID);
        }

        desc.text = LocalizationModel.GetLocalizedString(iInfo.description);
        // Runs after desc.text is set, because the preferred height it measures depends on that
        // text.
        SetUpText();

        Singleton<LocalizationModel>.instance.SetFontAndText(title, iInfo.title);
        time.text = GHTool.GetTimePassedString(iInfo.timeStamp);
        icon.SetSprite("Announcement_" + announcementCategory);

        // With a reward, the description moves up by collectBuffer and the item grows by the same
        // amount.
        if (rewardType != RewardID.None)
        {
            Vector3 descPosition = desc.gameObject.transform.localPosition;
            descPosition.y += collectBuffer;
            desc.gameObject.transform.localPosition = descPosition;

            collectBG.gameObject.SetActive(true);

            Singleton<LocalizationModel>.instance.SetFontAndText(collectButtonText, "COLLECT");
            Singleton<LocalizationModel>.instance.SetFontAndText(collectTypeText, "REWARD");
            collectTypeText.text += ": " + rewardAmount + " ";
            // Only Diamonds appends an inline sprite; any other reward shows just the amount.
            switch( rewardType ) {
                case RewardID.Diamonds:
                    collectTypeText.text += "<sprite=\"textSprites\" index=0>";
                break;
            }

            collectCollectedText.gameObject.SetActive(false);
            // A reward that was already collected switches straight to the collected state.
            if (aMod.allNewsCollected.Contains(announcementID)) {
                CollectCallBack();
            }

            AddSize(collectBuffer);
        }
    }

    private System.Collections.IEnumerator DownloadImage(String url)
    {
        string file = url;
        // Removes every '/', turning the path into one file name, so "a/b/c.png" becomes
        // "abc.png".
        while (file.Contains("/")) {
            file = file.Remove(file.IndexOf("/"), 1);
        }

        if (!Directory.Exists(Application.persistentDataPath + "/Announcement_Images")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/Announcement_Images");
        }

        //Load From File, if it exist
        if (File.Exists(Path.Combine(Application.persistentDataPath + "/Announcement_Images", file))) {
            WWW www = new WWW("file://" + Path.Combine(Application.persistentDataPath + "/Announcement_Images", file));
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {

                Texture2D headerTex = www.texture;
                if (headerTex != null) {

                    //Change Stretch
                    Vector3 newScale = imageAnchor.localScale;
                    // Keeps the texture's aspect ratio: an x scale of 4 with a 600×300 texture
                    // gives y = 4 × 300/600 = 2, and AddSize then grows the item by 2.2.
                    newScale.y = newScale.x * ((float)headerTex.height / (float)headerTex.width);
                    imageAnchor.localScale = newScale;
                    AddSize(imageAnchor.localScale.y + imageBuffer);

                    imageBoarder.gameObject.SetActive(true);
                    Vector2 newBoarderDim = imageBoarder.dimensions;
                    // The border height is the y scale times 100 plus 5, so a y scale of 2 gives
                    // 205.
                    newBoarderDim.y = imageAnchor.localScale.y * 100 + 5;
                    imageBoarder.dimensions = newBoarderDim;

                    imageAnchor.gameObject.SetActive(true);
                    image.material.SetTexture("_MainTex", headerTex);

                    yield return new WaitForSeconds(0.1f);
                    if (DownloadCompleteDelegate != null) {
                        DownloadCompleteDelegate(file);
                    }
                }
            }
        }
        //Download from internet
        else {
            // Asked before downloading; false means the image is shown but not written to disk.
            bool saveToDevice = aMod.SavingFile(file);

            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                // Any exception during the texture work skips the remaining layout steps, but the
                // delegate below still fires; the wait stays outside the try because C# forbids
                // yield return inside a try that has a catch.
                try
                {
                    Texture2D headerTex = www.texture;
                    if (headerTex != null) {
                        if (saveToDevice) {
                            File.WriteAllBytes(Path.Combine(Application.persistentDataPath + "/Announcement_Images", file), www.bytes);
                        }

                        //Change Stretch
                        Vector3 newScale = imageAnchor.localScale;
                        newScale.y = newScale.x * ((float)headerTex.height / (float)headerTex.width);
                        imageAnchor.localScale = newScale;
                        AddSize(imageAnchor.localScale.y + imageBuffer);

                        imageBoarder.gameObject.SetActive(true);
                        Vector2 newBoarderDim = imageBoarder.dimensions;
                        newBoarderDim.y = imageAnchor.localScale.y * 100 + 5;
                        imageBoarder.dimensions = newBoarderDim;

                        imageAnchor.gameObject.SetActive(true);
                        image.material.SetTexture("_MainTex", headerTex);
                    }
                }
                catch {}

                yield return new WaitForSeconds(0.1f);
                if (DownloadCompleteDelegate != null) {
                    DownloadCompleteDelegate(file);
                }
            }
        }
    }

    private void SetUpText()
    {
        // Preferred height above 40 px becomes item height at 100 px per unit: a preferred height
        // of 240 adds 200 / 100 = 2, and 40 or less adds nothing.
        float textOverFillHeightInPixel = UnityEngine.UI.LayoutUtility.GetPreferredHeight(desc.rectTransform) - 40;
        float textSize = textOverFillHeightInPixel / 100f;

        if (textSize > 0f) {
            AddSize(textSize);
        }
    }

    /// <summary>
    /// Sizes add up across calls: text overflow, the image and the collect area each add their own
    /// share.
    /// </summary>
    private void AddSize(float iSize)
    {
        Vector2 newSize = rect.sizeDelta;
        newSize.y += iSize;
        rect.sizeDelta = newSize;

        newSize = lowerBG.rectTransform.sizeDelta;
        newSize.y += iSize;
        lowerBG.rectTransform.sizeDelta = newSize;

        // also set layout
        layout.minHeight += iSize;
    }

    private void CollectButtonHandler()
    {
        // Passes this item along with the id, so the model has a reference to the item that asked.
        aMod.CollectAnnouncementReward(announcementID, this);
    }

    public void CollectCallBack()
    {
        // Reached from InitListItem for an already collected reward or from outside this class; it
        // rebuilds the reward text rather than reusing what InitListItem wrote.
        collectBG.gameObject.SetActive(true);
        collectButton.gameObject.SetActive(false);

        Singleton<LocalizationModel>.instance.SetFontAndText(collectTypeText, "REWARD");
        collectTypeText.text += ": " + rewardAmount + " ";
        switch( rewardType ) {
            case RewardID.Diamonds:
                collectTypeText.text += "<sprite=\"textSprites\" index=0>";
                break;
        }

        // Half alpha dims the reward line once it has been collected.
        collectTypeText.alpha = 0.5f;

        collectCollectedText.gameObject.SetActive(true);
        Singleton<LocalizationModel>.instance.SetFontAndText(collectCollectedText, "REWARD_COLLECTED");
        collectCollectedText.text += " <sprite=\"textSprites\" index=27>";

        // Unsubscribing makes any further clicks do nothing, on top of the button being hidden
        // above.
        collectButton.OnClick -= CollectButtonHandler;
    }
}
