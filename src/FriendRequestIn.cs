/*
 * Serializable incoming friend request describing the sender's id, level, name and clan, with
 * clanTag defaulting to empty.
 */
using UnityEngine;
using System;

[Serializable]
public class FriendRequestIn {
	public const string ACTION = "friendRequest";
	public string action;
	public int userId;
	public int level;
	public string name;
	public int clanId;
	public string clanTag = string.Empty;
}
