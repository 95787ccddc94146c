/*
 * Serializable incoming chat message with sender, level, clan and age fields; the constructor
 * builds one whose sender name is System.
 */
using UnityEngine;
using System;

[Serializable]
public class ChatMessageIn {
	public const string ACTION = "message";
	public string action;
	public int userId = -1;
	public int level;
	public string name;
	public string message;
	public int secondsAgo;
	public int clanId;
	public string clanTag = string.Empty;

	public ChatMessageIn(string message){
		name = "System";
		this.message = message;
	}
}
