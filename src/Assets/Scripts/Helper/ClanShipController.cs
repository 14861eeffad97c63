/*
 * Keeps one clan ship on screen in step with the clan's member count and tracks the crates it has
 * fired. When the count changes, SetNumSailorsFromNumClanMembers creates or reactivates the ship,
 * sets its sailors and starts a repeating Attack. At zero members it takes the ship off screen and
 * cancels the attack. Crates on screen live in cratesOnScreen; they are saved as Crate values and
 * replayed through ClanMakeItRain on load, which works only after the ship has entered. Theme
 * changes swap the ship's texture, but only once the game-loaded event has fired.
 */
using System.Collections;
using UnityEngine;
using LWF;
using LWF.CombinedMeshRenderer;

/// <summary>
/// Who a crate came from; a list of these is what gets saved and replayed for the crates on screen.
/// </summary>
public struct Crate
{
  public bool fromClan;
  public string userName;

  public Crate(bool fromClan, string userName)
  {
    this.fromClan = fromClan;
    this.userName = userName;
  }
}

public class ClanShipController : Singleton<ClanShipController>, ISavable<ISavableGlobal>, ISavableGlobal
{
  /// <summary>
  /// Index 0 is the first crate clicked by CollectExtraCrates, and each index also sets that
  /// crate's depth in ReorderCrateZOrder.
  /// </summary>
  public System.Collections.Generic.List<CrateButtonScript> cratesOnScreen = new System.Collections.Generic.List<CrateButtonScript>();

  private ClanShipScript clanShipInstance;
  private bool shipEntered;
  private int numberOfPlayersInClan;
  private bool canChangeShipTheme;

  public void CollectExtraCrates()
  {
    // Clicks the oldest crates until the count is at most the server limit; with 7 crates and a
    // limit of 5, the first two are collected.
    while (cratesOnScreen.Count > ServerVarsModel.numberOfClanCratesOnStage)
    {
      CrateButtonScript button = cratesOnScreen[0];
      button.HandleButtonClick();
      cratesOnScreen.Remove(button);
    }

    // Removals shift the indices, so the remaining crates are restacked.
    ReorderCrateZOrder();
  }

  void ReorderCrateZOrder()
  {
    int cratesCount = cratesOnScreen.Count;
    for (int i = 0; i < cratesCount; i++)
    {
      // z is -14.5 - 0.1 * index, so index 0 sits at -14.5 and index 2 at -14.7, matching the
      // depth SpawnCrate gives new crates.
      cratesOnScreen[i].gameObject.transform.position = new Vector3(cratesOnScreen[i].gameObject.transform.position.x, cratesOnScreen[i].gameObject.transform.position.y, -14.5f - i * 0.1f);
    }
  }

  #region ISavable implementation

  public void Awake()
  {
    ClanModel.instance.CurrClanMemberNumberChanged += SetNumSailorsFromNumClanMembers;
    GameController.instance.GameLoadedDelegate += LetClanShipChange;
  }
  
  void OnDestroy()
  {
    GameController.instance.GameLoadedDelegate -= LetClanShipChange;
  }

  void LetClanShipChange()
  {
    // ChangeClanShipTheme ignores requests until this flag is set.
    canChangeShipTheme = true;
  }

  public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
  {
    System.Collections.Generic.List<Crate> crateInfo = new System.Collections.Generic.List<Crate>();

    foreach (CrateButtonScript crateButton in cratesOnScreen)
    {
      crateInfo.Add(crateButton.GetCrateInfo());
    }

    // LoadFromSaveDict reads back the same key.
    saveDict.Add("cratesOnScreen", crateInfo);
  }

  public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
  {
    // Replays saved crates only when none are on screen, so a load does not add copies of crates
    // already showing.
    if (cratesOnScreen.Count == 0)
    {
      System.Collections.Generic.List<Crate> crateInfo = saveDict.GetValueOrDefault("cratesOnScreen", new System.Collections.Generic.List<Crate>());
      foreach (Crate crate in crateInfo)
      {
        // Each crate goes through ClanMakeItRain, so if the ship has not entered yet, it is logged
        // and not respawned.
        ClanMakeItRain(crate.fromClan, crate.userName);
      }
    }
  }

  #endregion


  #region Clan Ship

  void ExitShip()
  {
    clanShipInstance.ExitClanShip();

    shipEntered = false;
    // Stops the repeating Attack that EnterShip started.
    CancelInvoke("Attack");
  }

  void EnterShip()
  {
    if (clanShipInstance == null)
    {
      // On first entry the prefab is loaded and placed off screen; shipCenter starts there too, so
      // the entry animation begins from its starting point.
      clanShipInstance = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/ClanShip"), Vector3.zero, Quaternion.identity).GetComponent<ClanShipScript>();
      clanShipInstance.transform.position = clanShipInstance.offScreenPoint;
      clanShipInstance.shipCenter = clanShipInstance.offScreenPoint;
      clanShipInstance.EnterClanShip();
    }
    else
    {
      // The exit animation deactivates the ship's object, so it has to be reactivated before
      // entering again.
      if (!clanShipInstance.gameObject.activeSelf)
        clanShipInstance.gameObject.SetActive(true);

      clanShipInstance.EnterClanShip();
    }
    
    shipEntered = true;
    // The first attack comes after one clanShipAttackRate delay, then one per clanShipAttackRate
    // seconds.
    InvokeRepeating("Attack", ServerVarsModel.clanShipAttackRate, ServerVarsModel.clanShipAttackRate);
  }

  public int GetNumSailorsOnShip()
  {
    // Requires that EnterShip has already created the ship.
    return clanShipInstance.numSailorsOnShip;
  }

  public void ClanMakeItRain(bool fromClan, string userName)
  {
    if (clanShipInstance == null)
    {
      GHDebug.LogError("Clan ship instance is null while trying to use ClanMakeItRain");
      return;
    }

    if (!shipEntered)
    {
      GHDebug.LogError("Clan ship must be set to have at least 1 person in clan (including player) to use ClanMakeItRain");
      return;
    }

    clanShipInstance.AddMakeItRainClanCrate(fromClan, userName);
  }

  public void SetNumSailorsFromNumClanMembers(int numInClan)
  {
    // The unclamped count is stored before the parameter is clamped to 0..50.
    numberOfPlayersInClan = numInClan;
    numInClan = Mathf.Clamp(numInClan, 0, 50);

    // With no ship and no members there is nothing to hide.
    if (numInClan == 0 && clanShipInstance == null)
      return;

    if (numInClan == 0)
    {
      clanShipInstance.SetNumberOfSailorsOnShip(0);
      
      if (shipEntered)
        ExitShip();

      return;
    }
    else
    {
      if (!shipEntered)
        EnterShip();

      // Sailors are ceil((n - 1) / 5): 1 member gives 0, 2 to 6 give 1, 7 gives 2, and the 50 cap
      // gives 10.
      clanShipInstance.SetNumberOfSailorsOnShip(Mathf.CeilToInt((numInClan-1) / 5f));
    }
  }

  public void Attack()
  {
    if (!shipEntered)
      return;

    // Without a clan the ship leaves instead of firing.
    if (ClanModel.instance.myClan != null)
    {
      double damage = ClanModel.instance.GetClanShipAttackDamage();
      clanShipInstance.Attack(damage);
    }
    else
      ExitShip();
  }

  #endregion

  #region Theme

  public void ChangeClanShipTheme(BackgroundType backgroundType)
  {
    // Needs both an existing ship and the game-loaded flag.
    if (clanShipInstance != null && canChangeShipTheme)
      StartCoroutine(ClanShipThemeChange(GetClanShipColor(backgroundType)));
  }

  IEnumerator ClanShipThemeChange(string colorName)
  {
    yield return new WaitForEndOfFrame();
    CombinedMeshComponent lwfRender = clanShipInstance.ship.GetComponentInChildren<CombinedMeshComponent>();
    // The current sheet texture is unloaded before the new one is assigned.
    Resources.UnloadAsset(lwfRender.GetComponent<Renderer>().gameObject.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
    
    clanShipInstance.ship.UseCombinedMeshRenderer();
    // The colour suffix from GetClanShipColor is added to the sheet name to choose the bundled
    // texture.
    lwfRender.GetComponent<Renderer>().gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", AssetBundleController.instance.LoadAsset<Texture2D>("lwf", "Assets/BundledAssets/LWF/ClanBoat/ClanShip_sheet" + colorName + ".png"));
  }

  /// <summary>
  /// Backgrounds not listed get no suffix.
  /// </summary>
  public string GetClanShipColor(BackgroundType backgroundType)
  {
    switch (backgroundType)
    {
      case BackgroundType.EnchantedForest:
        return "_green";
      case BackgroundType.FalloutLand:
      case BackgroundType.FlamingCavern:
      case BackgroundType.BushidoValley:
        return "_red";
      case BackgroundType.ArcaneFields:
      case BackgroundType.MechFactory:
        return "_purple";
      default:
        return string.Empty;
    }
  }

  #endregion
}
