/*
 * A chat message that shares a match replay, adding the replay id, division, view count and both
 * sides' names and clubs to the base fields.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanReplayMessage : ClanMessage
{
    public int idReplay;
    public int division;
    public int views;
    public string localName;
    public string visitorName;
    public string localClub;
    public string visitorClub;
    public ClanReplayMessage(JSONNode rawData) : base(rawData)
    {
        // These three Int32.Parse calls throw on a missing or non-numeric value, and then no
        // message object is created.
        idReplay = Int32.Parse(rawData["id"].Value);
        division = Int32.Parse(rawData["division"].Value);
        views = Int32.Parse(rawData["views"].Value);
        localName = rawData["local_name"].Value;
        visitorName = rawData["visitor_name"].Value;
        localClub = rawData["local_club"].Value;
        visitorClub = rawData["visitor_club"].Value;
    }
}
