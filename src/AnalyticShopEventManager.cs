/*
 * Static analytics hub for store purchases: cash, single and bulk player or skill cards, boxes and
 * coins. Each raise method copies its static event into a local and invokes it when at least one
 * handler is attached. Several events share delegate types, so handlers are matched by signature
 * rather than by purchase kind.
 */
using UnityEngine;


public class AnalyticShopEventManager : MonoBehaviour
{
    public delegate void CashBoughtHandler(int division, int level, int coins_lost, int cash_won);

    public delegate void CardPlayerBoughtHandler(int division, int level, int cash_lost, int experience_won);

    public delegate void CardSkillBoughtHandler(int division, int level, int cash_lost, int experience_won);

    public delegate void BoxBoughtHandler(int division, int level, int box, int coins_lost);

    public delegate void CoinsBoughtHandler(int division, int level);

    public static event CashBoughtHandler CashBought;

    public static event CardPlayerBoughtHandler CardPlayerBought;

    /// <summary>
    /// Both bulk events are typed with CardPlayerBoughtHandler. Their fourth argument is a
    /// quantity, yet it arrives in the parameter declared as experience_won.
    /// </summary>
    public static event CardPlayerBoughtHandler CardPlayerBulkBought;

    /// <summary>
    /// CardSkillBulkBought uses the player-card delegate type, not CardSkillBoughtHandler; the
    /// signatures are identical, so any (int, int, int, int) method can subscribe.
    /// </summary>
    public static event CardPlayerBoughtHandler CardSkillBulkBought;

    public static event CardSkillBoughtHandler CardSkillBought;

    public static event BoxBoughtHandler BoxBought;

    public static event CoinsBoughtHandler CoinsBought;

    public static void CashBoughtEvent(int division, int level, int coins_lost, int cash_won)
    {
        CashBoughtHandler handler = CashBought;
        if (handler != null)
        {
            handler(division, level, coins_lost, cash_won);
        }
    }

    public static void CardPlayerBoughtEvent(int division, int level, int cash_lost, int experience_won)
    {
        CardPlayerBoughtHandler handler = CardPlayerBought;
        if (handler != null)
        {
            handler(division, level, cash_lost, experience_won);
        }
    }

    /// <summary>
    /// The amount is passed positionally as the fourth argument, so subscribers read it from
    /// whatever they named the fourth parameter.
    /// </summary>
    public static void CardPlayerBoughtBulkEvent(int division, int level, int cash_lost, int amount)
    {
        CardPlayerBoughtHandler handler = CardPlayerBulkBought;
        if (handler != null)
        {
            handler(division, level, cash_lost, amount);
        }
    }

    public static void CardSkillBoughtBulkEvent(int division, int level, int cash_lost, int amount)
    {
        CardPlayerBoughtHandler handler = CardSkillBulkBought;
        if (handler != null)
        {
            handler(division, level, cash_lost, amount);
        }
    }

    public static void CardSkillBoughtEvent(int division, int level, int cash_lost, int experience_won)
    {
        CardSkillBoughtHandler handler = CardSkillBought;
        if (handler != null)
        {
            handler(division, level, cash_lost, experience_won);
        }
    }

    public static void BoxBoughtEvent(int division, int level, int box, int coins_lost)
    {
        BoxBoughtHandler handler = BoxBought;
        if (handler != null)
        {
            handler(division, level, box, coins_lost);
        }
    }

    /// <summary>
    /// Only division and level are reported for coin purchases; no amounts are passed.
    /// </summary>
    public static void CoinsBoughtEvent(int division, int level)
    {
        CoinsBoughtHandler handler = CoinsBought;
        if (handler != null)
        {
            handler(division, level);
        }
    }
}
