/*
 * Static cache of the player's clan, built from the last ClanInfoPacket received.
 * RefreshWithPacket stores the packet and replaces the members list with its members, while
 * DropClan clears both. Every property reads through haveClan, so with no packet, or a packet
 * whose found flag is false, each returns a fallback value (0, an empty string, or -1 for
 * leaderId) instead of touching the packet.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyClanInfo
{
	public static ClanInfoPacket lastMyClanPacket = null;
	public static List<ClanEntry> members = new List<ClanEntry>();

	public static bool haveClan
	{
		get { return lastMyClanPacket != null && lastMyClanPacket.found; }
	}
	
	public static int clanId
	{
		get { return haveClan ? lastMyClanPacket.clanId : 0; }
	}
	
	public static string shortName
	{
		get { return haveClan ? lastMyClanPacket.shortName : string.Empty; }
	}

	public static string longName
	{
		get { return haveClan ? lastMyClanPacket.longName : string.Empty; }
	}
	
	public static string description
	{
		get { return haveClan ? lastMyClanPacket.description : string.Empty; }
	}
	
	public static int leaderId
	{
		get { return haveClan ? lastMyClanPacket.leaderId : -1; }
	}
	
	public static int place
	{
		get { return haveClan ? lastMyClanPacket.place : 0; }
	}
	
	
	public static long power
	{
		get { return haveClan ? lastMyClanPacket.power : 0; }
	}
	
	public static int maxMembers
	{
		get { return haveClan ? lastMyClanPacket.membersLimit : 0; }
	}
	
	public static long dissolveTime
	{
		get { return haveClan ? lastMyClanPacket.dissolveTime : 0; }
	}
		
	public static void RefreshWithPacket(ClanInfoPacket packet)
	{
		lastMyClanPacket = packet;
		
		// Cleared first so the list holds just this packet's members, not ones left from an
		// earlier refresh.
		members.Clear();
		members.AddRange(packet.members);
	}
	
	public static void DropClan()
	{
		lastMyClanPacket = null;
		members.Clear();
	}
	
}
