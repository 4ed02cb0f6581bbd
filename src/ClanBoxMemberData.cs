/*
 * Holds one member row parsed from a JSON node. The fields are read one by one in the constructor.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanBoxMemberData {
    public string userName;
    public int goals;
    public int level;
    public int donatedAmount;
    public bool isCaptain;
    public int position;
    public int userID;

    public ClanBoxMemberData(JSONNode rawData) {
        userName = rawData["name"].Value;
        goals = Int32.Parse(rawData["goals"].Value);
        // TryParse leaves isCaptain false when the value is not a boolean string. The Int32.Parse
        // calls around it throw instead.
        Boolean.TryParse(rawData["is_captain"].Value, out isCaptain);
        position = Int32.Parse(rawData["position"].Value);
        userID = Int32.Parse(rawData["userID"].Value);
    }
}
