// Stand-in for the VK Unity plugin (the VKUnity scene component and its result types): init and login
// succeed at once as the local user of this data folder (see StandInAccount); users.get answers that
// user's name as the VK API would, in LitJson JsonData.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public enum VKLoginState
{
    LoggedOut,
    LoggedIn
}

public class VKError
{
    public string errorMessage;
}

public class VKRequest
{
    public string method;
}

public class VKAccessToken
{
    public string userId;
    public string accessToken;
}

public class VKResponse
{
    public JsonData json;
}

/// <summary>The users.get answer: {"response":[{"uid":..,"first_name":..,"last_name":..}]}.</summary>
public class VKResponseObject
{
    public List<Dictionary<string, string>> response;
}

public class VKUnity : MonoBehaviour
{
    private VKAccessToken token;

    public void InitUnity(Action<VKLoginState> onDone, Action<VKError> onError)
    {
        Debug.Log("VK stand-in: initialized");
        onDone(token == null ? VKLoginState.LoggedOut : VKLoginState.LoggedIn);
    }

    public void LoginVK(Action<VKAccessToken> onDone, Action<VKError> onError)
    {
        token = new VKAccessToken { userId = StandInAccount.Id("vk"), accessToken = StandInAccount.Token("vk") };
        Debug.Log("VK stand-in: logged in as " + StandInAccount.FullName);
        onDone(token);
    }

    public void DoUsersGetRequest(Action<VKResponse> onDone, Action<VKError> onError, Action<VKRequest, int, int> onAttempt,
        params string[] args)
    {
        if (token == null)
        {
            onError(new VKError { errorMessage = "Not logged in" });
            return;
        }
        var user = new JsonData();
        user["uid"] = token.userId;
        user["first_name"] = StandInAccount.FirstName;
        user["last_name"] = StandInAccount.LastName;
        var json = new JsonData();
        json["response"] = new JsonData();
        json["response"].Add(user);
        onDone(new VKResponse { json = json });
    }

    public VKAccessToken GetVKAccessToken()
    {
        return token;
    }

    public void LogoutVK()
    {
        token = null;
        Debug.Log("VK stand-in: logged out");
    }
}
