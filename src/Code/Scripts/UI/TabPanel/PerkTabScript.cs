/*
 * Keeps a diamond count label in step with the player model and, once the game has loaded, fills a
 * content object with one list item for each IAPItem enum value that is not special. It also runs
 * a cooldown timer that callers poll and reset to decide whether a confirmation panel should be
 * shown.
 */
using UnityEngine;
using TMPro;

public class PerkTabScript : MonoBehaviour {
	private float timer;
	public float timerCooldown;
	public TextMeshPro diamondText;
	public GameObject IAPPanelListItemPrefab;
	public GameObject contentPerk;
	private bool iapListItemsInitialized;

	private void Awake() {
		iapListItemsInitialized = false;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<PlayerModel>.instance.DiamondChangedDelegate += DiamondChangedHandler;
	}
	private void Start() {
		// Starting above the cooldown makes ShouldDisplayConfirmationPanel return true before the
		// first reset.
		timer = timerCooldown + 1;
	}
	void OnDestroy() {
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<PlayerModel>.instance.DiamondChangedDelegate -= DiamondChangedHandler;
	}
	private void Update() {
		// Counting stops once the timer passes the cooldown. After ResetCoolDown with a cooldown
		// of 3, the check turns true after about 3 seconds of frames.
		if (timer <= timerCooldown) {
			timer += Time.deltaTime;
		}
	}
	private void InitIAPListItems() {
		// The flag stops repeated game-loaded events from adding a second set of list items.
		if (!iapListItemsInitialized) {
			iapListItemsInitialized = true;
			IAPItem[] iapItems = System.Enum.GetValues(typeof(IAPItem)) as IAPItem[];
			if (iapItems != null) {
				for (int i = 0; i < iapItems.Length; i++) {
					if (!IAPModel.IsSpecialIAPItem(iapItems[i])) {						
						AddIAPListItem(iapItems[i]);
					}
				}
			}
		}
	}
	private void AddIAPListItem(IAPItem iapItem) {
		GameObject iapObj = Instantiate(IAPPanelListItemPrefab);
		iapObj.transform.SetParent(contentPerk.transform, false);
		// Z is zeroed after parenting, so the item sits on the content's plane whatever depth the
		// prefab had.
		iapObj.transform.localPosition = new Vector3(iapObj.transform.localPosition.x, iapObj.transform.localPosition.y, 0);
		IAPPanelSlotScript iapPanelSlotScript = iapObj.GetComponent<IAPPanelSlotScript>();
		iapPanelSlotScript.Init(iapItem);
	}
	private void GameLoadedHandler() {
		// The label is set from the current total here rather than waiting for the next change
		// event.
		DiamondChangedHandler(Singleton<PlayerModel>.instance.Diamonds);
		InitIAPListItems();
	}
	private void DiamondChangedHandler(int amount) {
		diamondText.text = "<sprite=\"textSprites\" index=0> " + amount;
	}
	private void LanguageChanged(Language l) {
		diamondText.text = "<sprite=\"textSprites\" index=0> " + Singleton<PlayerModel>.instance.Diamonds;
	}
	public bool ShouldDisplayConfirmationPanel() {
		return timer >= timerCooldown;
	}
	public void ResetCoolDown() {
		timer = 0;
	}
}
