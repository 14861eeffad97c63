/// <summary>
/// Shows or hides the eggs button by PetModel's egg count, refreshing when the count changes or the
/// game finishes loading. Tapping collects pets when eggs exist and then hides the button. The
/// number badge appears only when the count equals MAX_NUMBER_OF_EGGS.
/// </summary>
public class EggsButton : UnityEngine.MonoBehaviour 
{
	public tk2dUIItem eggsButton;
	public UnityEngine.GameObject eggsNumberGO;
	public TMPro.TextMeshPro eggsNumberText;

	private void Awake()
	{
		//in case of tutorial
		GameController.instance.GameLoadedDelegate += UpdateEggsButtonUI;

		PetModel.instance.NumberOfEggsChangedDelegate += UpdateEggsButtonUI;
	}

	private void Start()
	{
		this.eggsButton.OnClick += EggsButtonClickedHandler;
	}

	private void EggsButtonClickedHandler()
	{
		if(PetModel.instance.NumberOfEggs > 0)
		{
			PetModel.instance.CollectPets();
		}
		else
		{
			GHDebug.LogError("EggsButton was clicked but there are no eggs", null);
		}

		// The button is hidden even when there were no eggs to collect.
		HideEggsButton();
	}

	public void UpdateEggsButtonUI()
	{
		if(PetModel.instance.NumberOfEggs == PetModel.MAX_NUMBER_OF_EGGS)
		{
			eggsNumberGO.SetActive(true);
			LocalizationModel.instance.SetFont(eggsNumberText, LocalizationModel.currentLanguage);
		}
		else
		{
			eggsNumberGO.SetActive(false);
		}

		if(PetModel.instance.NumberOfEggs > 0)
		{
			ShowEggsButton();
		}
		else
		{
			HideEggsButton();
		}
	}

	protected void ShowEggsButton()
	{
		GHTool.MoveUI(this.eggsButton.gameObject, true);
		// The sound plays only after the game has loaded, so refreshes during loading are silent.
		if(GameController.isGameLoaded)
		{
			AudioController.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}

	protected void HideEggsButton()
	{
		GHTool.MoveUI(this.eggsButton.gameObject, false);
		if(GameController.isGameLoaded)
		{
			AudioController.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}
}
