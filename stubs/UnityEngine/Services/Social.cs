// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms: the default platform is a local one
// whose user signs in at once, with an id and name derived from the data folder (Application.persistentDataPath,
// so two players with two folders differ); scores and achievements are logged and acknowledged.
// Social.Active can be set to another ISocialPlatform.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    /// <summary>
    /// Only these members are declared here; Unity's platform interface also loads users,
    /// achievements and leaderboards and shows their UI.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get; private set; }
        public string id { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            string folder = Path.GetFullPath(Application.persistentDataPath).TrimEnd('/', '\\');
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("social|" + folder));
            id = (BitConverter.ToUInt64(hash, 0) % 1000000000000UL).ToString();
            userName = "Player " + Path.GetFileName(folder).TrimStart('.');
            authenticated = true;
            Debug.Log("Social: local user " + userName + " (" + id + ") signed in");
            callback?.Invoke(true);
        }
    }

    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser => user;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board);
            callback?.Invoke(user.authenticated);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get => active ??= new Local();
            set => active = value;
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}
