/*
 * Reads one season leaderboard entry from JSON; stars, position and id must be numeric or
 * int.Parse throws.
 */
using UnityEngine;
using SimpleJSON;

public class SeasonUserRankingData {
	public int stars;
	public string userName;
	public int position;
	public int id;
	public SeasonUserRankingData(JSONNode rawData) {
		stars = int.Parse(rawData["stars"].Value);
		position = int.Parse(rawData["position"].Value);
		id = int.Parse(rawData["id"].Value);
		userName = rawData["nombre"].Value;
	}
}
