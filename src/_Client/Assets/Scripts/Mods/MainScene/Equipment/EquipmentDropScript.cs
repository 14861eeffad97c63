/// <summary>
/// Manages a single equipment pickup in the scene. DropEquipment creates it from a prefab only when
/// none exists. While idle it shows the uncollected count, and a tap syncs server time before
/// starting collection through EquipmentController. The static serverLock blocks further taps until
/// the reply arrives. On success RemoveAfterAdd destroys the pickup and clears the lock; on failure
/// AddFailed clears it after five seconds.
/// </summary>
public class EquipmentDropScript : UnityEngine.MonoBehaviour 
{
	static private EquipmentDropScript instance;
	public EquipmentDropLWF lwfSprite;
	public TouchableButton touchableButton;
	public UnityEngine.ParticleSystem flashPS;

	public tk2dSprite noConnectionIcon;
	public TMPro.TextMeshPro numberText;

	public static bool serverLock = false;
	/// <summary>
	/// Recomputed from the ground height each time a pickup is created.
	/// </summary>
	static float START_Y  = 3.85f;



	public static void DropEquipment(bool doAnimation = true)
	{
		if(instance == null)
		{
			// Subtracting the negative offset places the pickup 3.1 units above the ground
			// position.
			float yOffSet = -3.1f;
			START_Y = BackgroundModel.instance.GetGroundPos().y + -yOffSet;
			UnityEngine.Vector3 startPos = new UnityEngine.Vector3(0,START_Y,-17);

			UnityEngine.GameObject equipmentDropGO = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/EquipmentDropPrefab"),startPos,UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			instance = equipmentDropGO.GetComponent<EquipmentDropScript>();

			// With animation it rises, falls, then loops idle. Without it, it starts idle and can
			// be tapped at once.
			if(doAnimation)
			{
				instance.lwfSprite.PlayAnimation(EquipmentDropAnimations.Rise, LWFAnimationClipType.PlayOnce);
				instance.lwfSprite.QueueAnimation(EquipmentDropAnimations.Fall, LWFAnimationClipType.PlayOnce);
				instance.lwfSprite.QueueAnimation(EquipmentDropAnimations.Idle, LWFAnimationClipType.Loop);
			}
			else
			{
				instance.lwfSprite.PlayAnimation(EquipmentDropAnimations.Idle, LWFAnimationClipType.Loop);
			}

		}
	}

	public static void RemoveAfterAdd()
	{
		if(instance != null)
		{
			serverLock = false;
			UnityEngine.Object.Destroy(instance.gameObject);
		}
	}

	public static void AddFailed()
	{
		if(instance != null)
		{
			instance.AddFailedDelay();
		}

		// The player sync is forced even when no pickup exists.
		AccountModel.instance.SyncPlayer(forceSync: true);
	}

	private void AddFailedDelay()
	{
		GHTool.Fade(instance.noConnectionIcon.gameObject,
		            UnityEngine.Color.white,
		            UnityEngine.Color.clear,
		            5f, 0,false,null);

		// Keeps serverLock set for 5 seconds, matching the icon fade, before a retry tap is
		// accepted.
		Invoke ("AddFailedDelay2", 5);
	}

	private void AddFailedDelay2()
	{
		serverLock = false;
	}

	private void Awake()
	{
		touchableButton.OnClick += OnClickHandler;
		lwfSprite.animationStartDelegate += StartAnimHandler;
		StageLogicController.instance.StageChangedDelegate += StageChangeHandler;
	}

	private void OnDestroy()
	{
		// The controller may already be gone during scene teardown, so unsubscribing is guarded.
		if(StageLogicController.instance != null)
		{
			StageLogicController.instance.StageChangedDelegate -= StageChangeHandler;
		}
	}

	private void OnClickHandler()
	{
		// Taps are ignored until the rise and fall have finished and the idle loop plays.
		if(lwfSprite.currentAnimation != EquipmentDropAnimations.Idle)
		{
			return;
		}

		if(!serverLock)
		{
			serverLock = true;
			GHTime.instance.SyncServerTime(true, delegate(System.DateTime obj) {
				flashPS.Play();
				EquipmentController.instance.AddEquipment();
			}, delegate{
				// If time sync fails, the lock is released at once and the icon fades over 1
				// second.
				serverLock = false;
				GHTool.Fade(noConnectionIcon.gameObject,
				            UnityEngine.Color.white,
				            UnityEngine.Color.clear,
				            1, 0,false,null);
			});
		}
	}

	public void StageChangeHandler(StageType iType)
	{
		UpdateText();
	}

	public void StartAnimHandler(EquipmentDropAnimations iAnim)
	{
		UpdateText();
	}

	public void UpdateText()
	{
		if(lwfSprite.currentAnimation == EquipmentDropAnimations.Idle)
		{
			// Counts of 0 or 1 show an empty label; larger counts show text such as x3.
			if(EquipmentModel.instance.GetUncollectedEquipments () > 1)
			{
				if(numberText != null)
				{
					numberText.gameObject.SetActive(true);
					numberText.text = "x" + EquipmentModel.instance.GetUncollectedEquipments();
				}
			}
			else
			{
				if(numberText != null)
				{
					numberText.gameObject.SetActive(true);
					numberText.text = string.Empty;
				}
			}
		}
		else
		{
			if(numberText != null)
			{
				numberText.gameObject.SetActive(false);
			}
		}
	}
}
