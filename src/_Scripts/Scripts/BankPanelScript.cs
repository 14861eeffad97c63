/*
 * Shows the diamond count and a stacked list of purchase items. Init stores a close callback and
 * fills the count and the list. The Awake subscription keeps the count current, and OnDestroy
 * unsubscribes and runs the callback.
 */
using UnityEngine;


public class BankPanelScript : PanelScript
{

	#region Attribute Members

	public TMPro.TextMeshPro diamondCountText;

	public GameObject bankIAPListItemPrefab;
	public GameObject bankListItemsContainer;

	#endregion


	#region Private Members

	private System.Action closeAction;

	#endregion

	#region Monobehaviour Functions
	protected override void Awake()
	{
		base.Awake();
		PlayerModel.instance.DiamondChangedDelegate += DiamondChangedHandler;
	}
	protected override void OnDestroy()
	{
		PlayerModel.instance.DiamondChangedDelegate -= DiamondChangedHandler;
		if (closeAction != null)
		{
			// Destroying the panel is what reports closing to whoever called Init.
			closeAction();
		}
		base.OnDestroy();
	}
	#endregion

	#region Public Functions

	public void Init(System.Action closeAction)
	{
		this.closeAction = closeAction;
		DiamondChangedHandler(PlayerModel.instance.Diamonds);
		InitIAPListItems();
	}

	#endregion

	#region Private Functions

	private void InitIAPListItems()
	{
		int count = 0;
		IAPItem[] all = System.Enum.GetValues(typeof(IAPItem)) as IAPItem[];
		if (all != null)
		{
			for (int i = 0; i < all.Length; i++)
			{
				if (!IAPModel.IsSpecialIAPItem(all[i]))
				{
					AddIAPListItem(all[i], count);
					count++;
				}
			}
		}
	}

	private void AddIAPListItem(IAPItem iapItem, int count)
	{
		GameObject newIAPListitem = Object.Instantiate(bankIAPListItemPrefab);
		newIAPListitem.transform.SetParent(bankListItemsContainer.transform, false);
		// count rises only for shown items, so skipped special items leave no gap: the third shown
		// row sits at y -3.4.
		newIAPListitem.transform.localPosition = new Vector3(0f, count * -1.7f, -0.2f);

		IAPPanelSlotScript iapPanelSlotScript = newIAPListitem.GetComponent<IAPPanelSlotScript>();
		iapPanelSlotScript.Init(iapItem);
	}

	protected void DiamondChangedHandler(int amount)
	{
		// The font is reset for the current language on every change.
		LocalizationModel.instance.SetFont(diamondCountText, LocalizationModel.currentLanguage);
		diamondCountText.text = amount + " " + LocalizationModel.GetLocalizedString("DIAMONDS") + "<sprite=\"textSprites\" index=0>";
	}
	#endregion
}
