/*
 * Serializable outgoing chat message whose action reuses ChatMessageIn.ACTION, so sent and
 * received messages share one action value.
 */
using UnityEngine;
using System;

[Serializable]
public class ChatMessageOut {
	public string action = ChatMessageIn.ACTION;
	public string message;
	public string name;

	public ChatMessageOut(string nick, string message){
		name = nick;
		this.message = message;
	}
}
