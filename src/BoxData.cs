using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data for a reward box. It is either a slot box with an id, status and timer, or a shop
/// offer with a coin price, plus the card and cash prizes it may contain.
/// </summary>
public class BoxData {
    public int id;
    public BoxType type; 
    public BoxStatus status; 
    public string name;
    public string possibleCashPrize;
	public int totalCards;
    public Dictionary<CardRarity, int> possibleCardPrizes = new Dictionary<CardRarity, int>();
    public int division;
    public int coinsPrice;

    public int timeLeft;
    public int timeLeftWhenCreated;

    public BoxData(int id, BoxType type, BoxStatus status, string name, int timeLeft, int totalCards, string possibleCashPrize, Dictionary<CardRarity, int> cardPrizes, int division)
    {
        this.id = id;
        this.type = type;
        this.status = status;
        this.name = name;
        this.timeLeft = timeLeft;
        // Stores the startup-relative second at which the timer runs out: timeLeft 600, created at
        // 100.7 s after startup, gives 700.
        this.timeLeftWhenCreated = timeLeft + (int)Time.realtimeSinceStartup;
        this.totalCards = totalCards;
        this.possibleCashPrize = possibleCashPrize;
        this.possibleCardPrizes = cardPrizes;
        this.division = division;
    }

    /// <summary>
    /// Leaves id, status, timeLeft and timeLeftWhenCreated at their defaults.
    /// </summary>
    public BoxData(string name, int division, int coinsPrice, BoxType type, int totalCards, string possibleCashPrize, Dictionary<CardRarity, int> cardPrizes)
    {
        this.name = name;
        this.division = division;
        this.coinsPrice = coinsPrice;
        this.type = type;
        this.totalCards = totalCards;
        this.possibleCashPrize = possibleCashPrize;
        this.possibleCardPrizes = cardPrizes;
    }

    public int GetPossibleCardPrizeByRarity(CardRarity rarity)
    {
        int amount = 0;

        // A rarity missing from the dictionary leaves amount at 0.
        this.possibleCardPrizes.TryGetValue(rarity, out amount);

        return amount;
    }
}
