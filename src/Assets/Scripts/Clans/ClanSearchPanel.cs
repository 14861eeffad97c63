/*
 * Clan search panel that lists joinable clans on a canvas that renders with the HUD camera. Start
 * wires up the find-by-code, refresh and two close buttons, and registers the panel with
 * ClanController. ShowJoinableClans rebuilds the rows. Refresh asks ClanController for a new
 * search behind a screen blocker.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ClanSearchPanel : PanelScript
{
	public Canvas canvas;
	public GameObject canvasContainer;
	public ClanSearchListItem clanSearchListItemPrefab;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public TextMeshPro noClanText;
	public tk2dUIItem clanCodeButton;
	public tk2dUIItem refreshButton;

    private int screenBlockerID;

	void Start()
	{
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		clanCodeButton.OnClick += CreateClanFindPanel;
		refreshButton.OnClick += RefreshButtonClicked;
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
		Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
	}
	
	public void ShowJoinableClans(List<Clan> clanList)
	{
		// Existing rows are destroyed first, so each call replaces the whole list.
		foreach (Transform child in canvasContainer.transform)
		{
			Destroy(child.gameObject);
		}
		// The empty-state text is hidden as soon as any clan is listed.
		if (clanList.Count > 0)
        {
			noClanText.gameObject.SetActive(false);
        }
		for (int i = 0; i < clanList.Count; i++)
		{
			GameObject go = Instantiate(clanSearchListItemPrefab.gameObject);
			Clan tmpClan = clanList[i];
			// Even indices get the alternate background, so rows 0, 2 and 4 are tinted.
			go.GetComponent<ClanSearchListItem>().Init(tmpClan, i % 2 == 0);
			go.transform.SetParent(canvasContainer.transform);
			// After reparenting, each row is set to local z -0.1 and unit scale.
			go.transform.localPosition = Vector3.forward * -.1f;
			go.transform.localScale = Vector3.one;
		}
	}

	private void CreateClanFindPanel()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanFindPanel();
	}

	private void RefreshButtonClicked()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		screenBlockerID = ScreenBlocker.Add(15f, true);
		Singleton<ClanController>.instance.ClanSearch((callback) =>
		{
			// A null or empty result keeps the current rows, and the blocker is removed either
			// way.
			if (callback != null && callback.Count > 0)
			{
				ShowJoinableClans(callback);
			}
			ScreenBlocker.Remove(screenBlockerID);
		});
	}
}
