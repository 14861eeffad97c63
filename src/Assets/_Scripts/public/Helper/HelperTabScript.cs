using UnityEngine;
using System.Collections.Generic;

public class HelperTabScript : Singleton<HelperTabScript>
{
	//a hired helper's story waits in the lore book
	public static bool isUnreadStory = false;

	public TMPro.TextMeshPro helperTabHeader;
	public TMPro.TextMeshPro weaponSetText;
	public Transform scrollListParent;
	public GameObject listItemPrefab;
	public tk2dUIItem loreBookButton;
	public GameObject storyNewIcon;

	Dictionary<HelperID, HelperPanelListItem> scrollListItems;

	void Awake()
	{
		InstanceController.RegisterInstance(this);

		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<MenuBar>.instance.tabSwitchedDelegate += SwitchedTabHandler;
		Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate += SetTabHeaderText;
		Singleton<HelperModel>.instance.HelperWeaponSetChangedDelegate += SetTabHeaderText;
		Singleton<HelperModel>.instance.UpdateNewIconStoryDelegate += UpdateStoryNewIcon;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;

		loreBookButton.OnClick += LoreBookButtonClick;

		if (GameController.isGameLoaded)
		{
			GameLoadedHandler();
		}
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<MenuBar>.instance.tabSwitchedDelegate -= SwitchedTabHandler;
		Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate -= SetTabHeaderText;
		Singleton<HelperModel>.instance.HelperWeaponSetChangedDelegate -= SetTabHeaderText;
		Singleton<HelperModel>.instance.UpdateNewIconStoryDelegate -= UpdateStoryNewIcon;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;

		loreBookButton.OnClick -= LoreBookButtonClick;
	}

	void GameLoadedHandler()
	{
		if (scrollListItems == null)
		{
			InitListItems();
		}
		else
		{
			//a load (after a prestige) makes new helper infos: the list items take them
			foreach (KeyValuePair<HelperID, HelperPanelListItem> item in scrollListItems)
			{
				item.Value.Initialize(item.Key);
			}
		}
		SetTabHeaderText();
		UpdateStoryNewIcon();
	}

	//one list item per helper, in the order they unlock
	void InitListItems()
	{
		scrollListItems = new Dictionary<HelperID, HelperPanelListItem>(GHComparers.HelperIDComparer);

		List<HelperInfo> helperInfos = Singleton<HelperModel>.instance.GetAllHelperInfosSorted();
		for (int i = 0; i < helperInfos.Count; i++)
		{
			GameObject go = Instantiate(listItemPrefab, scrollListParent.position, Quaternion.identity);
			go.transform.SetParent(scrollListParent);
			HelperPanelListItem itemScript = go.GetComponent<HelperPanelListItem>();
			itemScript.Initialize(helperInfos[i].ID);
			scrollListItems.Add(helperInfos[i].ID, itemScript);
		}
	}

	public HelperPanelListItem GetHelperListItem(HelperID helperID)
	{
		if (scrollListItems != null && scrollListItems.ContainsKey(helperID))
		{
			return scrollListItems[helperID];
		}
		return null;
	}

	void SwitchedTabHandler(Tab tab)
	{
		if (tab == Tab.TabHelper)
		{
			UpdateStoryNewIcon();
		}
	}

	void LanguageChanged(Language language)
	{
		SetTabHeaderText();
	}

	void SetTabHeaderText()
	{
		Singleton<LocalizationModel>.instance.SetFont(helperTabHeader);
		Singleton<LocalizationModel>.instance.SetFont(weaponSetText);
		helperTabHeader.text = GHTool.ShowDoubleInShortString(Singleton<HelperModel>.instance.GetAllHelperDPS()) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("DPS") + "</color>";
		weaponSetText.text = LocalizationModel.GetLocalizedString("HELPER_WEAPONS") + " " + Singleton<HelperModel>.instance.GetWeaponSetProgress() + "/" + Singleton<HelperModel>.instance.GetTotalHelperCount();
	}

	void UpdateStoryNewIcon()
	{
		storyNewIcon.SetActive(isUnreadStory);
	}

	void LoreBookButtonClick()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		isUnreadStory = false;
		UpdateStoryNewIcon();
		Singleton<PanelModel>.instance.CreateLoreBookPanel();
	}
}
