/*
 * Serializable reply to a friend request, carrying the requester's id, our name and whether we
 * accepted.
 */
using UnityEngine;
using System;

[Serializable]
public class FriendAnswerOut {
	public string action = "friendAnswer";
	public int requesterId;
	public string name;
	public bool answer;

	public FriendAnswerOut(int id, string myName, bool accepted){
		requesterId = id;
		name = myName;
		answer = accepted;
	}
}
