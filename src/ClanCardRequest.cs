/*
 * Represents a chat message asking clan mates for cards. The constructor reads the common message
 * fields through the ClanMessage base, then the card fields. The static Encode builds the outgoing
 * JSON string for a new request from the current User and the clock.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ClanCardRequest : ClanMessage {
    public int idCard;
    public int receivedAmount;
    public int maxAmount;
    public bool canDonate;

    public ClanCardRequest(JSONNode rawData) : base(rawData)
    {
        idCard = Int32.Parse(rawData["idCard"].Value);
        receivedAmount = Int32.Parse(rawData["received"].Value);
        maxAmount = Int32.Parse(rawData["max_amount"].Value);
        // Boolean.Parse throws unless the value is true or false in any letter case, unlike the
        // TryParse used by the member data classes.
        canDonate = Boolean.Parse(rawData["can_donate"].Value);
    }

    public static string Encode(string idMessage, int idCard, int amount)
    {
        JSONNode rawData = new JSONClass();
        // Whole seconds since the Unix epoch; the cast to int drops the fraction.
        int timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        rawData.Add("id_message", new JSONData(idMessage));
        // The id and name always come from the current User; only the message id, card id and
        // amount come from the caller.
        rawData.Add("userID", new JSONData(User.id.ToString()));
        rawData.Add("userName", new JSONData(User.name.ToString()));
        rawData.Add("time", new JSONData(timestamp));
        rawData.Add("type", new JSONData(ChatMessageType.Request.ToString()));
        rawData.Add("idCard", new JSONData(idCard.ToString()));
        rawData.Add("amount", new JSONData(amount.ToString()));
        return rawData.ToString();
    }

    public override string ToString()
    {
        // For idCard 12, 3 received and a maximum of 10, this appends a line reading Card: 12 # 3
        // / 10 to the base summary.
        return base.ToString() + "\nCard: " + idCard + " # " + receivedAmount + " / " + maxAmount;
    }

    public int GetCardId()
    {
        return idCard;
    }
}
