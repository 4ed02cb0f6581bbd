/*
 * Holds one box offered for sale, copying its name, division, coin price, type, card count, cash
 * prize and card-prize table from a BoxData, and keeping that BoxData as well.
 */
using System.Collections.Generic;
using SimpleJSON;

public class BoxPurchasable
{
    public string name;
    public int division;
    public BoxType type;
    public string possibleCashPrize;
    public int totalCards;
    public int coinsPrice;
    public Dictionary<CardRarity, int> possibleCardPrizes = new Dictionary<CardRarity, int>();

    public BoxData data;

    public BoxPurchasable(BoxData data)
    {
        this.name = data.name;
        this.division = data.division;
        this.coinsPrice = data.coinsPrice;
        this.type = data.type;
        this.totalCards = data.totalCards;
        this.possibleCashPrize = data.possibleCashPrize;
        // The dictionary is assigned by reference, so this object and the BoxData share one table
        // and changes to either show in both; the empty dictionary from the field initializer is
        // discarded.
        this.possibleCardPrizes = data.possibleCardPrizes;
        this.data = data;
    }
}
