/*
 * Wraps PlayerPrefs as static properties for player options, identity and tutorial state, plus a
 * Unix-time helper. Several control options read as false until tutorialComplete is set, though
 * their setters store the value regardless. Setters call PlayerPrefs without saving, and Save
 * flushes pending writes to disk. The device id, the access-token fallback and the cluster choice
 * add logic on top of plain reads.
 */
using System;
using UnityEngine;

public class SettingsManager
{
    private static string CONTROLSWAP_KEY = "ControlSwap";
	private static string HANDBRAKE_KEY = "HandBrake";
	private static string LOWPHYSICS_KEY = "LowPhysics";
	private static string PINGFPS_KEY = "PingFps";
	private static string CONTROLSV2_KEY = "ControlsV2";
	private static string BACKGROUND_KEY = "Back";
	private static string LANGUAGE_KEY = "Language";
	private static string CLUSTER_KEY = "DesiredCluster";
    private static string FLOATJOYSTICK_KEY = "FloatingJoystick";

    private static string NICKNAME_KEY = "nickname";
    private static string UUID_KEY = "UUID";
    private static string USER_ACCESS_TOKEN = "UserAccessToken";
    private static string TUTORIAL_COMPLETE = "TutorialComplete";
    private static string TUTORIAL_FIRST_START = "TutorialFirstStart";

    /// <summary>
    /// These static fields live in memory only and are never written to PlayerPrefs.
    /// </summary>
    public static string VideoAdsSystem = null;

    public static int desiredServer = 0;
    public static int desiredRoom = 0;
    public static RoomType desiredRoomType = RoomType.FFA;

    public static string uniqueDeviceId
    {
        get
        {
            // Returns the stored id if one exists; otherwise it generates an id, persists it and
            // saves at once, so later calls return the same value.
            var id = PlayerPrefs.GetString(UUID_KEY, null);
            if (!string.IsNullOrEmpty(id))
            {
                return id;
            }

            id = SystemInfo.deviceUniqueIdentifier;

            // On WebGL the first call always gets a random GUID, as does any platform that reports
            // an empty device id.
            if (Application.platform == RuntimePlatform.WebGLPlayer || string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
            }

            PlayerPrefs.SetString(UUID_KEY, id);
            PlayerPrefs.Save();

            return id;
        }
    }

    public static string userAccessToken
    {
        get { return PlayerPrefs.GetString(USER_ACCESS_TOKEN, string.Empty); }
        set { PlayerPrefs.SetString(USER_ACCESS_TOKEN, value); }
    }

    public static string currentAccessToken
    {
        // Falls back to the device id when no user token is stored, so this never returns an empty
        // value.
        get { return string.IsNullOrEmpty(userAccessToken) ? SettingsManager.uniqueDeviceId : SettingsManager.userAccessToken; }
    }

    public static bool tutorialComplete
    {
        get { return PlayerPrefs.GetInt(TUTORIAL_COMPLETE, 0) == 1; }
        set { PlayerPrefs.SetInt(TUTORIAL_COMPLETE, value ? 1 : 0); }
    }

    public static bool tutorialFirstStart
    {
        // Defaults to true, so a fresh install counts as the first start.
        get { return PlayerPrefs.GetInt(TUTORIAL_FIRST_START, 1) == 1; }
        set { PlayerPrefs.SetInt(TUTORIAL_FIRST_START, value ? 1 : 0); }
    }

    public static bool controlSwap
	{
		get
		{
			// Forced to false until the tutorial is complete; after that the stored value is read
			// again.
			if (!SettingsManager.tutorialComplete)
				return false;
			return PlayerPrefs.GetInt(CONTROLSWAP_KEY, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CONTROLSWAP_KEY, value?1:0);
		}
	}
    
    public static string nick
    {
        get
        {
            return PlayerPrefs.GetString(NICKNAME_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(NICKNAME_KEY, value);
        }
    }

	public static bool handBrake
	{
		get
		{
			return PlayerPrefs.GetInt(HANDBRAKE_KEY, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(HANDBRAKE_KEY, value?1:0);
		}
	}

	public static bool pingFps
	{
		get
		{
			return PlayerPrefs.GetInt(PINGFPS_KEY, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(PINGFPS_KEY, value?1:0);
		}
	}

	public static bool controlsV2
	{
		get
		{
			if (!SettingsManager.tutorialComplete)
				return false;
			return PlayerPrefs.GetInt(CONTROLSV2_KEY, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CONTROLSV2_KEY, value?1:0);
		}
	}

    public static bool floatingJoystick
    {
        get
        {
            if (!SettingsManager.tutorialComplete)
                return false;
            return PlayerPrefs.GetInt(FLOATJOYSTICK_KEY, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(FLOATJOYSTICK_KEY, value ? 1 : 0);
        }
    }

	public static Back back
	{
		get
		{
            return (Back)PlayerPrefs.GetInt(BACKGROUND_KEY, 0);
		}
		set
		{
			PlayerPrefs.SetInt(BACKGROUND_KEY, (int)value);
		}
	}
	
    public static int languageId
	{
		get
		{
			// Returns -1 when no language has been stored.
			return PlayerPrefs.GetInt(LANGUAGE_KEY, -1);
		}
		set
		{
			PlayerPrefs.SetInt(LANGUAGE_KEY, value);
		}
	}

    public static ClusterType desiredCluster
    {
        get
        {
            var ret = (ClusterType)PlayerPrefs.GetInt(CLUSTER_KEY, 0);
            // A stored 0, which includes never set, picks a cluster from the system language; that
            // choice is returned but not stored.
            if ((int)ret == 0)
            {
                ret = selectCluster();
            }
            return ret;
        }
        set
        {
            PlayerPrefs.SetInt(CLUSTER_KEY, (int)value);
        }
    }

    private static ClusterType selectCluster()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return ClusterType.en;
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Belarusian:
                return ClusterType.ru;
                
                // Any language not listed falls to the eu cluster.
                default:
                return ClusterType.eu;
        }
    }

    /// <summary>
    /// -1 marks the cache as unfilled; the first get reads PlayerPrefs once, and the setter keeps
    /// the cache in sync.
    /// </summary>
    private static int _lowPhysicsCache = -1;

	public static bool lowPhysics
	{
		get
		{
			if (_lowPhysicsCache == -1)
			{
				_lowPhysicsCache = PlayerPrefs.GetInt(LOWPHYSICS_KEY, 0);
			}
			// Only the stored flag is cached; tutorialComplete is read from PlayerPrefs on every
			// call.
			return _lowPhysicsCache == 1 && SettingsManager.tutorialComplete;
		}
		set
		{
			_lowPhysicsCache = value?1:0;
			PlayerPrefs.SetInt(LOWPHYSICS_KEY, value?1:0);
		}
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

    readonly static DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int GetGMTInSec()
    {
        // Returns whole seconds since the Unix epoch in UTC, truncated to int.
        return (int)((DateTime.UtcNow - UnixEpoch).TotalSeconds);
    }
}
