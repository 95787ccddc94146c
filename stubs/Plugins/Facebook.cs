// Stand-in for the Facebook Unity SDK (namespaces Facebook and Facebook.Unity): init and login succeed at
// once as the local user of this data folder (see StandInAccount); the Graph call "/me" answers its name.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface ILoginResult
    {
        string Error { get; }
    }

    public interface IGraphResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    internal class StandInResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("Facebook stand-in: initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook stand-in: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Every permission asked for is granted, with no login dialog; the real SDK shows
            // Facebook's login and grants only what the user accepts.
            AccessToken.CurrentAccessToken = new AccessToken(StandInAccount.Token("facebook"), StandInAccount.Id("facebook"),
                new List<string>(permissions));
            Debug.Log("Facebook stand-in: logged in as " + StandInAccount.FullName);
            if (callback != null)
            {
                callback(new StandInResult());
            }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new StandInResult();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else if (query.StartsWith("/me"))
            {
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "first_name", StandInAccount.FirstName },
                    { "last_name", StandInAccount.LastName }
                };
            }
            else
            {
                // Only paths starting with "/me" get an answer, and always the same three fields;
                // the real Graph API serves other paths.
                result.Error = "Unsupported query " + query;
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("Facebook stand-in: logged out");
        }
    }
}
