/*
 * Animates the clan ship: it moves the ship on and off screen, bobs it, shows sailors, fires the
 * cannon for crates and projectile attacks, and runs the ship's quick-time prompt. Movement code
 * writes shipCenter rather than the transform. BobShipUpAndDown copies shipCenter plus a bob
 * offset to the transform each frame, so entry, exit and Recoil show only while that loop runs. A
 * four-value state guards entry and exit, so a repeated call does not restart an animation in
 * progress, and an opposite call reverses it from where it is. Crates wait in cratesLeft and are
 * fired one at a time: spawningCrate holds back the next shot until the current shot's callback
 * spawns its crate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public class ClanShipScript : MonoBehaviour
{
  private enum ClanShipStates
  {
    EXITED,
    EXITING,
    ENTERING,
    ENTERED
  }

  /// <summary>
  /// Number of active entries in sailors, which is also the index of the next sailor to activate.
  /// </summary>
  public int numSailorsOnShip { get; private set; }

  public LWFSprite ship;
  public LWFSprite cannon;
  public LWFSprite[] sailors;
  public GameObject cratePrefab;

  /// <summary>
  /// Anchor that the bob loop follows; entry and exit move it between offScreenPoint and
  /// visiblePoint.
  /// </summary>
  public Vector3 shipCenter = new Vector3(-7.75f, 5.36f, 0);
  public Vector3 offScreenPoint = new Vector3(-7.75f, 5.36f, 0);
  public Vector3 visiblePoint = new Vector3(-4.91f, 5.36f, 0);
  /// <summary>
  /// Bob phase advances by deltaTime / period, so larger values slow the bob.
  /// </summary>
  public float period = 0.5f;
  public float amplitude = 0.2f;
  public float angleBounds = 15f;
  public float offset = 0.15f;
  public TouchableButton tapButton;
  public ParticleSystem tapPS;
  /// <summary>
  /// frac moves through 0..π/2 at 1 / timeToFloatIn per second, so a full entry or exit takes about
  /// 1.57 * timeToFloatIn seconds.
  /// </summary>
  public float timeToFloatIn;
  
  private bool bobbing;
  private ClanShipStates state;
  private AudioSource clanShipQTELoop;
  public HelperProjectile shipProjectile = null;
  /// <summary>
  /// Pool that CreateProjectile draws from; each projectile is handed the queue in DoAttack.
  /// </summary>
  protected Queue<HelperProjectile> allProjectiles = new Queue<HelperProjectile>();
  /// <summary>
  /// Crates still to be fired, in order; index 0 is next.
  /// </summary>
  private List<Crate> cratesLeft = new List<Crate>();
  /// <summary>
  /// True while the cannon shot for a crate is in progress.
  /// </summary>
  private bool spawningCrate;
  
  void Start()
  {
    QTEController.instance.OnQTEReady += OnQTEReady;
    QTEController.instance.OnQTEExpired += OnQTEExpired;

    tapButton.OnClick += OnQTEButtonPressed;
    tapButton.gameObject.SetActive(false);
    tapPS.gameObject.SetActive(false);
    
    StartIdleLWFs();
    StartCoroutine("BobShipUpAndDown");
  }

  void OnEnable()
  {
    // Deactivating the object stops its coroutines, so when crates are still queued, the flag a
    // cut-off shot may have left set is cleared and spawning restarts.
    if (cratesLeft.Count > 0)
    {
      spawningCrate = false;
      StartCoroutine("SpawnCrates");
    }
  }

  public void EnterClanShip()
  {
    // ENTERED and ENTERING do nothing. An exit in progress is stopped, and the entry resumes from
    // the current shipCenter.
    switch (state)
    {
      case ClanShipStates.ENTERED:
        break;
      case ClanShipStates.ENTERING:
        break;
      case ClanShipStates.EXITING:
        //stop exit animation
        StopCoroutine("ClanShipExitScreen");
        //start entering
        StartCoroutine("ClanShipEnterScreen");
        break;
      case ClanShipStates.EXITED:
        //start entering
        StartCoroutine("ClanShipEnterScreen");
        break;
    }
  }

  public void ExitClanShip()
  {
    // Mirrors EnterClanShip: an entry in progress is stopped and reversed from the current
    // position.
    switch (state)
    {
      case ClanShipStates.ENTERED:
        //start exiting
        StartCoroutine("ClanShipExitScreen");
        break;
      case ClanShipStates.ENTERING:
        //stop entering
        StopCoroutine("ClanShipEnterScreen");
        //start exiting
        StartCoroutine("ClanShipExitScreen");
        break;
      case ClanShipStates.EXITED:
        break;
      case ClanShipStates.EXITING:
        break;
    }
  }

  private IEnumerator SpawnCrates()
  {
    while (cratesLeft.Count > 0)
    {
      // Waits until the previous shot's callback clears the flag.
      while (spawningCrate)
      { 
        yield return null;
      }

      spawningCrate = true;
      // The crate is removed from the queue as soon as its shot starts, before the crate itself
      // appears.
      MakeItRainClan(cratesLeft[0].fromClan, cratesLeft[0].userName);
      cratesLeft.RemoveAt(0);
    }
  }

  public void AddMakeItRainClanCrate(bool fromClan, string userName)
  {
    // A non-empty list means a SpawnCrates loop is already running and will reach the new crate,
    // so the coroutine is started only when the list was empty.
    if (cratesLeft.Count <= 0)
    {
      cratesLeft.Add(new Crate(fromClan, userName));
      StartCoroutine("SpawnCrates");
    }
    else
    {
      cratesLeft.Add(new Crate(fromClan, userName));
    }
  }

  void MakeItRainClan(bool fromClan, string userName)
  {
    spawningCrate = true;
    cannon.PlayAnimation("CannonShootStart", LWFAnimationClipType.PlayOnce, 0, null, null);
    // The delegate given with CannonShootEnd spawns the crate and clears spawningCrate, which lets
    // SpawnCrates fire the next one.
    cannon.QueueAnimation("CannonShootEnd", LWFAnimationClipType.PlayOnce, 0, delegate() {
      SpawnCrate(fromClan, userName); spawningCrate = false;
    }, null);
    cannon.QueueAnimation("CannonIdle", LWFAnimationClipType.Loop, 0, null, null);
  }

  void SpawnCrate(bool fromClan, string userName)
  {
    // x is random in [-1, 1]; z follows the same stacking as ReorderCrateZOrder, so with 2 crates
    // on screen the new one gets -14.7.
    CrateButtonScript button = GameObject.Instantiate(cratePrefab, new Vector3(Random.Range(-1f, 1f), 0, -14.5f - ClanShipController.instance.cratesOnScreen.Count * 0.1f), Quaternion.identity).GetComponent<CrateButtonScript>();
    button.cannon = cannon.gameObject;
    StartCoroutine("Recoil");
    button.LaunchCrate();
    button.Init(fromClan, userName);
  }

  #region Screen Transitions

  IEnumerator ClanShipEnterScreen()
  {
    state = ClanShipStates.ENTERING;

    // The entry sound plays only after the game has loaded; its source is kept in clanShipQTELoop,
    // so StopQTELoop can fade it.
    if (GameController.isGameLoaded)
    {
      clanShipQTELoop = AudioController.instance.PlaySound(SoundEnum.ClanShipEnter, AudioGroupEnum.SoundEffects);
    }

    // The bob loop has to run for shipCenter changes to move the ship.
    if (!bobbing)
      StartCoroutine("BobShipUpAndDown");

    float moveInterval = 1f / timeToFloatIn;
    // Resumes from the current position: from off screen frac is 0, and from halfway it is
    // asin(0.5) = π/6. Position follows sin(frac), so the motion eases out near the visible point.
    float frac = Mathf.Asin((shipCenter - offScreenPoint).magnitude / (visiblePoint - offScreenPoint).magnitude);

    // At frac = π/2, sin is 1, which is the visible point.
    while (frac < Mathf.PI / 2)
    {
      shipCenter = Vector3.Lerp(offScreenPoint, visiblePoint, Mathf.Sin(frac));
      frac += moveInterval * Time.deltaTime;
      yield return null;
    }

    // Snaps exactly, since the last step can stop short.
    shipCenter = visiblePoint;
    yield return null;
    state = ClanShipStates.ENTERED;
    yield break;
  }

  IEnumerator ClanShipExitScreen()
  {
    state = ClanShipStates.EXITING;
    AudioController.instance.PlaySound(SoundEnum.ClanShipEnter, AudioGroupEnum.SoundEffects);

    float moveInterval = 1f / timeToFloatIn;
    // Same resume rule as entry, but frac counts down to 0, where sin is 0 and the ship is off
    // screen.
    float frac = Mathf.Asin((shipCenter - offScreenPoint).magnitude / (visiblePoint - offScreenPoint).magnitude);

    while (frac > 0)
    {
      shipCenter = Vector3.Lerp(offScreenPoint, visiblePoint, Mathf.Sin(frac));
      frac -= moveInterval * Time.deltaTime;
      yield return null;
    }

    shipCenter = offScreenPoint;
    // Clearing bobbing lets the next entry restart the bob loop.
    if (bobbing)
    {
      StopCoroutine("BobShipUpAndDown");
      bobbing = false;
    }
    // With bobbing stopped, the transform is placed directly.
    transform.position = offScreenPoint;
    // ClanShipController.EnterShip reactivates the object before the next entry.
    gameObject.SetActive(false);

    state = ClanShipStates.EXITED;
    yield return null;
    yield break;
  }


  #endregion
  
  #region LWF and QTE
  
  void StartIdleLWFs()
  {
    ship.PlayAnimation("Boat", LWFAnimationClipType.Loop, 0, null, null);

    // Starts the idle loop only when the cannon is not already playing, so a shot in progress is
    // not cut off.
    if (!cannon.isPlaying)
      cannon.PlayAnimation("CannonIdle", LWFAnimationClipType.Loop, 0, null, null);
  }

  void OnQTEReady(QTEType type)
  {
    // These events fire for every QTE type, so the others are ignored.
    if (type != QTEType.ClanShip)
      return;

    clanShipQTELoop = AudioController.instance.PlaySound(SoundEnum.ClanShipLoop, AudioGroupEnum.SoundEffects);
    // The loop keeps playing until the prompt expires or is tapped; both call StopQTELoop.
    clanShipQTELoop.loop = true;
    tapButton.gameObject.SetActive(true);
    tapPS.gameObject.SetActive(true);
  }

  void OnQTEExpired(QTEType type)
  {
    if (type != QTEType.ClanShip)
      return;

    StopQTELoop();
    tapButton.gameObject.SetActive(false);
    tapPS.gameObject.SetActive(false);
  }

  void OnQTEButtonPressed()
  {
    StopQTELoop();
    tapButton.gameObject.SetActive(false);
    tapPS.gameObject.SetActive(false);

    PlayerController.instance.ShowClanPlayer(30, 15);
  }

  #endregion
  #region ClanShip Sailors
  public void SetNumberOfSailorsOnShip(int num)
  {
    // Adds or removes one sailor per step until the count equals num; going from 2 to 5 activates
    // sailors[2] to sailors[4]. num must stay within 0..sailors.Length, since each step indexes
    // sailors.
    if (num > numSailorsOnShip)
    {
      while (num-numSailorsOnShip > 0)
      {
        AddSailorToShip();
      }
    }
    else if (num < numSailorsOnShip)
    {
      while (num - numSailorsOnShip < 0)
      {
        SubtractSailorFromShip();
      }
    }
  }

  void AddSailorToShip()
  {
    sailors[numSailorsOnShip].gameObject.SetActive(true);
    // Animation names are one-based: sailors[0] plays "Sailor1".
    sailors[numSailorsOnShip].PlayAnimation("Sailor" + (numSailorsOnShip + 1), LWFAnimationClipType.Loop, 0, null, null);
    numSailorsOnShip++;
  }
  
  void SubtractSailorFromShip()
  {
    // Decrements first so the index points at the last active sailor.
    numSailorsOnShip--;
    sailors[numSailorsOnShip].gameObject.SetActive(false);
  }
  #endregion

  #region ClanShipMovement
  IEnumerator BobShipUpAndDown()
  {
    bobbing = true;
    float t = 0;

    while (true)
    {
      t += Time.deltaTime / period;

      // Tilt is sin(t + offset) * angleBounds degrees while height bobs by cos(t) * 0.11, so
      // offset shifts the tilt's phase against the rise and fall.
      transform.rotation = Quaternion.AngleAxis(Mathf.Sin(t + offset) * angleBounds, Vector3.back);
      transform.position = shipCenter + Mathf.Cos(t) * 0.11f * Vector3.up;

      yield return null;
    }
  }
  #endregion

  
  void StopQTELoop()
  {
    // Fades over 0.75 seconds; clearing the field makes a second call do nothing.
    if (clanShipQTELoop != null)
    {
      AudioController.instance.FadeOutSound(clanShipQTELoop, 0.75f, true);
      clanShipQTELoop = null;
    }
  }

  public void Attack(double dmg)
  {
    // The cannon does not fire at enemies while crates are still queued.
    if (cratesLeft.Count == 0)
    {
      // The projectile is created from the delegate passed with CannonShootStart.
      cannon.PlayAnimation("CannonShootStart", LWFAnimationClipType.PlayOnce, 0, null, delegate ()
      {
        CreateProjectile(dmg);
      });
      cannon.QueueAnimation("CannonShootEnd", LWFAnimationClipType.PlayOnce, 0, null, null);
      cannon.QueueAnimation("CannonIdle", LWFAnimationClipType.Loop, 0, null, null);
    }
  }

  #region attack functionality
  // Helper Attack Functionality
  protected void CreateProjectile(double iDamage)
  {
    StartCoroutine("Recoil");
    AudioController.instance.PlaySound(SoundEnum.MagicLaunch);
    HelperProjectile projectile = null;
    Vector3 projectPos = new Vector3(shipProjectile.transform.position.x, shipProjectile.transform.position.y, 3f);
    // A projectile already in the pool is reused; otherwise a copy of shipProjectile is made and
    // parented under HelperController.projectileParent.
    if (allProjectiles.Count > 0)
    {
      projectile = allProjectiles.Dequeue();
    }
    else
    {
      GameObject projectObj = GameObject.Instantiate(shipProjectile.gameObject, projectPos, shipProjectile.transform.rotation);
      projectile = projectObj.GetComponent<HelperProjectile>();
      projectObj.transform.SetParent(HelperController.instance.projectileParent);
    }

    if (projectile != null)
    {
      // Each shot starts from the shipProjectile template's position at depth 3.
      projectile.initialTransform = shipProjectile.transform;
      projectile.transform.position = new Vector3(shipProjectile.transform.position.x, shipProjectile.transform.position.y, 3f);
      projectile.gameObject.SetActive(true);
      projectile.DoAttack(iDamage, allProjectiles);
    }
  }

  #endregion

  IEnumerator Recoil()
  {
    // Moves shipCenter by (-0.1, 0.1) at once, then lerps it back over 0.3 seconds.
    Vector3 recoilVec = new Vector3(-0.1f, 0.1f, 0);
    Vector3 orgShipCenter = shipCenter;
    Vector3 newShipVec = shipCenter + recoilVec;
    float frac = 0;

    while (frac < 1)
    {
      shipCenter = Vector3.Lerp(newShipVec, orgShipCenter, frac);
      yield return null;
      frac += Time.deltaTime / 0.3f;
    }

    yield return null;
    // Ends exactly at the centre the recoil started from.
    shipCenter = orgShipCenter;
  }
}
