/*
 * Holds the local player's account state and fills it from server packets. The constructor seeds
 * both dictionaries with a zero entry for every enum value, so lookups for known skins and smiles
 * succeed before any packet arrives. RefreshWithPacket(MyPlayerInfo) turns remaining-seconds
 * durations into absolute end times in Unix seconds, and the query methods compare those end times
 * with the current time. It finishes by asking SkinsManager to reapply the selected skin, so
 * SkinsManager.instance must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccountInfo
{
    public bool skinsUnlocked;
    public int coins;
    public int videosLeft;
    public int massBoostEndSecond;
    public int unionBoostEndSecond;
    public int showMassEndSecond;
    public int selectedSkin;
    public int level;
    public long exp;
    public int clanId;
    public int clanPerms;

	/// <summary>
	/// Each value is the Unix second until which that skin stays unlocked; the seeded 0 reads as
	/// already expired.
	/// </summary>
	public Dictionary<Skin, long> skins = new Dictionary<Skin, long>();
	public Dictionary<MassSkin, int> smiles = new Dictionary<MassSkin, int>();

	public AccountInfo()
	{
		var skinTypes = System.Enum.GetValues(typeof(Skin));
		foreach (Skin skin in skinTypes)
		{
			skins.Add(skin, 0);
		}
		var smileTypes = System.Enum.GetValues(typeof(MassSkin));
		foreach (MassSkin smile in smileTypes)
		{
			smiles.Add(smile, 0);
		}
	}

    public bool haveClan { get { return clanId > 0; } }

    public int GetSmileCount(MassSkin t)
    {
        // The default smile always reports a count of 1, whatever the dictionary holds; keys
        // missing from the dictionary count as zero.
        if (t == MassSkin.Default)
        {
            return 1;
        }

        if (!smiles.ContainsKey(t))
        {
            return 0;
        }

        return smiles[t];
    }

    public long GetSkinUnlockedTill(Skin skin)
    {
        if (!skins.ContainsKey(skin))
        {
            return 0;
        }

        return skins[skin];
    }

    public void RefreshWithPacket(MyPlayerInfo packet)
	{
        int now = SettingsManager.GetGMTInSec();

        this.level = packet.level;
        this.exp = packet.exp;
		this.coins = packet.coins;
		this.skinsUnlocked = packet.skinsUnlocked;
		foreach (var smile in packet.smiles.Keys)
		{
		    var t = (MassSkin)smile;
		    // Entries for the default smile or for ids outside the enum are skipped, so no new
		    // keys are added and the default entry is never overwritten.
		    if (t == MassSkin.Default || !this.smiles.ContainsKey(t))
		    {
		        continue;
		    }

		    this.smiles[t] = packet.smiles[smile];
		}
		
		foreach (var skinId in packet.skins.Keys)
		{
			var skin = (Skin)skinId;
			if (skin == Skin.Default || !this.skins.ContainsKey(skin))
			{
				continue;
			}

            // The packet holds seconds remaining, and adding now stores an end time: with now at
            // 1000 and 3600 left, the stored value is 4600.
            this.skins[skin] = now + packet.skins[skinId];
		}

		this.videosLeft = packet.videosLeft;

		this.massBoostEndSecond = TimeUtils.GetGMTInSec() + packet.massBoostLeft;
        this.unionBoostEndSecond = TimeUtils.GetGMTInSec() + packet.unionBoostLeft;

		this.selectedSkin = packet.selectedSkin;
        this.showMassEndSecond = TimeUtils.GetGMTInSec() + packet.showMassLeft;

        this.clanId = packet.clanId;
        this.clanPerms = packet.clanPerms;

        SkinsManager.instance.RestoreSkin();
	}

    public void RefreshWithPacket(SmileUsed packet)
    {
        var t = (MassSkin)packet.smileId;
        if (t == MassSkin.Default || !this.smiles.ContainsKey(t))
        {
            return;
        }

        // Min means this packet can only lower the stored count, never raise it.
        this.smiles[t] = Mathf.Min(this.smiles[t], packet.smileLeft);
    }

    public bool isMassBoost()
	{
        return TimeUtils.GetGMTInSec() < this.massBoostEndSecond;
	}

    public bool isShowMass()
	{
        return TimeUtils.GetGMTInSec() < this.showMassEndSecond;
	}

	public int GetShowMassSecondsLeft()
	{
        // Clamped at zero, so an expired effect reports 0 rather than a negative count.
        return Mathf.Max(0, this.showMassEndSecond - TimeUtils.GetGMTInSec());
	}

	public int GetMassBoostSecondsLeft()
	{
        return Mathf.Max(0, this.massBoostEndSecond - TimeUtils.GetGMTInSec());
	}

    public bool isUnionBoost()
    {
        return TimeUtils.GetGMTInSec() < this.unionBoostEndSecond;
    }

    public int GetUnionBoostSecondsLeft()
    {
        return Mathf.Max(0, this.unionBoostEndSecond - TimeUtils.GetGMTInSec());
    }

    public void ResetClan()
    {
        this.clanId = 0;
        this.clanPerms = 0;
    }
}
