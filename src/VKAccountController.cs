/*
 * Links the player's account to a VK profile through the single VKUnity component found in the
 * scene, reached through the lazily created Instance singleton. InitVK must succeed before
 * AuthenticateVK does more than call back. A login then requests the user's first and last name
 * and stores them, with the token's user id, in userInfo. LoadLastSession restores userInfo from
 * saved account data without touching the network. Listeners follow changes through
 * OnVKAuthenticateStatusChange and OnVKUserChange.
 */
using UnityEngine;

public class VKAccountController : IAccountController
{
    /// <summary>
    /// Null when the scene holds no VKUnity; InitVK and AuthenticateVK then return without invoking
    /// their callbacks.
    /// </summary>
    public VKUnity vkUnity;

    /// <summary>
    /// Set only when InitUnity reports success, so after a failed init a later InitVK call tries
    /// again.
    /// </summary>
    private bool initVKUnity;

    private static VKAccountController instance;
    /// <summary>
    /// Null means no profile is linked; IsLinked, GetUserName and GetUserId all read this field.
    /// </summary>
    private VKAccountController.UserInfo userInfo;

    /// <summary>
    /// Both events start as empty delegates so they can be invoked without a null check.
    /// </summary>
    public System.Action OnVKAuthenticateStatusChange =  () => {};

    /// <summary>
    /// Receives the previous UserInfo, which may be null, and then the new one.
    /// </summary>
    public System.Action<VKAccountController.UserInfo, VKAccountController.UserInfo> OnVKUserChange = (a, b) => {};

    private VKAccountController()
    {
        // Exactly one VKUnity is expected; when there are several, the error is logged and the
        // first one is used.
        var items = (VKUnity[]) UnityEngine.Object.FindObjectsOfType(typeof(VKUnity));
        if (items.Length != 1)
        {
            Debug.LogError("VKUnity script count on scene != 1");
        }
        // Init unity vk interface object
        vkUnity = items.Length > 0 ? items[0] : null;
    }

    public static VKAccountController Instance
    {
        get
        {
            // The scene search in the constructor runs on first access, so the VKUnity object must
            // already exist by then.
            if (instance == null) instance = new VKAccountController();
            return instance;
        }
    }

    public bool IsInit
    {
        get { return initVKUnity; }
    }

    public bool IsLinked()
    {
        return userInfo != null;
    }

    public void LoadLastSession(GameAccountInfo data)
    {
        // Restores the saved profile without checking for a live token; a non-VK account clears
        // userInfo without raising OnVKUserChange.
        if (data.isVK)
        {
            var old = userInfo;
            userInfo = new UserInfo();
            userInfo.userFullName = data.vkUserFullName;
            userInfo.userId = data.vkUserId;
            OnVKUserChange(old, userInfo);
        }
        else
        {
            userInfo = null;
        }
    }

    public void InitVK(System.Action callback)
    {
        if (vkUnity == null)
        {
            return;
        }
        // When init has already happened, callback runs at once; on init failure the status event
        // still fires and callback still runs.
        if (!this.initVKUnity)
        {
            this.vkUnity.InitUnity(delegate(VKLoginState state)
                {
                    this.initVKUnity = true;
                    OnVKAuthenticateStatusChange();
                    callback();
                },
                delegate(VKError error)
                {
                    OnVKAuthenticateStatusChange();
                    callback();
                });
        }
        else
        {
            callback();
        }
    }

    private void TryUpdateUserInfo(string userFullName)
    {
        var accessToken = vkUnity.GetVKAccessToken();
        if (accessToken == null) return;

        // Replaces userInfo and raises OnVKUserChange only when nothing is linked, or when the id
        // or the name differs; with no token it does nothing.
        if (userInfo == null || userInfo.userId != accessToken.userId || userInfo.userFullName != userFullName)
        {
            var newUserInfo = new UserInfo();
            newUserInfo.userFullName = userFullName;
            newUserInfo.userId = accessToken.userId;
            var old = userInfo;
            userInfo = newUserInfo;
            OnVKUserChange(old, userInfo);
        }
    }

    public void AuthenticateVK(System.Action callback)
    {
        if (vkUnity == null)
        {
            return;
        }

        if (this.initVKUnity)
        {
            // An existing session is logged out first, which also clears userInfo and fires a
            // status change.
            if (IsVKUserAuthenticated())
            {
                SignOut();
            }
            this.vkUnity.LoginVK(delegate(VKAccessToken token)
                {
                    Debug.Log("vkUnity.LoginVK -> done");
                    // Asks only for the uid and name fields; callback runs after this request
                    // either succeeds or fails.
                    this.vkUnity.DoUsersGetRequest(delegate(VKResponse response)
                        {
                            Debug.Log("vkUnity.DoUsersGetRequest -> done : " + (response != null));
                            if (response != null)
                            {
                                var responseObject = LitJson.JsonMapper.ToObject<VKResponseObject>(response.json.ToJson());
                                Debug.Log("vkUnity.DoUsersGetRequest -> json : " + response.json.ToJson());

                                // An empty response list leaves userInfo unchanged, yet callback
                                // still runs; otherwise the first entry's names are joined with a
                                // single space.
                                if (responseObject.response.Count > 0)
                                {
                                    var first = responseObject.response[0]["first_name"].ToString();
                                    var last = responseObject.response[0]["last_name"].ToString();
                                    TryUpdateUserInfo(first + " " + last);
                                    OnVKAuthenticateStatusChange();
                                }
                            }
                            callback();
                        },
                        delegate(VKError error)
                        {
                            Debug.Log("vkUnity.DoUsersGetRequest -> fail : " + error.errorMessage);
                                callback();
                        },
                        delegate (VKRequest request, int attemptNumber, int totalAttempts)
                        {
                        },
                        new string[] {
                            "fields",
                            "uid,first_name,last_name",
                        });
                    // Fires as soon as login succeeds, before the user request answers; a second
                    // status change follows once the name is stored.
                    OnVKAuthenticateStatusChange();
                },
                delegate(VKError error)
                {
                    OnVKAuthenticateStatusChange();
                    callback();
                });
        }
        else
        {
            callback();
        }
    }

    public void SignOut()
    {
        // The local profile is cleared before logout, so status listeners already see IsLinked as
        // false.
        userInfo = null;
        if (vkUnity != null)
        {
            vkUnity.LogoutVK();
        }
        OnVKAuthenticateStatusChange();
    }

    public string GetUserName()
    {
        return userInfo == null ? null : userInfo.userFullName;
    }

    public string GetUserId()
    {
        return userInfo == null ? null : userInfo.userId;
    }

    /// <summary>
    /// Returns null both when there is no VKUnity object and when there is no current token.
    /// </summary>
    public string GetAccessToken()
    {
        if (vkUnity == null)
        {
            return null;
        }
        
        var accessToken = vkUnity.GetVKAccessToken();
        if (accessToken == null)
        {
            return null;
        }
        return accessToken.accessToken;

    }

    public bool IsVKUserAuthenticated()
    {
        if (vkUnity == null)
        {
            return false;
        }
        return vkUnity.GetVKAccessToken() != null;
    }

    public bool IsEnabled()
    {
        return true;
    }
    public class UserInfo
    {
        public string userFullName;
        public string userId;
    }
}
