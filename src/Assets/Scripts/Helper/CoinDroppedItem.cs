/*
 * Coin pickup that can also be collected by a swipe passing near it while it lies on the ground.
 * When it flies, it plays one of two particle effects depending on wasDroppedIn, and it can switch
 * its sprite between two preset scales.
 */
using UnityEngine;

public class CoinDroppedItem : DroppedItem
{
  //particle coin
  public ParticleSystem coinFromDroppedPS;
  //particle coin 2
  public ParticleSystem coinFromInactiveGoldPS;
  public tk2dSprite sprite;
  public Vector3 smallScale, bigScale;

  public void Awake()
  {
    base.Awake();
    TouchController.instance.SwipeAttackedDelegate += SwipeHandler;
  }

  private void SwipeHandler(Vector3 position)
  {
    if (!onGound)
    {
      return;
    }

    Vector3 srcPosition = transform.position;
    // Converting to Vector2 drops z, so the swipe has to pass within about 1.41 units in x and y
    // (squared distance under 2).
    if (Vector2.SqrMagnitude(position - srcPosition) < 2f)
    {
      Collect();
    }
  }

  private void OnDestroy()
  {
    TouchController.instance.SwipeAttackedDelegate -= SwipeHandler;
  }

  public override void Fly(Vector3 startPos, Vector3 targetPos)
  {
    base.Fly(startPos, targetPos);
    if (!wasDroppedIn)
    {
      coinFromInactiveGoldPS.gameObject.SetActive(true);
      coinFromInactiveGoldPS.Play();
    }
    else
    {
      coinFromDroppedPS.Play();
    }
  }

  public void MakeBigCoin()
  {
    sprite.scale = bigScale;
  }

  public void MakeSmallCoin()
  {
    sprite.scale = smallScale;
  }
}
