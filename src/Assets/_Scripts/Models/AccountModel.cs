using System;
using System.Collections.Generic;
using UnityEngine;

public class AccountModel : Singleton<AccountModel>, ISavable<ISavableGlobal>, IServerSave
{
    public System.Action accountSyncedDelegate;
    public System.Action displayNameChangedDelegate;
    public System.Action<string> countryCodeChangedDelegate;

    public System.Action<ClanMember> playerProfileDataEditedDelegate;
    public System.Action<ClanMember> playerProfileDataServerValuesChangedDelegate;


    public string playerID { get; private set; }
    public string displayName { get; private set; }
    public string email { get; private set; }
    public string authToken { get; private set; }
    public string adID { get; private set; }
    public string supportCode { get; private set; }
    public DateTime registeredTime { get; private set; }
    public string facebookID { get; private set; }
    public string countryCode { get; private set; }
    public CheaterState cheaterState { get; private set; }

    public AccountStatus accountStatus { get; private set; }
    public DateTime lastSyncTime { get; private set; }
    public bool isDev { get; private set; }
    public ClanMember playerProfileData { get; private set; }
    public bool playerProfileDataCacheInvalid { get; set; }
    public int promptTimes { get; private set; }
    public int promptPrestige { get; private set; }

    public bool isLinkedToFacebook => !string.IsNullOrEmpty(facebookID);


    public bool IsPlayerRegistered
    {
        get { return !string.IsNullOrEmpty(playerID) && playerID.Length >= 6; }
    }

    private void Awake()
    {
        adID = GHPlugin.GetAdvertisingID();

        Singleton<StageLogicController>.instance.StageChangedDelegate += PromptAccountCreation;
        Singleton<StageLogicController>.instance.StageChangedDelegate += PromptMerchPanel;

        Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;

        ServerRequest.OnNeedToLogin += OnNeedToLogin;

        InitServerAPI();

        var delay = ServerVarsModel.minuteToResyncPlayer * 60;
        InvokeRepeating("SyncPlayerLoop", delay - 10f, delay - 10f);
    }

    private void OnDestroy()
    {
        Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;

        ServerRequest.OnNeedToLogin -= OnNeedToLogin;

        Singleton<StageLogicController>.instance.StageChangedDelegate -= PromptMerchPanel;
        Singleton<StageLogicController>.instance.StageChangedDelegate -= PromptAccountCreation;
    }

    private void SaveFileLoadedHandler()
    {
        InitServerAPI();
        SyncPlayer(true);
    }

    private void SyncPlayerLoop()
    {
        SyncPlayer(true);
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("playerID", playerID);
        saveDict.Add("displayName", displayName);
        saveDict.Add("email", email);
        saveDict.Add("authToken", authToken);
        saveDict.Add("countryCode", countryCode);
        saveDict.Add("accountStatus", accountStatus);
        saveDict.Add("accountState", (int)cheaterState);
        saveDict.Add("registeredTime", registeredTime);
        saveDict.Add("supportCode", supportCode);
        saveDict.Add("facebookID", facebookID);
        saveDict.Add("isDev", isDev);
        saveDict.Add("playerProfileData", playerProfileData);
        saveDict.Add("promptTimes", promptTimes);
        saveDict.Add("promptPrestige", promptPrestige);
        if (GameModel.installedVersion.Length < 1)
        {
            GameModel.installedVersion = GameModel.appVersion;
        }
        saveDict.Add("installedVersion", GameModel.installedVersion);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        playerID = saveDict.GetValueOrDefault("playerID", string.Empty);
        displayName = saveDict.GetValueOrDefault<string>("displayName", LocalizationModel.GetLocalizedString("SWORDMASTER"));
        email = saveDict.GetValueOrDefault("email", string.Empty);
        authToken = saveDict.GetValueOrDefault("authToken", string.Empty);
        countryCode = saveDict.GetValueOrDefault("countryCode", string.Empty);
        accountStatus = saveDict.GetValueOrDefault<AccountStatus>("accountStatus", AccountStatus.None);
        cheaterState = (CheaterState)saveDict.GetValueOrDefault("accountState", 0);
        registeredTime = saveDict.GetValueOrDefault("registeredTime", GHTime.currentTimeUTC);
        supportCode = saveDict.GetValueOrDefault("supportCode", string.Empty);
        facebookID = saveDict.GetValueOrDefault("facebookID", string.Empty);
        isDev = saveDict.GetValueOrDefault("isDev", false);
        playerProfileData = saveDict.GetValueOrDefault<ClanMember>("playerProfileData", new ClanMember() { playerName = displayName });
        promptTimes = saveDict.GetValueOrDefault("promptTimes", 0);
        promptPrestige = saveDict.GetValueOrDefault("promptPrestige", -1);
        GameModel.installedVersion = saveDict.GetValueOrDefault<string>("installedVersion", GameModel.installedVersion);
        CheckForIsDev();
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        saveDict["cheaterState"] = cheaterState;
        saveDict["installedVersion"] = GameModel.installedVersion;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        if (saveDict.ContainsKey("auth_token"))
            authToken = GHTool.GetValueOrDefault<string>("auth_token", saveDict, authToken);

        if (saveDict.ContainsKey("player_id"))
            playerID = GHTool.GetValueOrDefault<string>("player_id", saveDict, playerID);

        if (saveDict.ContainsKey("player_code"))
            supportCode = GHTool.GetValueOrDefault<string>("player_code", saveDict, supportCode);

        if (saveDict.ContainsKey("email"))
            email = GHTool.GetValueOrDefault<string>("email", saveDict, email);

        if (saveDict.ContainsKey("created_at"))
            registeredTime = GHTool.GetValueOrDefault<DateTime>("created_at", saveDict, registeredTime);

        if (saveDict.ContainsKey("country_code"))
            countryCode = GHTool.GetValueOrDefault<string>("country_code", saveDict, countryCode);

        if (saveDict.ContainsKey("facebook_id"))
            facebookID = GHTool.GetValueOrDefault<string>("facebook_id", saveDict, facebookID);

        if (saveDict.ContainsKey("display_name"))
            displayName = GHTool.GetValueOrDefault<string>("display_name", saveDict, displayName);

        if (!isDev)
            isDev = GHTool.GetValueOrDefault<bool>("is_developer", saveDict, false);

        cheaterState = GHTool.GetValueOrDefault<CheaterState>("cheaterState", saveDict, cheaterState);

        GameModel.installedVersion = GHTool.GetValueOrDefault<string>("installedVersion", saveDict, GameModel.installedVersion);

        playerProfileDataCacheInvalid = true;

        ValidateAccount();
    }

    public void SyncToServer(Dictionary<string, object> data)
    {
        if (data.ContainsKey("display_name"))
        {
            string serverName = GHTool.GetValueOrDefault<string>("display_name", data, null);
            if (displayName != serverName)
            {
                ServerAPI.ChangeDisplayName(displayName, null, null);
            }
            data.Remove("display_name");
        }
        LoadFromServer(data);
    }

    public void SetCheaterState(CheaterState _cheaterState)
    {
        cheaterState = _cheaterState;
    }

    public void SetAccountStatus(AccountStatus newStatus)
    {
        accountStatus = newStatus;
    }

    public void SetEmail(string newEmail)
    {
        email = newEmail;
    }

    public void ChangeDisplayName(string newDisplayName, RequestFinishedDelegate changeDisplayNameCallback = null)
    {
        string currentDisplayName = displayName;

        if (string.IsNullOrEmpty(newDisplayName))
        {
            newDisplayName = currentDisplayName;
        }
        else
        {
            newDisplayName = newDisplayName.Trim();

            if (newDisplayName.Length == 0)
            {
                newDisplayName = currentDisplayName;
            }
        }

        if (displayName != newDisplayName)
        {
            displayName = newDisplayName;

            if (displayNameChangedDelegate != null)
            {
                displayNameChangedDelegate();
            }

            ServerAPI.ChangeDisplayName(displayName, changeDisplayNameCallback, null);
        }
        else
        {
            if (changeDisplayNameCallback != null)
            {
                changeDisplayNameCallback(null);
            }
        }
    }

    public void ChangePassword(Action successAction = null, Action failAction = null)
    {
        CreateLoginPanel("CHANGE_PASSWORD", string.Empty, true, delegate (PanelScript panelScript, string email, string password)
        {
            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.ChangePassword(password, (result) =>
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess)
                {
                    authToken = result.GetValueOrDefault("auth_token", authToken);
                    Singleton<SaveModel>.instance.Save(true);
                    InitServerAPI();
                    panelScript.DestroyPanel();
                    Singleton<PanelModel>.instance.CreateAlertPanel("CHANGE_PASSWORD", "PASSWORD_CHANGE_SUCCESS");
                    if (successAction != null)
                        successAction();
                }
                else
                {
                    Singleton<PanelModel>.instance.CreateAlertPanel("CHANGE_PASSWORD", "PASSWORD_CHANGE_FAILED");
                    if (failAction != null)
                        failAction();
                }
            });
        });
    }

    public bool ValidateAccount()
    {
        if (accountStatus == AccountStatus.Created)
            return true;

        var accountCreated = !string.IsNullOrEmpty(email) || !string.IsNullOrEmpty(facebookID);
        if (accountCreated)
            SetAccountStatus(AccountStatus.Created);

        return accountCreated;
    }

    private void CheckForIsDev()
    {
#if UNITY_EDITOR
        isDev = true;
#endif
    }

    public void ShowAccountPanel(bool iPrompted = false)
    {
        if (iPrompted)
        {
            var go = Resources.Load("Prefabs/AccountCreatePanelPrefab") as GameObject;
            var panel = Singleton<PanelModel>.instance.CreatePanel(go);
            if (panel.GetComponent<AccountCreatePanelScript>() != null)
            {
                panel.GetComponent<AccountCreatePanelScript>().ShowPromptVersion();
            }
        }
        else if (accountStatus == AccountStatus.None)
        {
            var go = Resources.Load("Prefabs/AccountCreatePanelPrefab") as GameObject;
            Singleton<PanelModel>.instance.CreatePanel(go);
        }
        else if (accountStatus == AccountStatus.Verifying)
        {
            var go = Resources.Load("Prefabs/AccountVerifyPanelPrefab") as GameObject;
            Singleton<PanelModel>.instance.CreatePanel(go);
        }
        else if (accountStatus == AccountStatus.Created)
        {
            var go = Resources.Load("Prefabs/AccountDetailsPanelPrefab") as GameObject;
            Singleton<PanelModel>.instance.CreatePanel(go);
        }
    }

    public AccountLoginPanelScript CreateLoginPanel(string title = "", string description = "", bool validatePassword = true, AccountLoginPanelScript.SubmitDelegate submitDelegate = null)
    {
        var popup = Resources.Load("Prefabs/AccountLoginPanelPrefab") as GameObject;
        var panel = Singleton<PanelModel>.instance.CreatePanel(popup);
        if (panel != null)
        {
            var panelScript = panel.GetComponent<AccountLoginPanelScript>();
            if (panelScript != null)
            {
                panelScript.InitPanel(title, description, validatePassword, submitDelegate);
                return panelScript;
            }
        }
        return null;
    }

    public AccountImportPanelScript CreateImportProgressPanel(Action successHandler = null, Action failHandler = null)
    {
        var popup = Resources.Load("Prefabs/AccountImportPanelPrefab") as GameObject;
        var panel = Singleton<PanelModel>.instance.CreatePanel(popup);
        if (panel != null)
        {
            var panelScript = panel.GetComponent<AccountImportPanelScript>();
            if (panelScript != null)
            {
                panelScript.InitPanel(successHandler, failHandler);
                return panelScript;
            }
        }
        return null;
    }

    public void CreateAccountWithEmail(Action successAction = null, Action failAction = null)
    {
        CreateLoginPanel("ACCOUNT_CREATE_TITLE", "ACCOUNT_CREATE_EMAIL_DESC", true, delegate (PanelScript panelScript, string email, string password)
        {
            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.CreateAccountEmail(email, password, GHTool.GetEnumString(LocalizationModel.currentLanguage), delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess == true)
                {
                    SetAccountStatus(AccountStatus.Verifying);
                    this.email = email;
                    Singleton<SaveModel>.instance.Save(true);
                    panelScript.DestroyPanel();
                    Singleton<PanelModel>.instance.CreateAlertPanel("ACCOUNT_CREATE_TITLE", "EMAIL_VERIFICATION_SENT");
                    if (successAction != null)
                        successAction();
                }
                else
                {
                    if (result.ErrorCode == "409")
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "EMAIL_EXIST");
                    else
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", result.ErrorMessage);

                    if (failAction != null)
                        failAction();
                }
            });
        });
    }

    public void CreateAccountWithFB(Action successAction = null, Action failAction = null)
    {
        Singleton<FacebookController>.instance.GetAccessToken(delegate (string token)
        {
            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.CreateAccountFacebook(token, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess == true)
                {
                    SetAccountStatus(AccountStatus.Created);
                    facebookID = result.GetValueOrDefault<string>("facebook_id");
                    Singleton<PlayerModel>.instance.SyncDiamondsToServer(result, true);
                    Singleton<SaveModel>.instance.Save(true);
                    ShowAccountPanel();
                    if (successAction != null)
                        successAction();
                }
                else
                {
                    Singleton<FacebookController>.instance.Logout();
                    if (result.ErrorCode == "409")
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_EXIST");
                    else
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", result.ErrorMessage);

                    if (failAction != null)
                        failAction();
                }
            });
        },
        delegate ()
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_LOGIN_FAILED");
            if (failAction != null)
                failAction();
        });
    }

    public void ImportProgressUsingEmail(Action successAction = null, Action failAction = null)
    {
        CreateLoginPanel("ACCOUNT_LOGIN", string.Empty, false, delegate (PanelScript panelScript, string email, string password)
        {
            var sender = new Dictionary<string, string>();
            sender["email"] = email;
            sender["password"] = password;

            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.ImportAccountStatsEmail(email, password, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess == true)
                {
                    panelScript.DestroyPanel();
                    ImportAccountStatsHandler(result, successAction, failAction);
                }
                else
                {
                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "INVALID_PASSWORD");
                    if (failAction != null)
                        failAction();
                }
            }, sender);
        });
    }

    public void ImportProgressUsingFacebook(Action successAction = null, Action failAction = null)
    {
        Singleton<FacebookController>.instance.GetAccessToken(delegate (string token)
        {
            var sender = new Dictionary<string, string>();
            sender["fbToken"] = token;

            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.ImportAccountStatsFacebook(token, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                ImportAccountStatsHandler(result, successAction, delegate ()
                {
                    Singleton<FacebookController>.instance.Logout();
                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_NOT_EXIST");
                    if (failAction != null)
                        failAction();
                });
            }, sender);
        },
        delegate ()
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_LOGIN_FAILED");
        });
    }

    private void ImportAccountStatsHandler(ServerResponse result, Action successAction = null, Action failAction = null)
    {
        if (result.IsSuccess)
        {
            var sender = (Dictionary<string, string>)result.Sender;
            string email = sender.ContainsKey("email") ? sender["email"] : string.Empty;
            string password = sender.ContainsKey("password") ? sender["password"] : string.Empty;
            string token = sender.ContainsKey("fbToken") ? sender["fbToken"] : string.Empty;

            string message = email + "\n\n" + LocalizationModel.GetLocalizedString("CONFIRM_IMPORT");

            Singleton<PanelModel>.instance.CreateConfirmationPanel("ACCOUNT_IMPORT", message, delegate (PanelScript panelScript)
            {
                if (!string.IsNullOrEmpty(token))
                {
                    ServerAPI.ImportAccountFacebook(token, delegate (ServerResponse saveResult)
                    {
                        ImportAccountSaveHandler(saveResult, successAction, failAction);
                    }, sender);
                }
                else
                {
                    ServerAPI.ImportAccountEmail(email, password, delegate (ServerResponse saveResult)
                    {
                        ImportAccountSaveHandler(saveResult, successAction, failAction);
                    }, sender);
                }
            });
        }
        else
        {
            if (failAction != null)
                failAction();
        }
    }

    private void ImportAccountSaveHandler(ServerResponse result, Action successAction = null, Action failAction = null)
    {
        if (result.IsSuccess)
        {
            SetAccountStatus(AccountStatus.Created);
            DownloadProgressCallBack(result);
            if (successAction != null)
                successAction();
        }
        else
        {
            if (failAction != null)
                failAction();
        }
    }

    public void DownloadProgress()
    {
        int blockerID = ScreenBlocker.Add(30f);
        ServerAPI.DownloadProgress(delegate (ServerResponse result)
        {
            ScreenBlocker.Remove(blockerID);
            DownloadProgressCallBack(result);
        });
    }

    private void DownloadProgressCallBack(ServerResponse result)
    {
        if (result.IsSuccess == true)
        {
            GameController.importSaveDict = result.GetData();
            Singleton<GameController>.instance.RestartGame();
        }
    }

    public void LinkFacebook(Action successAction = null, Action failAction = null)
    {
        if (isLinkedToFacebook)
        {
            if (successAction != null)
                successAction();
            return;
        }
        Singleton<FacebookController>.instance.GetAccessToken(delegate (string token)
        {
            int blockerID = ScreenBlocker.Add(30f);
            ServerAPI.LinkFacebook(token, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess == true)
                {
                    facebookID = token;
                    Singleton<PlayerModel>.instance.SyncDiamondsToServer(result, true);
                    Singleton<SaveModel>.instance.Save(true);
                    if (successAction != null)
                        successAction();
                }
                else
                {
                    Singleton<FacebookController>.instance.Logout();
                    if (result.ErrorCode == "409")
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_EXIST");
                    else
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", result.ErrorMessage);
                }
            });
        },
        delegate ()
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_LOGIN_FAILED");
        });
    }

    public void SyncPlayer(bool forceSync = false, System.Action<ServerResponse> callback = null)
    {
        if (string.IsNullOrEmpty(playerID))
        {
            ServerAPI.Register(response =>
            {
                RegisterCallBack(response);
                if (callback != null)
                {
                    callback(response);
                }
            });
        }
        else if (forceSync || (GHTime.currentTimeUTC - lastSyncTime).TotalSeconds >= ServerVarsModel.minuteToResyncPlayer * 60)
            ServerAPI.Sync(response =>
            {
                SyncCallBack(response);
                if (callback != null)
                {
                    callback(response);
                }
            });
    }

    private void RegisterCallBack(ServerResponse result)
    {
        if (result.IsSuccess == true)
        {
            lastSyncTime = GHTime.currentTimeUTC;
            playerID = result.GetString("player_id");
            authToken = result.GetString("auth_token");
            supportCode = result.GetString("player_code");
            registeredTime = result.GetValueOrEmpty<DateTime>("created_at");
            countryCode = result.GetString("country_code");
            Singleton<SaveModel>.instance.Save(true);
            InitServerAPI();
            if (accountSyncedDelegate != null)
                accountSyncedDelegate();
        }
    }

    private void SyncCallBack(ServerResponse result)
    {
        if (result.IsSuccess == true)
        {
            lastSyncTime = GHTime.currentTimeUTC;
            if (result.GetValueOrDefault<bool>("force_reset"))
            {
                Debug.LogError("Force resetting...");
                DownloadProgress();
                return;
            }
            if (result.GetValueOrDefault<bool>("send_save"))
            {
                Debug.LogError("Forcing to send save...");
                Singleton<SaveModel>.instance.UploadSaveToServer("force_send");
            }
            int mServerPrestigeCount = result.GetValueOrDefault<int>("prestige_count", 0);
            if (Singleton<PlayerModel>.instance.GetPrestigeCount() != mServerPrestigeCount)
            {
                Debug.LogError("Prestige count off sync. Resyncing...");
                DownloadProgress();
                return;
            }
            bool showPlayerMessage = result.GetValueOrDefault<bool>("show_player_message");
            if (showPlayerMessage)
            {
                string title = result.GetValueOrDefault<string>("player_message_title", "Message");
                string body = result.GetValueOrDefault<string>("player_message_body", "Happy Tapping!");
                Singleton<PanelModel>.instance.CreateAlertPanel(title, body);
            }
            ServerSave.SyncToServer(result.GetData());
            Singleton<AccountModel>.instance.playerProfileDataCacheInvalid = true;
            if (accountSyncedDelegate != null)
                accountSyncedDelegate();
        }
    }

    public bool IsSyncedToServer()
    {
        bool _isSynced = true;
        if ((GHTime.currentTimeUTC - lastSyncTime).TotalSeconds > ServerVarsModel.minuteToResyncPlayer * 60)
        {
            _isSynced = false;
            SyncPlayer(true);
        }
        return _isSynced;
    }

    private void OnNeedToLogin()
    {
        if (isLinkedToFacebook)
        {
            PanelScript popup = Singleton<PanelModel>.instance.CreateAlertPanel("ACCOUNT_LOGIN", "FB_RELOGIN",
                delegate (PanelScript ps)
                {
                    Singleton<FacebookController>.instance.GetAccessToken(delegate (string token)
                    {
                        var sender = new Dictionary<string, string>();
                        sender["fbToken"] = token;

                        ServerAPI.ImportAccountFacebook(token, delegate (ServerResponse result)
                        {
                            if (result.IsSuccess == true)
                            {
                                ImportAccountSaveHandler(result);
                                if (ps != null)
                                {
                                    ps.DestroyPanel();
                                }
                            }
                            else
                            {
                                Singleton<FacebookController>.instance.Logout();
                                Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_NOT_EXIST");
                            }
                        }, sender);
                    },
                    delegate ()
                    {
                        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "FB_LOGIN_FAILED");
                    });
                });
            popup.MakePanelNotClosable();
        }
        else
        {
            PanelScript popup = CreateLoginPanel("ACCOUNT_LOGIN", string.Empty, false,
                delegate (PanelScript panelScript, string email, string password)
                {
                    Singleton<PanelModel>.instance.CreateAlertPanel("ACCOUNT_LOGIN", "LOGIN_WARNING",
                        delegate (PanelScript ps)
                        {
                            int blockerID = ScreenBlocker.Add(30f);
                            ServerAPI.ImportAccountEmail(email, password, delegate (ServerResponse result)
                            {
                                ScreenBlocker.Remove(blockerID);
                                if (result.IsSuccess == true)
                                {
                                    if (panelScript != null)
                                        panelScript.DestroyPanel();

                                    ImportAccountSaveHandler(result);
                                }
                                else
                                {
                                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "INVALID_PASSWORD");
                                }
                            });
                        });
                });
            popup.MakePanelNotClosable();
            popup.HideNoButton();
        }
    }

    public void InitServerAPI()
    {
        ServerAPI.Init(adID, playerID, authToken);
    }

    public void ResetAccount(Action successAction = null, Action failAction = null)
    {
        ServerAPI.ResetAccount(delegate (ServerResponse result)
        {
            if (result.IsSuccess == true)
            {
                SetAccountStatus(AccountStatus.None);
                email = string.Empty;
                facebookID = string.Empty;
                Singleton<SaveModel>.instance.Save(true);

                if (successAction != null)
                    successAction();
            }
            else
            {
                if (failAction != null)
                    failAction();
            }
        });
    }

    private void PromptAccountCreation(StageType iType)
    {
        if (accountStatus == AccountStatus.None
            && Singleton<StageLogicController>.instance.currentStage >= ServerVarsModel.promptStage
            && promptTimes < ServerVarsModel.promptTimes
            && promptPrestige != Singleton<PlayerModel>.instance.GetPrestigeCount())
        {
            promptPrestige = Singleton<PlayerModel>.instance.GetPrestigeCount();
            promptTimes += 1;
            Singleton<PanelModel>.instance.CreatePromptAccountPanel();
        }
    }

    private void PromptMerchPanel(StageType iType)
    {
        int stage = Singleton<PlayerModel>.instance.GetMaxStageReached();
        List<int> ServerStages = ServerVarsModel.merchStages;
        if (Singleton<StageLogicController>.instance.currentStage == stage)
            if (ServerStages.Count > 0)
            {
                for (int i = 0; i < ServerStages.Count; i++)
                {
                    if (stage == ServerStages[i])
                    {
                        Singleton<PanelModel>.instance.CreateMerchPanel();
                    }
                }
            }
    }

    public void UpdateLocalPlayerProfileData()
    {
        if (playerProfileData == null)
            playerProfileData = new ClanMember();

        playerProfileData.playerID = Singleton<AccountModel>.instance.supportCode;
        playerProfileData.playerName = Singleton<AccountModel>.instance.displayName;
        playerProfileData.avatarID = Singleton<AvatarModel>.instance.currentAvatar;
        playerProfileData.countryCode = Singleton<AccountModel>.instance.countryCode;
        playerProfileData.highestPetID = Singleton<PetModel>.instance.GetHighestLevelPetID();
        playerProfileData.equipment = Singleton<EquipmentModel>.instance.GetEquippedLooks();
        playerProfileData.artifactCount = Singleton<ArtifactModel>.instance.unlockedArtifactCount;
        playerProfileData.titanPoints = Singleton<PlayerModel>.instance.titanPoints;

        if (Singleton<ClanModel>.instance.myClan != null)
        {
            playerProfileData.clanCode = Singleton<ClanModel>.instance.myClan.clanID;
            playerProfileData.clanName = Singleton<ClanModel>.instance.myClan.name;
            playerProfileData.clanIconID = Singleton<ClanModel>.instance.myClan.clanIconID;
            if (Singleton<ClanModel>.instance.player != null)
            {
                playerProfileData.clanRole = Singleton<ClanModel>.instance.player.clanRole;
            }
        }
    }

    public void UpdatePlayerProfileEditedData(string newDisplayName, AvatarID newAvatarID)
    {
        if (playerProfileData == null)
            playerProfileData = new ClanMember();

        playerProfileData.playerName = newDisplayName;
        playerProfileData.avatarID = newAvatarID;

        if (playerProfileDataEditedDelegate != null)
            playerProfileDataEditedDelegate(playerProfileData);
    }

    public void PullPlayerProfileDataServerValues()
    {
        ServerAPI.PlayerProfile(PlayerProfileCallBack, playerProfileDataCacheInvalid);
    }

    private void PlayerProfileCallBack(ServerResponse result)
    {
        if (result.IsSuccess)
        {
            var data = result.GetData();
            if (data != null && data.Count > 0)
            {
                playerProfileData.stageCount = result.GetValueOrDefault("max_stage", 0);
                playerProfileData.artifactCount = result.GetValueOrDefault("artifacts", Singleton<ArtifactModel>.instance.unlockedArtifactCount);
                playerProfileData.totalQuestCount = result.GetValueOrDefault("total_clan_quests", 0);
                playerProfileData.clanCratesShared = result.GetValueOrDefault("crates_shared", 0);
                playerProfileData.lastUsed = result.GetValueOrDefault("last_used", string.Empty);
                playerProfileData.totalTournamentsCount = result.GetValueOrDefault("total_tournaments", 0);
                playerProfileData.highestTournamentRank = result.GetValueOrDefault("highest_tournament", 0);
            }
            playerProfileDataCacheInvalid = false;
            if (playerProfileDataServerValuesChangedDelegate != null)
                playerProfileDataServerValuesChangedDelegate(playerProfileData);
        }
    }
}
