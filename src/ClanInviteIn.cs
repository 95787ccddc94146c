/*
 * Serializable incoming clan invite describing the inviting user by id, name, level and clan.
 */
using UnityEngine;
using System;

[Serializable]
public class ClanInviteIn {
	public const string ACTION = "requestClanInvite";
	public string action;
	public int userId;
	public int clanId;
	public string clanTag;
	public int level;
	public string name;
}
