/*
 * Holds static chat events that any script can subscribe to without a reference to a manager
 * instance. Each raiser method invokes its event only when at least one handler is attached, so
 * callers can raise an event safely before anyone listens. Handlers run synchronously in the
 * caller's call stack, in subscription order. Because the events are static, subscribers stay
 * referenced until they unsubscribe.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEventManager : MonoBehaviour
{
    public delegate void ClickCardeventHandler(GameObject card, int position);
    public static event ClickCardeventHandler ClickCard;
    /// <summary>
    /// Called when a card in the chat is clicked; position is passed to handlers unchanged.
    /// </summary>
    public static void ClickCardEvent(GameObject card, int position)
    {
        // Raising an event with no subscribers would throw a NullReferenceException, so the null
        // check turns it into a no-op.
        if (ClickCard != null)
            ClickCard(card, position);
    }

    public delegate void ClickWanteventHandler(CardData cd);
    public static event ClickWanteventHandler WantCard;
    public static void WantCardEvent(CardData cd)
    {
        if (WantCard != null)
            WantCard(cd);
    }


    public delegate void ShowInfoeventHandler(GameObject go, CardData cd);
    public static event ShowInfoeventHandler ShowInfo;

    public delegate void SendTexteventHandler(string content);
    public static event SendTexteventHandler SendText;
    public static void SendTextEvent(string content)
    {
        if (SendText != null)
            SendText(content);
    }
    /// <summary>
    /// One delegate type serves both UserJoin and UserLeft, so a handler can be attached to either.
    /// </summary>
    public delegate void UsersStateeventHandler(string UserName);
    public static void ShareReplayEvent()
    {
        if (ShareReplay != null)
            ShareReplay();
    }

    public static void UserJoinEvent(string UserName)
    {
        if (UserJoin != null)
            UserJoin(UserName);
    }

    public static void UserLeftEvent(string UserName)
    {
        if (UserLeft != null)
            UserLeft(UserName);
    }
    public static event UsersStateeventHandler UserJoin;
    public static event UsersStateeventHandler UserLeft;

    public delegate void DonateCardeventHandler(CardData cd, int userID);
    public static event DonateCardeventHandler DonateCard;

    /// <summary>
    /// userID identifies the other party of the donation and is forwarded as given.
    /// </summary>
    public static void DonateCardEvent(CardData cd, int userID)
    {
        if (DonateCard != null)
            DonateCard(cd, userID);
    }

    public delegate void ClanMessageReceivedHandler(ClanMessage message);
    public static event ClanMessageReceivedHandler ClanMessageReceived;

    public delegate void ReplaySharedHandler();
    public static event ReplaySharedHandler ShareReplay;


    public static void ClanMessageReceivedEvent(ClanMessage message)
    {
        if (ClanMessageReceived != null)
            ClanMessageReceived(message);
    }

    public static void ShowInfoEvent(GameObject go, CardData cd)
    {
        if (ShowInfo != null)
            ShowInfo(go, cd);
    }
}
