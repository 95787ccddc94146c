/*
 * Serializable reply to a clan invite; the constructor stores the target id as requesterId, along
 * with our name and acceptance.
 */
using UnityEngine;
using System;

[Serializable]
public class ClanInviteAnswerOut {
	public string action = "clanInviteAnswer";
	public int requesterId;
	public bool answer;
	public string name;

	public ClanInviteAnswerOut(int targetId, string myName, bool accepted){
		requesterId = targetId;
		name = myName;
		answer = accepted;
	}
}
