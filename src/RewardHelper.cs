using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Static helpers that turn reward JSON into RewardBase entries, grant them, and total them.
/// </summary>
public class RewardHelper : MonoBehaviour {

    /// <summary>
    /// Build rewards from JSON Format
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static List<RewardBase> BuildRewards (JSONNode data) {
        // Card ids are resolved through the CollectionManager found in the scene.
        CollectionManager cm = FindObjectOfType<CollectionManager> ();
        List<RewardBase> rewards = new List<RewardBase> ();
        int coins;
        int cash = 0;
        // TryParse leaves 0 when coins or cash are absent or not numeric. Only positive amounts
        // create an entry, so each list holds at most one coins entry and one cash entry.
        int.TryParse (data["coins"], out coins);
        int.TryParse (data["cash"], out cash);

        if (coins > 0) {
            rewards.Add(new CoinsReward(coins));
        }

        if (cash > 0) {
            rewards.Add(new CashReward(cash));
        }

        int cardId;
        int cardQuantity=0;
        CardType cardType;
        // Each card needs integer type, id and quantity values. int.Parse throws on anything else,
        // so one bad card entry aborts the whole build.
        for (int i=0; i<data["cards"].Count; i++) {
            JSONNode card = data["cards"][i];
            cardType = (CardType)int.Parse (card["type"]);
            cardId = int.Parse (card["id"]);
            cardQuantity = int.Parse (card["quantity"]);
            // Any card type other than Player is treated as a magic card.
            if (cardType == CardType.Player) {
                rewards.Add (new CardReward (cm.GetPlayerById (cardId), cardQuantity));
            } else {
                rewards.Add (new MagicCardReward (cm.GetMagicById (cardId), cardQuantity));
            }
        }
        return rewards;
    }

    /// <summary>
    /// Adds a set of reward to our collection
    /// </summary>
    /// <param name="rewards">Rewards</param>
    public static bool ConsumeRewards (List<RewardBase> rewards) {
        // Nothing is granted and false is returned when there is no CollectionManager or the list
        // is empty. Otherwise the method returns true.
        CollectionManager cm = FindObjectOfType<CollectionManager> ();
        if (cm == null || rewards.Count <= 0)
            return false;
        foreach (RewardBase reward in rewards) {
            if (reward is CashReward) {

            } else if (reward is CoinsReward) {

            } else if (reward is CardReward) {
                CardReward card = (CardReward)reward;
                // The collection is updated before the received event is raised, so listeners see
                // the new amount. One event is raised per card entry.
                cm.AddPlayerCardAmout (card.cd.id, card.GetAmount ());
                LineUpEventManager.CardReceivedDidFinishEvent(card.cd);
            } else if (reward is MagicCardReward) {
                MagicCardReward card = (MagicCardReward)reward;
                cm.AddMagicCardAmout (card.cd.id, card.GetAmount ());
                LineUpEventManager.CardReceivedDidFinishEvent(card.cd);
            }

        }
        return true;
    }

    /// <summary>
    /// Get the amount of magic cards in a list of rewards
    /// </summary>
    /// <param name="rewards">List of rewards</param>
    /// <returns>amount of magic cards</returns>
    public static int GetNumMagicCards (List<RewardBase> rewards) {
        int cont = 0;
        foreach (RewardBase reward in rewards) {
            if (reward is MagicCardReward)
                cont++;
        }
        return cont;
    }

    /// <summary>
    /// Get the amount of player cards in a list of rewards
    /// </summary>
    /// <param name="rewards">List of rewards</param>
    /// <returns>amount of player cards</returns>
    public static int GetNumPlayerCards (List<RewardBase> rewards) {
        int cont = 0;
        foreach (RewardBase reward in rewards) {
            if (reward is CardReward)
                cont++;
        }
        return cont;
    }


    /// <summary>
    /// Get the amount of coins in a list of rewards
    /// </summary>
    /// <param name="rewards">List of rewards</param>
    /// <returns>Coins Reward</returns>
    public static int GetCoinsReward (List<RewardBase> rewards) {
        CoinsReward r = null;
        foreach (RewardBase reward in rewards) {
            if (reward is CoinsReward) {
                r = (CoinsReward)reward;
                return r.GetAmount ();
            }
        }
        return 0;
    }

    /// <summary>
    /// Get the amount of cash in a list of rewards
    /// </summary>
    /// <param name="rewards">List of rewards</param>
    /// <returns>Cash Reward</returns>
    public static int GetCashReward (List<RewardBase> rewards) {
        CashReward r = null;
        foreach (RewardBase reward in rewards) {
            if (reward is CashReward) {
                r = (CashReward)reward;
                return r.GetAmount ();
            }
        }
        return 0;
    }
}
