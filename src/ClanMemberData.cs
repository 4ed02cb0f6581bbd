/*
 * Holds one clan roster entry parsed from a JSON node, turning raw experience into a level.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanMemberData {
	public string userName;
	public int stars;
	public int level;
	public int donatedAmount;
	public bool isCaptain;
	public int position;
    public int userID;

    public ClanMemberData(JSONNode rawData) {
        userName = rawData["nombre"].Value;
		stars = Int32.Parse(rawData["stars"].Value);
		int exp = Int32.Parse(rawData["experience"].Value);
		// The level is derived from experience through User.GetRivalLevelFromExp rather than read
		// directly.
		level = User.GetRivalLevelFromExp(exp);
		donatedAmount = Int32.Parse(rawData["donation"].Value);
		Boolean.TryParse(rawData["is_captain"].Value, out isCaptain);
		position = Int32.Parse(rawData["position"].Value);
        userID = Int32.Parse(rawData["id"].Value);
    }
}
