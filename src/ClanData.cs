/*
 * Parses the player's clan record, including its current event, from a JSON node and stamps the
 * moment it was read.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanData
{
	public int id;
	public string name;
	public int stars; // puntos
	public int donationsWeek;
	public int donationTimer;
	public string members;
	public bool canJoin;
	public float donationTimerStartedAt;
	public float eventTimerStartedAt;

	public string eventName;
	public int eventTimer;
	public string eventButtonImageURL;
	public int eventId;
	public ClanData(JSONNode rawData)
	{
		// Int32.Parse on id and total_stars throws on a missing or non-numeric value. The TryParse
		// fields fall back to 0 or false instead.
		id = Int32.Parse(rawData["id"].Value);
		name = rawData["nombre"].Value;
		stars = Int32.Parse(rawData["total_stars"].Value);
		Int32.TryParse(rawData["donations"].Value, out donationsWeek);
		members = rawData["num_members"].Value;
		Boolean.TryParse(rawData["can_join"].Value, out canJoin);
		Int32.TryParse(rawData["donation_timer"].Value, out donationTimer);  
		// The event fields are read from a nested event object inside the node.
		Int32.TryParse(rawData["event"]["id"].Value, out eventId);
		Int32.TryParse(rawData["event"]["timer"].Value, out eventTimer);
		eventName = rawData["event"]["nombre"].Value;
		eventButtonImageURL = rawData["event"]["img_button"].Value;
		// Records when the donation and event timers were received, so the time left can be worked
		// out from elapsed real time.
		donationTimerStartedAt = Time.realtimeSinceStartup;
		eventTimerStartedAt = donationTimerStartedAt;
	}
}
