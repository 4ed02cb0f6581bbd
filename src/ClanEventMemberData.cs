/*
 * Holds one player's standing in a clan event, parsed from a JSON node.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanEventMemberData {
    public string userName;
    public int goals;
    public int level;
    public int donatedAmount;
    public int position;
    public int userID;
    public int coinsPrize; // custom
    public string clubName; // custom

    public ClanEventMemberData(JSONNode rawData)
    {
        userName = rawData["nombre"].Value;
        goals = Int32.Parse(rawData["points"].Value);
        position = Int32.Parse(rawData["position"].Value);
        userID = Int32.Parse(rawData["id_usuario"].Value);
        // TryParse leaves coinsPrize at 0 when the prize is absent or not a number; the Parse
        // calls above throw instead.
        Int32.TryParse(rawData["prize_coins"].Value, out coinsPrize);
        clubName = rawData["clan"].Value;
    }
}
