/*
 * A chat message of the match-request kind, carrying the base message fields and a fixed stars
 * value.
 */
using SimpleJSON;
using UnityEngine;


	public class ClanMatchMessage : ClanMessage
	{
		public int stars;

    public ClanMatchMessage(JSONNode rawData) : base(rawData)
    {
        stars = 999;
    }
	}
