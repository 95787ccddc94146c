/*
 * Serializable join request naming a room and a device id; note the constructor takes the room
 * first.
 */
using UnityEngine;
using System;

[Serializable]
public class JoinRoomOut {

	public string action = "join";
	public string deviceId;
	public string room;

	public JoinRoomOut(string room, string deviceId){
		this.deviceId = deviceId;
		this.room = room;
	}
}
