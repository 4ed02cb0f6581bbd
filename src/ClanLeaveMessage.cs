/*
 * A chat notice that a user left, built from only the name and the message id; userID and time
 * keep their default of 0.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanLeaveMessage : ClanMessage
{
    public ClanLeaveMessage(JSONNode rawData)
    {
        userName = rawData["userName"].Value;
        messageId = Int32.Parse(rawData["id_message"].Value);
    }
}
