/*
 * Static analytics hub for match lifecycle events: game start, bot start, finish, draw,
 * abandonment, movement timeout, disconnection wins and losses, and the first chat message. Each
 * raise method snapshots its static event and calls it only when at least one handler is
 * subscribed. Because the events are static, subscriptions persist independently of any instance
 * of this component.
 */
using UnityEngine;


public class AnalyticGameEventManager : MonoBehaviour
{
    public delegate void BeginGameHandler(int Division_Number, int SubDivision_Number, int Coins_User_Number, int Players_User_Number);

    public delegate void BeginGamewithBotHandler();

    public delegate void FinishGameHandler(int points, int Box_Number, int Stars_Won, int Stars_Lost, int cash_won);

    public delegate void GameStateHandler();

    public delegate void MatchwithChatHandler(string message);

    public static event BeginGameHandler BeginGame;

    public static event BeginGamewithBotHandler BeginGameWithBot;

    public static event FinishGameHandler FinishGame;

    /// <summary>
    /// Five events share this parameterless delegate, so one handler method can subscribe to
    /// several of them.
    /// </summary>
    public static event GameStateHandler AbandonedGame;

    public static event GameStateHandler FinishGameDraw;

    public static event GameStateHandler MovementTimeout;

    public static event GameStateHandler GameLostDesconexion;

    public static event GameStateHandler GameWonDesconexion;

    public static event MatchwithChatHandler MatchwithChat;

    /// <summary>
    /// Arguments are passed by position. The third and fourth values arrive in the delegate's
    /// Coins_User_Number and Players_User_Number slots, and Level_Number arrives in
    /// SubDivision_Number.
    /// </summary>
    public static void BeginGameEvent(int Division_Number, int Level_Number, int Coins_User_Number, int Cash_User_Number)
    {
        BeginGameHandler handler = BeginGame;
        if (handler != null)
        {
            handler(Division_Number, Level_Number, Coins_User_Number, Cash_User_Number);
        }
    }

    public static void BeginGameWithBotEvent()
    {
        BeginGamewithBotHandler handler = BeginGameWithBot;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// The five ints reach FinishGame subscribers unchanged and in declaration order.
    /// </summary>
    public static void FinishGameEvent(int points, int Box_Number, int Stars_Won, int Stars_Lost, int cash_won)
    {
        FinishGameHandler handler = FinishGame;
        if (handler != null)
        {
            handler(points, Box_Number, Stars_Won, Stars_Lost, cash_won);
        }
    }

    public static void AbandonedGameEvent()
    {
        GameStateHandler handler = AbandonedGame;
        if (handler != null)
        {
            handler();
        }
    }

    public static void FinishGameDrawEvent()
    {
        GameStateHandler handler = FinishGameDraw;
        if (handler != null)
        {
            handler();
        }
    }

    public static void MovementTimeoutEvent()
    {
        GameStateHandler handler = MovementTimeout;
        if (handler != null)
        {
            handler();
        }
    }

    public static void GameLostDesconexionEvent()
    {
        GameStateHandler handler = GameLostDesconexion;
        if (handler != null)
        {
            handler();
        }
    }

    public static void GameWonDesconexionEvent()
    {
        GameStateHandler handler = GameWonDesconexion;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// Raises the MatchwithChat event. The method name does not match the event name, so
    /// subscribers attach to MatchwithChat.
    /// </summary>
    public static void FirstMessageMatchEvent(string message)
    {
        MatchwithChatHandler handler = MatchwithChat;
        if (handler != null)
        {
            handler(message);
        }
    }
}
