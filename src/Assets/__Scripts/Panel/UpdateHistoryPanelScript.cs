/*
 * Builds the localized update-history panel. Awake points its canvas at the HUD camera. Init must
 * run afterwards: it localizes the title and the confirm button, spawns one list item per entry in
 * the update history model, and scrolls the list back to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateHistoryPanelScript : PanelScript {

    public Canvas canvas;

    [SerializeField]
    public Transform contentParent;

    [SerializeField]
    public GameObject listItemPrefab;

    [SerializeField]
    public ScrollRect scrollRect;

    public float totalHeightOfScrollList;

    protected override void Awake() {
        base.Awake();
        canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
    }

    public void Init() {
        Language currLanguage = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(title, currLanguage);
        Singleton<LocalizationModel>.instance.SetFont(yesButtonText, currLanguage);
        title.text = LocalizationModel.GetLocalizedString("UPDATE_HISTORY");
        yesButtonText.text = LocalizationModel.GetLocalizedString("OKAY");

        // Each key/value pair becomes its own item under contentParent. Existing items are never
        // cleared, so a second Init call would list every update twice.
        foreach (KeyValuePair<string,string> update in Singleton<UpdateHistoryModel>.instance.allUpdates) {
            GameObject clone = Instantiate(listItemPrefab, contentParent.position, Quaternion.identity, contentParent);
            clone.GetComponent<UpdateHistoryItemScript>().Init(update.Key, update.Value);
        }
        // A normalized value of 1 is the top of a Unity ScrollRect, so the list opens at its first
        // entry.
        scrollRect.verticalNormalizedPosition = 1;
    }
}
