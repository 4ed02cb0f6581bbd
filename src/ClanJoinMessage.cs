/*
 * A chat notice that a user joined, built from only the name and the message id.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanJoinMessage : ClanMessage
{
    /// <summary>
    /// Uses ClanMessage's empty constructor, so userID and time stay 0; a time of 0 never raises
    /// ClanChatManager.GetLatestMessageTimestamp.
    /// </summary>
    public ClanJoinMessage(JSONNode rawData)
    {
        userName = rawData["userName"].Value;
        messageId = Int32.Parse(rawData["id_message"].Value);
    }
}
