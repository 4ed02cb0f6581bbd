/*
 * A chat message asking to join the clan. Decoding adds the requester's user id to the base
 * fields, and Encode builds the outgoing JSON.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanJoinRequest : ClanMessage {
    int idUser;
    public ClanJoinRequest(JSONNode rawData) : base(rawData)
    {
        idUser = Int32.Parse(rawData["userID"].Value);
    }

    public static string Encode(int idUser, int idCard)
    {
        JSONNode rawData = new JSONClass();
        int timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        rawData.Add("userID", new JSONData(User.id.ToString()));
        rawData.Add("userName", new JSONData(User.name.ToString()));
        rawData.Add("time", new JSONData(timestamp));
        rawData.Add("type", new JSONData(ChatMessageType.JoinRequest.ToString()));
        // Both userID and id_user carry the current User.id.
        rawData.Add("id_user", new JSONData(User.id.ToString()));
        return rawData.ToString();
    }

    public int GetUserID()
    {
        return idUser;
    }
}
