/*
 * Serializable outgoing clan invite to a target id, sharing its action value with ClanInviteIn.
 */
using UnityEngine;
using System;

[Serializable]
public class ClanInviteOut {
	public string action = ClanInviteIn.ACTION;
	public int targetId;
	public string name;

	public ClanInviteOut(int id, string myName){
		targetId = id;
		name = myName;
	}
}
