/// <summary>
/// Edits the player's display name and avatar. AvatarChangedDelegate reports the current avatar
/// into avatarToChangeTo, and the save button commits name and avatar to the server. If the panel
/// is destroyed without saving a changed avatar, OnDestroy restores the avatar recorded at Start or
/// at the last save. The avatar picker is rebuilt from rows of AvatarSelectRowScript when it opens,
/// when an avatar unlocks and when Init runs.
/// </summary>
public class EditPlayerPanelScript : PanelScript 
{
	public TMPro.TextMeshPro displayNameLabel;
	public tk2dUITextInput displayNameInputField;
	public tk2dUIItem saveButton;
	public tk2dUIItem avatarSelectButton;
	public tk2dSprite avatarSprite;
	public UnityEngine.GameObject newIcon;

	//For avatar change
	public UnityEngine.GameObject avatarSelectPanel;
	public TMPro.TextMeshPro avatarUnlockedByText;
	public tk2dUIItem avatarCloseButton;
	public UnityEngine.Canvas canvas;
	public UnityEngine.Transform container;
	public UnityEngine.GameObject avatarSelectRowPrefab;

	//Save success action with main menu
	private System.Action<PanelScript> saveSuccessAction;

	/// <summary>
	/// Avatar at Start or at the last save; it is the target for reverting unsaved changes.
	/// </summary>
	private AvatarID oldAvatar;	//Stores the old AvatarID
	/// <summary>
	/// Last avatar reported by AvatarModel; None means nothing has been reported yet.
	/// </summary>
	private AvatarID avatarToChangeTo; // Stores new Avatar ID

	protected override void Awake()
	{
		base.Awake();

		AvatarModel.instance.AvatarChangedDelegate += AvatarChangedHandler;
		AvatarModel.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;

		this.saveButton.OnClick += () =>
			{
				// Defaults to the stored name, so the profile update below still sends a name when
				// the input is rejected.
				string savedDisplayName = AccountModel.instance.displayName;

				// Accepts 2 to 16 characters with at least one non-space; a single letter or 17
				// characters shows the error instead. Length is measured untrimmed, so surrounding
				// spaces count.
				if(displayNameInputField.Text.Trim().Length > 0 // non empty
					&& displayNameInputField.Text.Length >= 2 
					&& displayNameInputField.Text.Length <= 16)
				{
					savedDisplayName = displayNameInputField.Text;
					// The panel closes and saveSuccessAction runs only in this callback, so a
					// rejected name keeps the panel open.
					AccountModel.instance.ChangeDisplayName(
						displayNameInputField.Text, 
						(ServerResponse response) => {
							displayNameInputField.Text = AccountModel.instance.displayName;
							this.DestroyPanel();
							if(this.saveSuccessAction != null)
							{
								this.saveSuccessAction(this);
							}
						});
				}
				else
				{
					PanelModel.instance.CreateAlertPanel(
						"ERROR",
						GHTool.Format(LocalizationModel.GetLocalizedString("NAME_INPUT_ERROR"), 2, 16));
				}

				// The avatar step runs whether or not the name was accepted. Updating oldAvatar
				// here stops OnDestroy from reverting it.
				if(avatarToChangeTo != AvatarID.None)
				{
					AvatarModel.instance.currentAvatar = avatarToChangeTo;
					oldAvatar = avatarToChangeTo;

					AvatarController.instance.ChangeAvatar(AvatarModel.instance.currentAvatar, (ServerResponse response) => {
					});
				}

				// Sent immediately, without waiting for either server reply.
				AccountModel.instance.UpdatePlayerProfileEditedData(savedDisplayName, AvatarModel.instance.currentAvatar);
			}; 

		this.avatarSelectButton.OnClick += OpenAvatarSelectPanel;

		this.avatarCloseButton.OnClick += CloseAvatarSelectPanel;
	}

	protected virtual void Start()
	{
		this.UpdateLanguage(LocalizationModel.currentLanguage);
		displayNameInputField.Text = AccountModel.instance.displayName;

		oldAvatar = AvatarModel.instance.currentAvatar;
		// Called directly so the sprite and caption match the current avatar before any change
		// event arrives.
		AvatarChangedHandler(AvatarModel.instance.currentAvatar);
		InitAvatarSelectPanel();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		AvatarModel.instance.AvatarChangedDelegate -= AvatarChangedHandler;
		AvatarModel.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;

		// Revert back to old avatar if avatar has changed and save is not pressed
		if(oldAvatar != AvatarID.None && avatarToChangeTo != AvatarID.None && avatarToChangeTo != oldAvatar)
		{
			// Reverts only when a change was reported and it differs from the saved avatar.
			AvatarModel.instance.currentAvatar = oldAvatar;
		}
	}

	public virtual void Init(System.Action<PanelScript> iSaveSuccessButtonDelegate = null, bool forceInput = false)
	{
		this.saveSuccessAction = iSaveSuccessButtonDelegate;
		// forceInput pre-fills a localized default name and focuses the field.
		if(forceInput)
		{
			displayNameInputField.Text = LocalizationModel.GetLocalizedString("SWORDMASTER");
			displayNameInputField.SetFocus(true);
		}

		// Refreshes the new-avatar badge and rebuilds the picker from the current unlock list.
		AvatarUnlockedHandler(AvatarID.None);
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);

		LocalizationModel.instance.SetFont(this.title);
		LocalizationModel.instance.SetFont(this.displayNameLabel);

		this.title.text = LocalizationModel.GetLocalizedString("PLAYER");
		this.displayNameLabel.text = LocalizationModel.GetLocalizedString("DISPLAY_NAME");
	}

	private void AvatarUnlockedHandler(AvatarID unlockedAvatarID)
	{
		newIcon.SetActive(AvatarModel.instance.HasNewAvatars());

		ClearAvatarSelectPanel();
		InitAvatarSelectPanel();
	}

	private void AvatarChangedHandler(AvatarID newCurrentAvatarID)
	{
		avatarToChangeTo = newCurrentAvatarID;

		avatarSprite.SetSprite(AvatarModel.instance.GetCurrentAvatarSpriteString());

		avatarUnlockedByText.text = AvatarModel.instance.GetAvatarUnlockedByString(newCurrentAvatarID);
		LocalizationModel.instance.SetFont(avatarUnlockedByText, LocalizationModel.currentLanguage);
	}

	private void OpenAvatarSelectPanel()
	{
		AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		avatarSelectPanel.SetActive(true);
		// The menu badge drops by the new-avatar count before those avatars are marked seen.
		MenuBar.instance.DecreaseNotificationCount(Tab.TabPlayer, AvatarModel.instance.GetNumberOfNewAvatars());

		ClearAvatarSelectPanel();
		InitAvatarSelectPanel();

		AvatarModel.instance.MarkAvatarsAsSeen();
		newIcon.SetActive(false);
	}

	private void CloseAvatarSelectPanel()
	{
		avatarSelectPanel.SetActive(false);
	}

	private void InitAvatarSelectPanel()
	{
		canvas.worldCamera = HUD.instance.HUDCamera;

		System.Collections.Generic.List<AvatarID> allAvatarIDList = AvatarModel.instance.GetAllUnlockedAvatarIDsList();
		// At least 4 rows are built; beyond 4 full rows, count / NUMBER_OF_ITEMS + 1 rows are
		// made. With N items per row, 4N + 1 avatars give 5 rows, and exactly 5N give 6, the last
		// with an empty range.
		int minNoOfRow = 4;

		//Entries in data are more than 4 rows
		if(allAvatarIDList.Count > (minNoOfRow * AvatarSelectRowScript.NUMBER_OF_ITEMS))
		{
			minNoOfRow = (allAvatarIDList.Count / AvatarSelectRowScript.NUMBER_OF_ITEMS) + 1;
		}

		for(int i = 0; i < minNoOfRow; i++)
		{
			UnityEngine.GameObject rowObject = UnityEngine.Object.Instantiate(avatarSelectRowPrefab);
			rowObject.transform.SetParent(container);
			rowObject.transform.localPosition = UnityEngine.Vector3.zero;
			rowObject.transform.localScale = UnityEngine.Vector3.one;

			AvatarSelectRowScript avatarSelectRowScript = rowObject.GetComponent<AvatarSelectRowScript>();

			// Rows starting past the list's end get null; a row starting exactly at the end falls
			// to the else branch and gets an empty range.
			if(i * AvatarSelectRowScript.NUMBER_OF_ITEMS > allAvatarIDList.Count)
			{
				avatarSelectRowScript.Init(null);
			}
			else
			{
				int startNumber = i * AvatarSelectRowScript.NUMBER_OF_ITEMS;
				// Clamped so GetRange never reads past the list's end.
				int range = System.Math.Max(0, System.Math.Min(AvatarSelectRowScript.NUMBER_OF_ITEMS,(allAvatarIDList.Count - startNumber)));

				avatarSelectRowScript.Init(allAvatarIDList.GetRange(startNumber, range));
			}
		}
	}

	private void ClearAvatarSelectPanel()
	{
		AvatarSelectRowScript[] avatarSelectRowScripts = container.GetComponentsInChildren<AvatarSelectRowScript>();
		if(avatarSelectRowScripts != null)
		{
			for(int i = 0; i < avatarSelectRowScripts.Length; i++)
			{
				UnityEngine.Object.Destroy(avatarSelectRowScripts[i].gameObject);
			}
		}
	}
}
