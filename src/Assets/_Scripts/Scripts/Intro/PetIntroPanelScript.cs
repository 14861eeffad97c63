using UnityEngine;
using System.Collections;

public class PetIntroPanelScript : MonoBehaviour
{
	public TouchableButton tapButton;
	public LWFSprite petIntroPanelLwfSprite;
	public tk2dSprite blackBackground;
	public TMPro.TextMeshPro helpText;

	public TMPro.TextMeshPro translateTapText;

	System.Action completeDelegate;

	private bool canTriggerEvent;
	private int oldMask;

	void Awake()
	{
		Singleton<TouchController>.instance.touchEvent += PanelTouched;
		tapButton.OnClick += ButtonTapped;

		petIntroPanelLwfSprite.gameObject.SetActive(false);

		oldMask = Singleton<HUD>.instance.HUDCamera.cullingMask;
		Singleton<HUD>.instance.HUDCamera.cullingMask = 1 << LayerMask.NameToLayer("Nothing");

		StartCoroutine(StartPetPanelTutorial());
		helpText.text = LocalizationModel.GetLocalizedString("PET_HELP");
		helpText.gameObject.SetActive(false);

		Singleton<MonsterModel>.instance.canBeDamaged = false;

		float newAspect = GHTool.ConvertBaseOnAspect(1);
		transform.localScale = new Vector3(newAspect, newAspect, newAspect);
	}

	void Start()
	{
		if(tapButton.OnClick == null)
			tapButton.OnClick += ButtonTapped;
	}

	void OnEnable()
	{
		if (tapButton.OnClick == null)
			tapButton.OnClick += ButtonTapped;
	}

	IEnumerator StartPetPanelTutorial()
	{
		Singleton<BossTimerScript>.instance.StopTimer();

		var colorFrom = Color.clear;
		var colorTo = Color.black;

		blackBackground.color = colorFrom;

		float colorFadeTime = 0.25f;
		var timer = 0f;
		while (timer < colorFadeTime)
		{
			blackBackground.color = new Color(Mathf.Lerp(colorFrom.r, colorTo.r, (timer / colorFadeTime)),
											  Mathf.Lerp(colorFrom.g, colorTo.g, (timer / colorFadeTime)),
											  Mathf.Lerp(colorFrom.b, colorTo.b, (timer / colorFadeTime)),
											  Mathf.Lerp(colorFrom.a, colorTo.a, (timer / colorFadeTime)));

			timer += Time.deltaTime;

			yield return null;
		}

		blackBackground.color = colorTo;

		yield return new WaitForSeconds(0.25f);

		petIntroPanelLwfSprite.gameObject.SetActive(true);

		Singleton<AudioController>.instance.SoloSpecialMixer();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.LowBoom, AudioGroupEnum.Special);
		petIntroPanelLwfSprite.PlayAnimation("IntroStart", LWFAnimationClipType.PlayOnce, 0, delegate
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Shing, AudioGroupEnum.Special);
		});
		petIntroPanelLwfSprite.QueueAnimation("IntroStart2", LWFAnimationClipType.PlayOnce, 0, delegate
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Shing, AudioGroupEnum.Special);
		});
		petIntroPanelLwfSprite.QueueAnimation("IntroSpeechBubble", LWFAnimationClipType.PlayOnce, 0, delegate
		{
			helpText.gameObject.SetActive(true);
			Singleton<AudioController>.instance.PlaySound(SoundEnum.PetChirp2, AudioGroupEnum.Special);
		});
		petIntroPanelLwfSprite.QueueAnimation("IntroTap", LWFAnimationClipType.PlayOnce, 0, delegate
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.Special, 0.7f).pitch = Random.Range(0.8f, 1.5f);

			if(LocalizationModel.currentLanguage == Language.ChineseSimp)
			{
				translateTapText.transform.parent.gameObject.SetActive(true);
				Singleton<LocalizationModel>.instance.SetFont(translateTapText, Language.ChineseSimp);
			}
				

		}, Loop1Tap);


	}

	void Loop1Tap()
	{
		EnableButton();

		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.Special, 0.7f).pitch = Random.Range(0.8f, 1.5f);
		petIntroPanelLwfSprite.PlayAnimation("IntroLoop", LWFAnimationClipType.PlayOnce, 0, null, Loop2);
	}

	void Loop1NoTap()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.Special, 0.7f).pitch = Random.Range(0.8f, 1.5f);
		petIntroPanelLwfSprite.PlayAnimation("IntroLoop", LWFAnimationClipType.PlayOnce, 0, null, Loop2);
	}

	void Loop2()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.Special, 0.7f).pitch = Random.Range(0.8f, 1.5f);
		petIntroPanelLwfSprite.PlayAnimation("IntroLoop2", LWFAnimationClipType.PlayOnce, 0, null, Loop3);
	}

	void Loop3()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.Special, 0.7f).pitch = Random.Range(0.8f, 1.5f);
		petIntroPanelLwfSprite.PlayAnimation("IntroLoop3", LWFAnimationClipType.PlayOnce, 0, null, Loop1NoTap);
	}

	void EnableButton()
	{
		Invoke("ButtonTapped", 30f);
		canTriggerEvent = true;
	}

	void PanelTouched(int touchIndex, TouchType touchType, Vector3 position)
	{
		ButtonTapped();
	}

	void ButtonTapped()
	{
		if (canTriggerEvent)
		{
			canTriggerEvent = false;
			CancelInvoke();
			Singleton<HUD>.instance.HUDCamera.cullingMask = oldMask;
			Singleton<MonsterModel>.instance.canBeDamaged = true;
			if (completeDelegate != null)
			{
				completeDelegate();
			}

			Singleton<BossTimerScript>.instance.StartTimer(30 + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.BossTimer), () =>
			{
				Singleton<StageLogicController>.instance.currentStageLogic.ForfitBoss();
			});

			Singleton<AudioController>.instance.UnSoloSpecialFade();

			Destroy(gameObject);
		}
	}

	public void SetPanelCompleteDelegate(System.Action completedDelegate)
	{
		completeDelegate = completedDelegate;
	}

}
