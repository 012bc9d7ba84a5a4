/*
 * Serializable record of one player's account, Facebook profile and session identifiers, plus a
 * string-to-string dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class playerData
{
	public int userID;

	public string fbID;

	public string fbName;

	public string fbEmail;

	public string sessionID;

	public string userName;

	public string password;

	public Dictionary<string, string> loginMemory = new Dictionary<string, string>();
}
