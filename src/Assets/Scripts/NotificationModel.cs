/*
 * Shows stacked notifications at the top of the HUD. Each new one slides in from the left, the
 * older ones are pushed down by its height, and anything beyond three is removed. A coroutine
 * prunes destroyed entries every 5 seconds. Crate drop notifications go to a separate layout group
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationModel : Singleton<NotificationModel> {
	public GameObject fairyRewardBarLayoutGroup;
	public GameObject notificationPrefab;
	private List<Notification> allNotifications;

    public float notificationAnimationSpeed = 0.2f;

	void Awake() {
		allNotifications = new List<Notification>();
	}

	void Start() {
		StartCoroutine("RemoveEmptyTextLoop");
	}

    void OnDestroy() {
        // Stopping by name works only because Start began the coroutine with the same string.
        StopCoroutine("RemoveEmptyTextLoop");    
    }

	private IEnumerator RemoveEmptyTextLoop() {
		WaitForSeconds waitTime = new WaitForSeconds(5f);

		while(true) {
			yield return waitTime;

			for(int i = allNotifications.Count - 1; i >= 0; i--) {
				// Destroyed Unity objects compare equal to null, so this drops notifications that
				// timed out or were removed as overflow.
				if (allNotifications[i] == null) {
					allNotifications.RemoveAt(i);
				}
			}
		}
	}

    public void ShowNotification(string iMessage, float iDestroyTime = 5) {
        //create new notification
        Notification notification = Instantiate(this.notificationPrefab).GetComponent<Notification>();
        notification.InitWithText(iMessage, iDestroyTime);

        //animate other notifications moving towards bot because of new notification
        float xPosition = Singleton<HUD>.instance.HUDCamera.orthographicSize + Singleton<HUD>.instance.gameObject.transform.localPosition.y - notification.height / 2;
        MoveInNotification(notification.gameObject, new Vector3(0, xPosition, -55f));
        // The others are pushed before the new one is added to the list, so the new one is not
        // moved itself.
        PushAllNotifications(notification.height);
        allNotifications.Add(notification);
    }

    private void MoveInNotification(GameObject notificationGO, Vector3 notificationPosition) {
        Vector3 startPos = notificationPosition;
        startPos.x = -Singleton<HUD>.instance.HUDCamera.orthographicSize * 2; // move off screen to the left a bit more than the camera size

        GHTool.Move(notificationGO, startPos, notificationPosition, this.notificationAnimationSpeed, 0, LeanTweenType.linear);
    }

    private void PushAllNotifications(float moveAmount) {
        // Walks from newest to oldest. The two newest existing notifications move down and any
        // older ones are destroyed, so three show counting the new one. With four existing, the
        // two newest move and the two oldest go.
        int check = 3;//Up to 3 notifications allowed
        for (int i = allNotifications.Count - 1; i >= 0; i--) {
            Notification notification = allNotifications[i];
            if (notification != null) {
                if (check > 1) {
                    // Stopping the tween and setting x to 0 ends a slide-in still in progress, so
                    // it does not override the new position.
                    GHTool.StopAnimation(notification.gameObject, true);
                    Vector3 pos = notification.transform.localPosition;
                    pos.x = 0;
                    pos.y -= moveAmount;
                    notification.transform.localPosition = pos;
                }
                else {
                    notification.RemoveOverflow();
                }
                check--;
            }
        }
    }

    public void AddCrateNotification(string userName, float destroyTime = 5) {
        // The prefab is loaded from Resources on every call.
        GameObject crateDropNotifObj = Instantiate(Resources.Load("Prefabs/CrateDropNotification") as GameObject);
        crateDropNotifObj.transform.SetParent(fairyRewardBarLayoutGroup.transform);
        crateDropNotifObj.transform.localPosition = new Vector3(0, -1.24f, 0);
        CrateDropNotification crateDropNotif = crateDropNotifObj.GetComponent<CrateDropNotification>();
        crateDropNotif.Init(userName, destroyTime);
    }
}
