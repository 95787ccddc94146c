// Stand-in helper shared by the sign-in stand-ins (Facebook, Google Play, Game Center, Twitter, VK):
// the local user of this player, derived from the name of the player's data folder
// (UnityEngine.Application.persistentDataPath), so two players with two folders are two users, and
// two folders of one name (e.g. one/p1 and two/p1) are one user signed in on two devices.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

internal static class StandInAccount
{
    private static string FullPath
    {
        get { return Path.GetFullPath(Application.persistentDataPath ?? ".").TrimEnd('/', '\\'); }
    }

    public static string FirstName
    {
        get { return "Player"; }
    }

    /// <summary>The data folder's name without leading dots, e.g. "p1" or "player".</summary>
    public static string LastName
    {
        get
        {
            string name = Path.GetFileName(FullPath).TrimStart('.');
            return name.Length == 0 ? "player" : name;
        }
    }

    public static string FullName
    {
        get { return FirstName + " " + LastName; }
    }

    /// <summary>A numeric id, stable for one service and one data folder name.</summary>
    public static string Id(string service)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(service + "|" + LastName));
        return (BitConverter.ToUInt64(hash, 0) % 1000000000000UL).ToString();
    }

    public static string Token(string service)
    {
        return "standin-" + service + "-" + Id(service);
    }
}
