using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays the reward screens (MultiAnimationScreen, TokenRewardScreenScript) one after the other, in the order they were queued.
/// </summary>
public class RewardAnimationController : Singleton<RewardAnimationController>
{
    public GameObject multiAnimationScreenPrefab;
    public GameObject tokenRewardScreenPrefab;

    private Queue<BaseAnimation> queuedAnimations = new Queue<BaseAnimation>();
    private BaseAnimation currentAnimation;

    public void QueueMultiRewardAnimation(List<RewardAnimationInfo> iRewardAnimationInfoList, Action iEntireAnimationEndedAction = null, int iNumberOfRewardsPerScreen = 5)
    {
        MultiAnimationScreen screen = CreateScreen(multiAnimationScreenPrefab).GetComponent<MultiAnimationScreen>();
        screen.AddRewardAnimation(iRewardAnimationInfoList, iEntireAnimationEndedAction, iNumberOfRewardsPerScreen);
        Queue(screen);
    }

    public void QueueMultiRewardAnimation(RewardAnimationType iRewardAnimationType, string iName = null, string iImageName = null, Action iPSEndedAction = null, int iRewardValue = 2, Action iEntireAnimationEndedAction = null)
    {
        List<RewardAnimationInfo> list = new List<RewardAnimationInfo>();
        list.Add(new RewardAnimationInfo(iRewardAnimationType, iName, iImageName, iPSEndedAction, iRewardValue));
        QueueMultiRewardAnimation(list, iEntireAnimationEndedAction);
    }

    public void QueueTokenAnimation(TokenRewardAnimationInfo iTokenAnimation, Action iAnimationEndedAction = null)
    {
        QueueTokenAnimation(iTokenAnimation.oldCount, iTokenAnimation.newCount, iTokenAnimation.chestString, iAnimationEndedAction);
    }

    public void QueueTokenAnimation(int iOldCount, int iNewCount, string iChestString, Action iAnimationEndedAction)
    {
        TokenRewardScreenScript screen = CreateScreen(tokenRewardScreenPrefab).GetComponent<TokenRewardScreenScript>();
        screen.Init(iOldCount, iNewCount, iChestString);
        if (iAnimationEndedAction != null)
        {
            screen.animationEndedDelegate += iAnimationEndedAction;
        }
        Queue(screen);
    }

    private GameObject CreateScreen(GameObject iPrefab)
    {
        GameObject screenGO = Instantiate(iPrefab);
        if (Singleton<HUD>.instance != null)
        {
            screenGO.transform.SetParent(Singleton<HUD>.instance.transform, false);
        }
        return screenGO;
    }

    private void Queue(BaseAnimation iAnimation)
    {
        iAnimation.animationEndedDelegate += AnimationEndedHandler;
        iAnimation.gameObject.SetActive(false);
        queuedAnimations.Enqueue(iAnimation);

        if (currentAnimation == null)
        {
            PlayNext();
        }
    }

    private void AnimationEndedHandler()
    {
        currentAnimation = null;
        PlayNext();
    }

    private void PlayNext()
    {
        while (currentAnimation == null && queuedAnimations.Count > 0)
        {
            currentAnimation = queuedAnimations.Dequeue();
        }

        if (currentAnimation != null)
        {
            currentAnimation.DoAnimation();
        }
    }
}
