/*
 * Serializable outgoing friend request to a target id; its action constant differs from
 * FriendRequestIn.ACTION.
 */
using UnityEngine;
using System;

[Serializable]
public class FriendRequestOut {
	public const string ACTION = "requestFriend";
	public string action = ACTION;
	public int targetId;
	public string name;

	public FriendRequestOut(int id, string myName){
		targetId = id;
		name = myName;
	}
}
