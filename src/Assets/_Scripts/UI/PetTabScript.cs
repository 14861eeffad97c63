/*
 * Drives the pet tab: the egg slot icons and collect button, the next-egg countdown, the pet
 * damage line, the auto-attack progress bar, and either a placeholder with two decorative pet
 * images or a grid of unlocked pets. Awake subscribes handlers to GameController, MenuBar,
 * PetModel and LocalizationModel events, and OnDestroy removes the GameController, PetModel and
 * LocalizationModel ones. Most model events lead to UpdatePetScrolllistUI, which rebuilds the grid
 * and then calls UpdateText, which in turn refreshes the timer and the progress bar. Collecting
 * eggs raises a screen blocker that stays up until PetModel reports that collection processing has
 * finished.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetTabScript : MonoBehaviour {
  public TMPro.TextMeshPro petDamageText;
  public tk2dUITweenItem eggSlotsTweenItem;
  public tk2dUIItem eggSlotsButton;
  public tk2dSprite eggSlotIcon1;
  public tk2dSprite eggSlotIcon2;

  public TMPro.TextMeshPro nextEggText;
  public TMPro.TextMeshPro autoAttackProgressText;
  public GameObject autoAttackProgressBar;
  public TMPro.TextMeshPro petLevelsText;
  public tk2dSlicedSprite barBGSprite;
  public tk2dSlicedSprite fillSprite;
  public TMPro.TextMeshPro autoAttackDPSText;

  public GameObject contentPet;
  public GameObject petScrollListItemPrefab;
  public GameObject petProgressListItem;
  public GameObject petGridLayout;
  public LayoutElement petGridLayoutElement;
  public ScrollRect scrollRect;
  public GameObject prePetContent;
  public GameObject imagesGO;
  public GameObject prePetImagePrefab;
  public tk2dSlicedSprite scrollBG;
  /// <summary>
  /// Filled in Awake, with the width taken from the background sprite and the height from the fill
  /// sprite, so the fill can be resized to a fraction of the full bar.
  /// </summary>
  private float BAR_PIXEL_WIDTH;
  private float BAR_PIXEL_HEIGHT;
  private List<GameObject> prePetImagesList = new List<GameObject>();
  private List<PetInfo> petsInfoList;

  /// <summary>
  /// True while the placeholder images exist, so they are added only once and are destroyed when
  /// the first pets arrive.
  /// </summary>
  private bool prePetImagesLoaded;
  private tk2dSpriteCollectionData petImageCollection;

  private bool collectEggsScreenBlockerIsUp;
  /// <summary>
  /// Kept so that only the blocker this tab raised is removed.
  /// </summary>
  private int collectEggsScreenBlockerID;

  /// <summary>
  /// Set when the pet tab opens and checked when another tab is chosen, so seen-marking runs only
  /// after the tab was actually visited.
  /// </summary>
  private bool updateListOnClose;

  protected void Awake() {
    this.BAR_PIXEL_WIDTH = this.barBGSprite.dimensions.x;
    this.BAR_PIXEL_HEIGHT = this.fillSprite.dimensions.y;
    this.prePetImagesLoaded = false;
    this.collectEggsScreenBlockerIsUp = false;

    // The egg handler also rebuilds the list, so game loading refreshes both the icons and the
    // grid.
    Singleton<GameController>.instance.GameLoadedDelegate += this.NumberOfEggsChangedHandler;
    Singleton<MenuBar>.instance.tabSwitchedDelegate += this.OnSwitchMenuBarTab;
    Singleton<PetModel>.instance.PetLevelChangedDelegate += this.PetLevelChangedHandler;
    Singleton<PetModel>.instance.ReceivedNewPetDelegate += this.ReceivedNewPetHandler;
    Singleton<PetModel>.instance.PetDamageChangedDelegate += this.PetDamageChangedHandler;
    Singleton<PetModel>.instance.NumberOfEggsChangedDelegate += this.NumberOfEggsChangedHandler;
    Singleton<PetModel>.instance.PetCollectProcessingFinishedDelegate += this.PetCollectProcessingFinishedHandler;
    Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;
  }

  void Start() {
    this.eggSlotsButton.OnClick += this.EggSlotsButtonClickedHandler;

    // Sets the egg icons and the list before any model event has fired.
    NumberOfEggsChangedHandler();

    if (Singleton<PetModel>.instance.StartedGivingPets()) {
      StartCoroutine(MoveScrollListUp());
    }

    UpdateText(LocalizationModel.currentLanguage);
    // UpdateTimer is called by name, once at once and then every second, so renaming it stops the
    // countdown.
    InvokeRepeating("UpdateTimer", 0.0f, 1.0f);
  }

  void OnDestroy() {
    Singleton<GameController>.instance.GameLoadedDelegate -= this.NumberOfEggsChangedHandler;
    Singleton<PetModel>.instance.PetLevelChangedDelegate -= this.PetLevelChangedHandler;
    Singleton<PetModel>.instance.ReceivedNewPetDelegate -= this.ReceivedNewPetHandler;
    Singleton<PetModel>.instance.PetDamageChangedDelegate -= this.PetDamageChangedHandler;
    Singleton<PetModel>.instance.NumberOfEggsChangedDelegate -= this.NumberOfEggsChangedHandler;
    Singleton<PetModel>.instance.PetCollectProcessingFinishedDelegate -= this.PetCollectProcessingFinishedHandler;
    Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= this.UpdateText;
  }

  protected void InitList() {
    this.petsInfoList = Singleton<PetModel>.instance.GetUnlockedPetsInfoListByLevel();
    for (int i = 0; i < this.petsInfoList.Count; i++) {
      this.AddPetListItem(this.petsInfoList[i]);
    }

    // Integer division rounds the pet count up to an even number, then one is added, with six as
    // the floor: 5 pets gives (6/2)*2+1 = 7, and 3 pets gives 5, which becomes 6.
    this.petGridLayoutElement.minHeight = Math.Max(6, 1 + (petsInfoList.Count + 1) / 2 * 2);
  }

  protected void AddPetListItem(PetInfo petInfo) {
    GameObject m = Instantiate(this.petScrollListItemPrefab);
    // Passing false keeps the prefab's local layout values instead of its world position.
    m.transform.SetParent(this.petGridLayout.transform, false);
    PetListItemScript petListItemScript = m.GetComponent<PetListItemScript>();
    petListItemScript.Init(petInfo);
  }

  protected void AddPrePetImage(
    PetID petID,
    Vector3 position,
    Vector3 rotation,
    Vector3 scale
  ) {
    GameObject temp = Instantiate(this.prePetImagePrefab);
    temp.transform.SetParent(this.imagesGO.transform, false);

    // The collection is loaded on first use and cached; if the load returns nothing, the prefab's
    // own sprite is left as it is.
    if (this.petImageCollection == null) {
      this.petImageCollection = Resources.Load("Collections/PetImagesCollection Data/PetImagesCollection") as tk2dSpriteCollectionData;
    }

    if (this.petImageCollection != null) {
      tk2dSprite petImageSprite = temp.GetComponent<tk2dSprite>();
      petImageSprite.SetSprite(this.petImageCollection, GHTool.GetEnumString(petID));
    }

    GHTool.RotateToLocal(temp, rotation, 0.0f, 0.0f, LeanTweenType.linear, null, null);
    GHTool.ScaleTo(temp, scale, 0.0f, 0.0f, LeanTweenType.linear, null, null);
    GHTool.MoveToLocal(temp, position, 0.0f, 0.0f, LeanTweenType.linear, null, null);

    // Kept so UpdatePetScrolllistUI can destroy these images once pets start being given.
    this.prePetImagesList.Add(temp);
  }

  private void OnSwitchMenuBarTab(Tab newTab) {
    if (newTab == Tab.TabPet) {
      this.updateListOnClose = true;
      // Clears the tab badge by subtracting its whole current count.
      Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPet, Singleton<MenuBar>.instance.GetNotificationCount(Tab.TabPet));

      if (!Singleton<PetModel>.instance.StartedGivingPets()) {
        // Sets the placeholder background colour; the colour is set again when pets begin.
        this.scrollBG.color = new Color(60.0f/255.0f, 58.0f/255.0f, 83.0f/255.0f);
      }
    } else {
      if (this.updateListOnClose) {
        // MarkAllAsSeen's result decides whether the list is rebuilt to drop the unseen state, and
        // the flag is cleared afterwards in either case.
        this.updateListOnClose = Singleton<PetModel>.instance.MarkAllAsSeen();

        if (this.updateListOnClose) {
          this.UpdatePetScrolllistUI();
        }

        this.updateListOnClose = false;
      }
    }
  }

  protected void ClearList() {
    // Destroy takes effect after the current frame, so the old items are still under the grid
    // while InitList adds the new ones.
    foreach (Transform child in this.petGridLayout.transform) {
      Destroy(child.gameObject);
    }
  }

  protected void EggSlotsButtonClickedHandler() {
    // With no eggs a click does nothing. The blocker goes up before CollectPets, and
    // PetCollectProcessingFinishedHandler removes it.
    if (Singleton<PetModel>.instance.NumberOfEggs > 0) {
      this.collectEggsScreenBlockerID = ScreenBlocker.Add(15.0f, true);
      this.collectEggsScreenBlockerIsUp = true;

      Singleton<PetModel>.instance.CollectPets();
    }
  }

  private void UpdateTimer() {
    // Shows the countdown while below the egg cap and the timer is running; otherwise a collect
    // prompt if any eggs wait, or empty text.
    if (Singleton<PetModel>.instance.NumberOfEggs != PetModel.MAX_NUMBER_OF_EGGS && Singleton<PetModel>.instance.eggTimerStarted) {
      this.nextEggText.text = GHTool.Format(LocalizationModel.GetLocalizedString("NEXT_EGG_TIME"), GHTool.ShowTimeSpanHoursMinutesSecondsNoLeadingZero(Singleton<PetModel>.instance.GetTimeLeftForNextEgg()));
    } else if (Singleton<PetModel>.instance.NumberOfEggs > 0) {
      this.nextEggText.text = LocalizationModel.GetLocalizedString("COLLECT") + "!";
    } else {
      this.nextEggText.text = string.Empty;
    }
  }

  protected void PetLevelChangedHandler(PetID petID) {
    this.UpdatePetScrolllistUI();
  }

  protected void ReceivedNewPetHandler(PetID petID) {
    // Rebuilds the grid so the new pet appears, then adds one to the tab badge.
    this.UpdatePetScrolllistUI();

    //increase notification
    Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPet, 1);
  }

  protected void PetDamageChangedHandler(double damage) {
    this.UpdateText(LocalizationModel.currentLanguage);
  }

  protected void NumberOfEggsChangedHandler() {
    // With zero eggs both icons are dimmed to alpha 0.25 and pressing does not shrink the button.
    // With one egg the first icon is lit and a press shrinks it to 0.9. At the cap both icons are
    // lit.
    if (Singleton<PetModel>.instance.NumberOfEggs <= 0) {
      this.eggSlotIcon1.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
      this.eggSlotIcon2.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
      this.eggSlotsTweenItem.onDownScale = new Vector3(1.0f, 1.0f, 1.0f);
    } else if (Singleton<PetModel>.instance.NumberOfEggs == 1) {
      this.eggSlotIcon1.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      this.eggSlotIcon2.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
      this.eggSlotsTweenItem.onDownScale = new Vector3(0.9f, 0.9f, 0.9f);
    } else if (Singleton<PetModel>.instance.NumberOfEggs >= PetModel.MAX_NUMBER_OF_EGGS) {
      this.eggSlotIcon1.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      this.eggSlotIcon2.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      this.eggSlotsTweenItem.onDownScale = new Vector3(0.9f, 0.9f, 0.9f);
    }

    // Egg changes also rebuild the whole pet list.
    this.UpdatePetScrolllistUI();
  }

  protected void PetCollectProcessingFinishedHandler() {
    // Does nothing unless this tab raised the blocker, so a finish event from elsewhere removes
    // nothing.
    if (this.collectEggsScreenBlockerIsUp) {
      ScreenBlocker.Remove(this.collectEggsScreenBlockerID);
      this.collectEggsScreenBlockerIsUp = false;
    }
  }

  protected void UpdateText(Language language) {
    Singleton<LocalizationModel>.instance.SetFont(this.petDamageText, language);
    Singleton<LocalizationModel>.instance.SetFont(this.nextEggText, language);
    Singleton<LocalizationModel>.instance.SetFont(this.autoAttackProgressText, language);
    Singleton<LocalizationModel>.instance.SetFont(this.petLevelsText, language);
    Singleton<LocalizationModel>.instance.SetFont(this.autoAttackDPSText, language);

    // The damage line stays hidden until pets have started being given.
    if (Singleton<PetModel>.instance.StartedGivingPets()) {
      this.petDamageText.text = GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDamage, true) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("PET_DAMAGE");
      this.petDamageText.gameObject.SetActive(true);
    } else {
      this.petDamageText.gameObject.SetActive(false);
    }

    // Every text refresh also refreshes the countdown and the auto-attack bar.
    this.UpdateTimer();
    this.UpdateAutoAttackProgressBar();
  }

  protected void UpdateAutoAttackProgressBar() {
    // Once total pet levels reach the server threshold, the bar is hidden and the DPS line is
    // shown instead.
    if (Singleton<PetModel>.instance.totalPetLevels >= ServerVarsModel.petAutoAttackLevel) {
      this.autoAttackProgressText.text = "<#F6B515>" + LocalizationModel.GetLocalizedString("AUTO_ATTACK_ACTIVE") + "</color>";
      this.autoAttackProgressBar.SetActive(false);

      this.autoAttackDPSText.gameObject.SetActive(true);
      this.autoAttackDPSText.text = GHTool.Format(LocalizationModel.GetLocalizedString("PET_AUTO_ATTACK_DPS"), "<#FFA030>" + GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDPS, true) + "</color>");
    } else {
      this.autoAttackProgressText.text = LocalizationModel.GetLocalizedString("AUTO_ATTACK_PROGRESS");

      StringBuilder sb = new StringBuilder();
      sb.Append(Singleton<PetModel>.instance.totalPetLevels);
      sb.Append("/");
      sb.Append(ServerVarsModel.petAutoAttackLevel.ToString());
      sb.Append(" ");
      sb.Append(LocalizationModel.GetLocalizedString("PET_LEVELS"));
      this.petLevelsText.text = sb.ToString();

      // For example, 12 of 40 levels gives 0.3, so the fill is 0.3 of the bar's width at full
      // height.
      float percentage = (float)Singleton<PetModel>.instance.totalPetLevels / (float)ServerVarsModel.petAutoAttackLevel;
      this.fillSprite.dimensions = new Vector2(percentage * this.BAR_PIXEL_WIDTH, this.BAR_PIXEL_HEIGHT);
    }
  }

  /// <summary>
  /// Switches between the placeholder mode, used before any pet is given, and the pet grid mode.
  /// </summary>
  protected void UpdatePetScrolllistUI() {
    if (!Singleton<PetModel>.instance.StartedGivingPets()) {
      this.prePetContent.SetActive(true);
      this.petProgressListItem.SetActive(false);
      this.petGridLayout.SetActive(false);

      if (!this.prePetImagesLoaded) {
        this.AddPrePetImage(
          PetID.Pet1, 
          new Vector3(-0.2859221f, 2.200887f, 0.0f),
          new Vector3(0.0f, 0.0f, -14.077f),
          new Vector3(1.3f, 1.3f, 1.0f)
        );

        this.AddPrePetImage(
          PetID.Pet5,
          new Vector3(-3.298682f, 0.4598348f, 0.0f),
          new Vector3(0.0f, 0.0f, 24.326f),
          new Vector3(0.9f, 0.9f, 1.0f)
        );

        this.prePetImagesLoaded = true;
      }
    } else {
      // On the first call after pets begin, the grid background colour is set, the list scrolls to
      // the top, and the placeholder images are destroyed.
      if (this.prePetImagesLoaded) {
        this.scrollBG.color = new Color(32.0f/255.0f, 32.0f/255.0f, 41.0f/255.0f);

        // Coroutines cannot start on an inactive object; Start does the same scroll when pets have
        // already begun.
        if (this.gameObject.activeInHierarchy) {
          StartCoroutine(MoveScrollListUp());
        }

        for (int i = 0; i < this.prePetImagesList.Count; i++) {
          Destroy(this.prePetImagesList[i]);
        }
        this.prePetImagesList.Clear();

        this.prePetImagesLoaded = false;
      }

      this.prePetContent.SetActive(false);
      this.petProgressListItem.SetActive(true);
      this.petGridLayout.SetActive(true);

      // The grid is fully rebuilt on each call instead of being updated item by item.
      this.ClearList();
      this.InitList();
      this.UpdateText(LocalizationModel.currentLanguage);
    }
  }

  IEnumerator MoveScrollListUp() {
    // Waiting until the end of the frame lets the layout take in the new items before the list is
    // set to the top (1.0).
    yield return new WaitForEndOfFrame();

    this.scrollRect.verticalNormalizedPosition = 1.0f;
  }
}
