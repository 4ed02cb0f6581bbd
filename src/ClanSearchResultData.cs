/*
 * Holds one clan from a search result list, parsed from a JSON node.
 */
using System;
using SimpleJSON;
using UnityEngine;


	public class ClanSearchResultData
	{
		public string clanName;
		public string numMembers;
		public int stars;
        public bool canJoin;
        public int clubID = -1;
        public string imageUrl;

        public ClanSearchResultData(JSONNode rawData)
        {
            clanName = rawData["nombre"].Value;
            // stars is read from min_stars.
            stars = Int32.Parse(rawData["min_stars"].Value);
            clubID = Int32.Parse(rawData["id"].Value);
            Boolean.TryParse(rawData["can_join"].Value, out canJoin);
            // Joins two fields into one display string. Example: num_usuarios 12 and max_member 50
            // give 12/50.
            numMembers = rawData["num_usuarios"].Value + "/" + rawData["max_member"].Value;
            imageUrl = rawData["image_url"].Value;
        }
	}
