/*
 * Main clan menu that sends each of its three buttons to the clan search, find-by-code or create
 * panel through PanelModel, and each tap plays a sound first. Start also registers the panel with
 * ClanController for later destruction. Only the search path waits for a result: a screen blocker
 * is added before the request and removed in the callback, which shows an internet-required alert
 * on failure.
 */
using UnityEngine;

public class ClanMainPanelScript : PanelScript
{
	public tk2dUIItem clanSearchButton;
	public tk2dUIItem clanFindButton;
	public tk2dUIItem clanCreateButton;

	private void Start()
	{
		clanSearchButton.OnClick += CreateClanSearchPanel;
		clanFindButton.OnClick += CreateClanFindPanel;
		clanCreateButton.OnClick += CreateClanCreatePanel;
		Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
	}

	private void CreateClanSearchPanel()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		int screenBlockerId = ScreenBlocker.Add(15f, true);
		Singleton<PanelModel>.instance.CreateClanSearchPanel(screenBlockerId, CreateClanSearchPanelCallBack);
	}

	private void CreateClanSearchPanelCallBack(bool iIsSuccessful, int iScreenBlocker)
    {
		// The blocker is removed before the success check, so it is lifted on both outcomes.
		ScreenBlocker.Remove(iScreenBlocker);

		if (!iIsSuccessful)
        {
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "INTERNET_REQUIRED", null, null);
        }
    }

	private void CreateClanFindPanel()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanFindPanel();
	}

	private void CreateClanCreatePanel()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanCreatePanel(false);
	}
}
