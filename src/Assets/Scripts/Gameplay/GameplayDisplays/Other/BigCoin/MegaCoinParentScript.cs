/*
 * Plays the mega coin skill effect: several coins fly out from the centre in evenly spaced
 * directions, grow, then snap back. When the first coin returns, the effect pays out coins,
 * damages the monster, shakes the camera, spawns an explosion and removes itself. Init should run
 * before Start, so the values set there are the ones used; otherwise damage 1 and coin amount 10
 * apply.
 */
using UnityEngine;

public class MegaCoinParentScript : MonoBehaviour
{
    public ParticleSystem explosionPS;

    private double damageAmount = 1;
    private double coinAmount = 10;

    private static System.Action ben;
    private float distX = 2f;

    public int maxCoins = 3;

    /// <summary>
    /// Only the first maxCoins entries are used, so maxCoins must not exceed the array length of 6.
    /// </summary>
    public GameObject[] coin = new GameObject[6];

    public void Init(double damage, double coinAmount)
    {
        damageAmount = damage;
        this.coinAmount = coinAmount;
    }

    void Start()
    {
        for (int i = 0; i < maxCoins; i++)
        {
            coin[i].transform.parent.gameObject.SetActive(true);
            // Only the first coin gets isSpawnCoin, so the sound plays once and the payout happens
            // once.
            moveCoin(coin[i], distX, maxCoins, i + 1, i == 0 ? true : false);
        }
    }

    void moveCoin(GameObject coin, float distance, int maxCoins, int coinInstanceNumber, bool isSpawnCoin)
    {
        if (isSpawnCoin)
            AudioController.instance.PlaySound(SoundEnum.BigCoin);

        // The parent is rotated and the coin moves along its local X axis, which spreads the coins
        // around a circle; with maxCoins 3 the integer angles are 120, 240 and 360.
        coin.transform.parent.transform.localEulerAngles = new Vector3(0, 0, 360/maxCoins*coinInstanceNumber);
        coin.transform.localPosition =  Vector3.zero;
        coin.transform.localScale = Vector3.zero;

        // The outward move takes 3 s, then 0.3 s to one unit further, then 0.1 s back to the
        // centre, about 3.4 s in all, before the 4 s scale tween ends.
        LeanTween.moveLocalX(coin, distance, 3).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => 
        {
            LeanTween.moveLocalX(coin, distance + 1, 0.3f).setOnComplete(() => 
            {
                LeanTween.moveLocalX(coin, 0, 0.1f).setOnComplete(() =>
                {
                    if (isSpawnCoin)
                    {
                        DestroyCoin();
                    }
                });
            });
        });
        LeanTween.scale(coin, Vector3.one, 4).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => 
        {
        });

    }
    
    /// <summary>
    /// Called only from the first coin's final tween callback; destroying this object ends the
    /// whole effect.
    /// </summary>
    void DestroyCoin()
    {
        CoinsQueue.DropBigInGame(coinAmount, new Vector3(), 20);

        StageLogicController.instance.currentStageLogic.AttackMonster(damageAmount, DamageType.ActiveSkillMegaCoin);

        MainCamera.instance.ShakeCamera(0.4f, 0.02f); 

        Instantiate(explosionPS, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }
}
