/*
 * Serializable payload holding only the action string that the other chat message classes also
 * carry.
 */
using UnityEngine;
using System;

[Serializable]
public class BaseChatAction{
	public string action;
}
