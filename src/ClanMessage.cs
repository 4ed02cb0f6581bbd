/*
 * Base class for chat messages, holding the sender, time and message id that every kind shares.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanMessage {
    public int userID;
    public string userName;
    public int time;
    public int messageId;
    public string userFBID;

	/// <summary>
	/// Empty constructor for subclasses that read their own fields, such as the join and leave
	/// notices.
	/// </summary>
	public ClanMessage()
	{
	}

	public ClanMessage(JSONNode rawData)
	{
		userID = Int32.Parse(rawData["userID"].Value);
		userName = rawData["userName"].Value;
        time = Int32.Parse(rawData["time"].Value);
        messageId = Int32.Parse(rawData["id_message"].Value);
        userFBID = rawData["facebookID"].Value;
	}

	public override string ToString()
	{
		// Example output: User: 5 # Name: X # 1000. Subclasses append their own lines to it.
		return "User: " + userID + " # Name: " + userName + " # " + time;
	}
}
