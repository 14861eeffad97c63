using UnityEngine;
using System.Collections;

public class GameIntroScript : MonoBehaviour
{
	public LWFSprite introLWF;
	public tk2dSprite groundSprite;
	public tk2dSprite fullCover;

	public GameObject rainPS;

	public TMPro.TextMeshPro translatedTapText;

	[Header("Ground shaking")]
	public float shakeIntensity_weak = 0.5f;
	public float shakeDecary_weak = 1f;

	public float shakeIntensity_strong = 0.5f;
	public float shakeDecary_strong = 1f;

	public int currentAnimationIndex = -1;

	private int oldMask;

	private AudioSource rainLoop;

	void Start()
	{
		Singleton<AudioController>.instance.DungeonSoundOn();
		Singleton<AudioController>.instance.StopMusic(MusicEnum.ClanDungeonMusic);
		oldMask = Singleton<HUD>.instance.HUDCamera.cullingMask;
		Singleton<HUD>.instance.HUDCamera.cullingMask = 1 << LayerMask.NameToLayer("Nothing");

		PlayAnimationTap1();

		rainLoop = Singleton<AudioController>.instance.PlaySound(SoundEnum.IntroRainLoop, AudioGroupEnum.DungeonSoundEffects);
		rainLoop.loop = true;
		rainLoop.volume = 0.7f;

		Singleton<MainCamera>.instance.ShakeCamera(0.05f, 0); // Constant rain shake

		Invoke("ReadyForTap", 0.5f);

		// Touch Controller
		Singleton<TouchController>.instance.touchEvent += IntroTapped;

		Singleton<PlayerController>.instance.SetCanAttack(false);

		// Disable Monster controller
		Singleton<PlayerController>.instance.playerSprite.gameObject.SetActive(false);
		Singleton<PetController>.instance.petObject.gameObject.SetActive(false);

		Singleton<MonsterController>.instance.monsterContainer.SetActive(false);

		if (LocalizationModel.currentLanguage == Language.ChineseSimp)
		{
			translatedTapText.text = LocalizationModel.GetLocalizedString("GAME_INTRO_TAP_TEXT");
			translatedTapText.transform.parent.gameObject.SetActive(true);
		}
	}

	void ReadyForTap()
	{
		currentAnimationIndex = 0;
	}

	void PlayAnimationTap1()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.DungeonSoundEffects).pitch = Random.Range(0.8f, 1.3f);

		introLWF.PlayAnimation("One_WaitForTap1", LWFAnimationClipType.PlayOnce, 0 , null, PlayAnimationTap2);
	}

	void PlayAnimationTap2()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.DungeonSoundEffects).pitch = Random.Range(0.8f, 1.3f);

		introLWF.PlayAnimation("One_WaitForTap2", LWFAnimationClipType.PlayOnce, 0, null, PlayAnimationTap3);
	}

	void PlayAnimationTap3()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.DungeonSoundEffects).pitch = Random.Range(0.8f, 1.3f);

		introLWF.PlayAnimation("One_WaitForTap3", LWFAnimationClipType.PlayOnce, 0, null, PlayAnimationTap1);
	}

	void IntroTapped(int index, TouchType type, Vector3 pos)
	{
		if(currentAnimationIndex == 0 && type == TouchType.Began)
		{
			translatedTapText.transform.parent.gameObject.SetActive(false);

			currentAnimationIndex = 1;
			Singleton<MainCamera>.instance.StopShake();

			Singleton<AudioController>.instance.PlaySound(SoundEnum.Intro, AudioGroupEnum.DungeonSoundEffects);
			introLWF.PlayAnimation("Two_BeginIntro", LWFAnimationClipType.PlayOnce, 0, null, null);

			introLWF.QueueAnimation("Three_FadeOutBlackGround", LWFAnimationClipType.PlayOnce, 0, delegate
			{
				StartCoroutine(GroundAlphaChange(groundSprite, Color.black, new Color(0.23529411764705882352941176470588f, 0.23529411764705882352941176470588f, 0.23529411764705882352941176470588f, 1f), 0.5f));
			});
			introLWF.QueueAnimation("Four_SmallCameraShake", LWFAnimationClipType.PlayOnce, 0, delegate
			{
				CameraShakeWeak();
			});
			introLWF.QueueAnimation("Five_BigCameraShake", LWFAnimationClipType.PlayOnce, 0, delegate
			{
				CameraShakeStrong();
			});
			introLWF.QueueAnimation("Six_FadeInGroundBlack", LWFAnimationClipType.PlayOnce, 0, delegate
			{
				StartCoroutine(GroundAlphaChange(groundSprite, new Color(0.23529411764705882352941176470588f, 0.23529411764705882352941176470588f, 0.23529411764705882352941176470588f, 1f), Color.black, 1.25f));
			});


			int playIndex = 0;
			if (LocalizationModel.currentLanguage == Language.ChineseSimp)
			{
				playIndex = 140;
			}
			introLWF.QueueAnimation("Seven_StopCameraShake", LWFAnimationClipType.PlayOnce, playIndex, delegate
			{
				Singleton<MainCamera>.instance.StopShake();
				Singleton<AudioController>.instance.FadeOutSound(rainLoop, 0.1f);
			}, delegate
			{
				rainPS.SetActive(false);
				introLWF.gameObject.SetActive(false);
				groundSprite.gameObject.SetActive(false);
				fullCover.gameObject.SetActive(true);
				StartCoroutine(GroundAlphaChange(fullCover, Color.black, Color.clear, 2f, true));
			});
		}
	}

	void CameraShakeWeak()
	{
		Singleton<MainCamera>.instance.ShakeCamera(0.6f, 0.02f);
	}

	void CameraShakeStrong()
	{
		Singleton<MainCamera>.instance.ShakeCamera(0.5f, 0);
	}

	void PlayerEnter()
	{
		Singleton<PlayerController>.instance.playerSprite.gameObject.SetActive(true);
		Singleton<PlayerController>.instance.playerSprite.PlayAnimation(PlayerAnimations.LandStart, LWFAnimationClipType.PlayOnce);
		Singleton<PlayerController>.instance.playerSprite.QueueAnimation(PlayerAnimations.LendEnd, LWFAnimationClipType.PlayOnce);
		Singleton<PlayerController>.instance.playerSprite.QueueAnimation(PlayerAnimations.IdleRest1, LWFAnimationClipType.PlayOnce, 0, null, StartGame);
		Singleton<PlayerController>.instance.playerSprite.QueueAnimation(PlayerAnimations.Idle, LWFAnimationClipType.Loop, 0, () => { Singleton<PanelModel>.instance.CreatePlayerPanel(); });
	}

	void StartGame()
	{
		Singleton<PlayerController>.instance.SetCanAttack(true);

		Singleton<AudioController>.instance.PlaySound(SoundEnum.CymbalRoll, AudioGroupEnum.SoundEffects);
		Singleton<AudioController>.instance.PlaySound(SoundEnum.CymbalRoll, AudioGroupEnum.DungeonSoundEffects);

		Singleton<PetController>.instance.petObject.gameObject.SetActive(false);

		// Enable Monster controller
		Singleton<MonsterController>.instance.monsterContainer.SetActive(true);

		Singleton<MonsterController>.instance.SpawnMonster(1, MonsterClass.Normal);		// Always2 normal monster should spawn
		Singleton<HUD>.instance.HUDCamera.cullingMask = oldMask;

		Singleton<AudioController>.instance.MainGameSoundOn();

		Destroy(gameObject);
	}

	IEnumerator GroundAlphaChange(tk2dSprite sprite, Color colorFrom, Color colorTo, float time, bool startPlayer = false)
	{
		sprite.color = colorFrom;

		float colorFadeTime = time;
		var timer = 0f;
		while (timer < colorFadeTime && groundSprite != null)
		{
			sprite.color = new Color(Mathf.Lerp(colorFrom.r, colorTo.r, (timer / colorFadeTime)),
									 Mathf.Lerp(colorFrom.g, colorTo.g, (timer / colorFadeTime)),
									 Mathf.Lerp(colorFrom.b, colorTo.b, (timer / colorFadeTime)),
									 Mathf.Lerp(colorFrom.a, colorTo.a, (timer / colorFadeTime)));

			timer += Time.deltaTime;

			yield return null;
		}

		sprite.color = colorTo;

		if (startPlayer)
		{
			PlayerEnter();
		}
	}
}
