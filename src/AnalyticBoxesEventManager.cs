/*
 * Static analytics hub for loot-box events: each raise method copies its static event into a local
 * and invokes it only when it is non-null, so raising with no subscribers does nothing. Because
 * the events are static, subscribers attach to the class rather than to any component instance,
 * and any code can raise an event without holding a reference. The raise methods read no instance
 * state.
 */
using UnityEngine;


public class AnalyticBoxesEventManager : MonoBehaviour
{
    public delegate void BoxWonHandler(string where_from, int division, int level, int box);

    public delegate void BoxBeginUnblockHandler(int division, int level, int box, int seconds);

    public delegate void BoxUnblockedbyCoinHandler(int division, int level, int box, int coins_lost);

    public delegate void BoxOpenedHandler(string where_from, int division, int level, int box, int coins_won, int cash_won, int cards_players_won, int cards_skills_won, int experience_won);

    public delegate void BoxGoalBuilt(int timeLeft);

    public delegate void BoxFreeBuilt(int timeLeft);

    public static event BoxWonHandler BoxWon;

    public static event BoxBeginUnblockHandler BoxBeginUnblock;

    public static event BoxUnblockedbyCoinHandler BoxUnblockbyCoins;

    public static event BoxOpenedHandler BoxOpened;

    public static event BoxGoalBuilt BoxGoalDidBuild;

    public static event BoxFreeBuilt BoxFreeDidBuild;

    /// <summary>
    /// BoxMatchDidBuild reuses the BoxFreeBuilt delegate type, since both take a single int.
    /// </summary>
    public static event BoxFreeBuilt BoxMatchDidBuild;

    public static void BoxWonEvent(string where_from, int division, int level, int box)
    {
        // Reading the event into a local first means a subscriber removing itself between the null
        // check and the call cannot leave a null delegate to invoke; the same pattern is used in
        // every raise method here.
        BoxWonHandler handler = BoxWon;
        if (handler != null)
        {
            handler(where_from, division, level, box);
        }
    }

    public static void BoxBeginUnblockEvent(int division, int level, int box, int seconds)
    {
        BoxBeginUnblockHandler handler = BoxBeginUnblock;
        if (handler != null)
        {
            handler(division, level, box, seconds);
        }
    }

    public static void BoxUnblockbyCoinsEvent(int division, int level, int box, int coinslost)
    {
        BoxUnblockedbyCoinHandler handler = BoxUnblockbyCoins;
        if (handler != null)
        {
            handler(division, level, box, coinslost);
        }
    }

    /// <summary>
    /// Arguments are forwarded in the same order the delegate declares them, and handlers run in
    /// subscription order.
    /// </summary>
    public static void BoxOpenedEvent(string where_from, int division, int level, int box, int coins_won, int cash_won, int cards_players_won, int cards_skills_won, int experience_won)
    {
        BoxOpenedHandler handler = BoxOpened;
        if (handler != null)
        {
            handler(where_from, division, level, box, coins_won, cash_won, cards_players_won, cards_skills_won, experience_won);
        }
    }

    public static void BoxGoalBuiltEvent(int time)
    {
        BoxGoalBuilt handler = BoxGoalDidBuild;
        if (handler != null)
        {
            handler(time);
        }
    }

    public static void BoxFreeBuiltEvent(int time)
    {
        BoxFreeBuilt handler = BoxFreeDidBuild;
        if (handler != null)
        {
            handler(time);
        }
    }

    public static void BoxMatchBuiltEvent(int time)
    {
        // The delegate type is BoxFreeBuilt even though this raises the match event; the int is
        // passed through unchanged.
        BoxFreeBuilt handler = BoxMatchDidBuild;
        if (handler != null)
        {
            handler(time);
        }
    }
}
