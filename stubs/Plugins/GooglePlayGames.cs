// Stand-in for the Google Play Games plugin (namespaces GooglePlayGames and GooglePlayGames.BasicApi):
// PlayGamesPlatform is a UnityEngine.SocialPlatforms.ISocialPlatform that Activate makes Social.Active;
// its user signs in at once as the local user of this data folder (see StandInAccount); scores,
// achievements and the leaderboard UI are logged.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        public string userName
        {
            get { return authenticated ? StandInAccount.FullName : ""; }
        }

        public string id
        {
            get { return authenticated ? StandInAccount.Id("google") : ""; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Play Games stand-in: signed in as " + userName);
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Play Games stand-in: achievement " + achievementID + " " + progress);
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Play Games stand-in: score " + score + " to " + board);
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Play Games stand-in: achievements");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games stand-in: leaderboards");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("Play Games stand-in: leaderboard " + leaderboardId);
        }

        /// <summary>Null unless signed in.</summary>
        public string GetAccessToken()
        {
            return user.authenticated ? StandInAccount.Token("google") : null;
        }

        public void SignOut()
        {
            user.authenticated = false;
            Debug.Log("Play Games stand-in: signed out");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Status codes of the plugin's API; here so the namespace that src/ imports exists.</summary>
    public enum CommonStatusCodes
    {
        Success = 0
    }
}
