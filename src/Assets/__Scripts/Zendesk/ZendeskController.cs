/*
 * Opens the Zendesk help center, the user's request list, or a new support request through the
 * Zendesk SDK. Each entry point initializes the SDK on first use. Each then authenticates an
 * anonymous identity, passing the email for both identity fields plus the account support code.
 * Creating a request appends an app-version, device and support-code footer to the description and
 * normalizes the comma-separated tags. The request is sent with one delayed retry, and the final
 * outcome goes to an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using ZendeskSDK;

public class ZendeskController : Singleton<ZendeskController> {
    /// <summary>
    /// Guards Init so ZDKConfig.Initialize runs once per controller.
    /// </summary>
    private bool isInit = false;

    private void Init() {
        isInit = true;
        ZDKConfig.Initialize(gameObject);
    }

    public void OpenHelpDesk() {
        if (!isInit) {
            Init();
        }

        // Authentication runs on every open, not only after Init.
        ZDKConfig.AuthenticateAnonymousIdentity(Singleton<AccountModel>.instance.email, Singleton<AccountModel>.instance.email, Singleton<AccountModel>.instance.supportCode);
        ZDKHelpCenter.ShowHelpCenter();
    }

	public void OpenExistingTickets()
	{
        if (!isInit) {
            Init();
        }
        ZDKConfig.AuthenticateAnonymousIdentity(Singleton<AccountModel>.instance.email, Singleton<AccountModel>.instance.email, Singleton<AccountModel>.instance.supportCode);
        ZDKRequests.ShowRequestList();
    }

/// <summary>
/// Returns immediately. The outcome arrives later through completedCallback: true on success, false
/// after both attempts fail.
/// </summary>
public void OpenCreateTicket(string email, string subject, string desc, string tags, System.Action<bool> completedCallback = null) {
        StartCoroutine(OpenCreateTicketCoroutine(email, subject, desc, tags, completedCallback));
    }

    private IEnumerator OpenCreateTicketCoroutine(string email, string subject, string desc, string tags, System.Action<bool> completedCallback = null) {
        if (!isInit) {
            Init();
        }

        // Unlike the other entry points, this uses the email passed in rather than the account's
        // email.
        ZDKConfig.AuthenticateAnonymousIdentity(email, email, Singleton<AccountModel>.instance.supportCode);



        // The footer starts with blank lines and a dashed rule to set it apart from the user's
        // text.
        StringBuilder additionalInfo = new StringBuilder();
        additionalInfo.Append("\n\n ------------------ \n");
        additionalInfo.Append("App version: ");
        additionalInfo.Append(GameModel.appVersion);
        additionalInfo.Append("\nDevice type: ");
        additionalInfo.Append(GameModel.deviceType.ToString());
        additionalInfo.Append("\nSupport code: ");
        additionalInfo.Append(Singleton<AccountModel>.instance.supportCode);

        StringBuilder description = new StringBuilder();
        description.Append(desc);
        description.Append(additionalInfo);

        string[] tagsArray = null;
        if (tags != null) {
            // Spaces are stripped before splitting, so "bug, ios" becomes "bug" and "ios". Null
            // tags send a null array.
            tags = tags.Replace(" ", string.Empty);
            tagsArray = tags.Split(',');
        }

        if (subject == null) {
            subject = "App ticket";
        }
        ZendeskSDK.ZDKCreateRequest createRequestInfo = new ZDKCreateRequest(email, subject, description.ToString(), tagsArray);

        // The nested coroutine only issues the request and ends, so this yield does not wait for
        // the server reply.
        yield return CreateRequest(createRequestInfo, completedCallback, 1);
        yield return null;
    }

    private IEnumerator CreateRequest(ZendeskSDK.ZDKCreateRequest createRequestInfo, System.Action<bool> completedCallback = null, int attemptNumber = 1) {
        GHDebug.Log("Zendesk CreateRequest AttemptNumber " + attemptNumber);
        // A retry re-authenticates and waits five seconds before sending again.
        if (attemptNumber > 1) {
            ZDKConfig.AuthenticateAnonymousIdentity(createRequestInfo.Email, createRequestInfo.Email, Singleton<AccountModel>.instance.supportCode);
            
            yield return new WaitForSeconds(5);
        }
        
        ZDKRequestProvider.CreateRequest(createRequestInfo, (hashTable, zdkError) => {
            if (zdkError == null) {
                if (completedCallback != null) {
                    completedCallback(true);
                }
            }
            else {
                GHDebug.LogError("Zendesk CreateRequestCallback Error " + zdkError.Code + " " + zdkError.Description);
                // Only the first failure retries, so there are at most two attempts. A second
                // failure reports false.
                if (attemptNumber == 1) {
                    StartCoroutine(CreateRequest(createRequestInfo, completedCallback, attemptNumber + 1));
                }
                else {
                    if (completedCallback != null) {
                        completedCallback(false);
                    }
                }
            }
        });
        yield return null;
    }

    private void OnZendeskCallback(string results) {
        ZDKConfig.CallbackResponse(results);
    }
}
