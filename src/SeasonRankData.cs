/*
 * Builds one season rank from JSON: the points needed to reach it, its name, its id and whether it
 * is the player's own rank. It also builds the reward box that goes with the rank. The box's card
 * minimums per rarity are optional, while every other number is parsed strictly and throws if
 * missing.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class SeasonRankData {
	public int stars;
	public string rankName;
	public BoxData box_data;
	public int rankNumber;
	public bool isMine;


	public SeasonRankData(JSONNode data) {
		stars = int.Parse(data["min_points"].Value);
		rankName = data["nombre"].Value;
		rankNumber = int.Parse(data["id"].Value);
		// Only an owner value of exactly 1 marks this rank as the player's.
		isMine = int.Parse(data["owner"].Value) == 1;
		BoxType boxType = (BoxType)int.Parse(data["box"]["id"]);
		Dictionary<CardRarity,int> possiblePrizes = null;
		int rarePrizes;
		int epicPrizes;
		int legendaryPrizes = 0;

		possiblePrizes = new Dictionary<CardRarity, int>();
		rarePrizes = 0;
		epicPrizes = 0;
		legendaryPrizes = 0;
		// Missing rarity minimums become 0, because TryParse writes 0 when it fails.
		int.TryParse(data["box"]["min_rare"],out rarePrizes);
		int.TryParse(data["box"]["min_epic"],out epicPrizes);
		int.TryParse(data["box"]["min_legend"],out legendaryPrizes);
		possiblePrizes.Add(CardRarity.Rare,rarePrizes);
		possiblePrizes.Add(CardRarity.Epic,epicPrizes);
		possiblePrizes.Add(CardRarity.Legendary,legendaryPrizes);

		// The cash prize is kept as display text. For example, min 100 and max 500 give "100 -
		// 500".
		BoxData boxData = new BoxData(data["box"]["name"],int.Parse(data["box"]["level"]),0,boxType,int.Parse(data["box"]["num_cards"]),(data["box"]["cash_min"] + " - " + data["box"]["cash_max"]),possiblePrizes);

		box_data = boxData;
	}
}
