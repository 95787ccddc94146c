/*
 * Serializable report that names a user by id and nick and carries the reported message text,
 * tagged with action report.
 */
using UnityEngine;
using System;

[Serializable]
public class ChatReportOut {
	public string action = "report";
	public int userId;
	public string nick;
	public string message;

	public ChatReportOut(int id, string nick, string message){
		userId = id;
		this.nick = nick;
		this.message = message;
	}
}
