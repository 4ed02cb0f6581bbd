/*
 * Turns match events into short comma-separated codes and, when the game ends, saves them in
 * PlayerPrefs with a JSON-style header for replays. The static Send methods pack arguments into
 * Photon Hashtables under small byte keys. SerializeEvent adds a wait time and prefixes the
 * sender, "1" for the user or "-1" for the rival. It then dispatches on the event code to an Event
 * method that reads those keys back. Awake must run first: it sets the static instance, resets the
 * timer flag and stores the user lineup, and every static entry point depends on that instance.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;

//Records game events as compact codes and stores the match log for replays

public class GameRecorder : MonoBehaviour
{
    //HEADER
    //Events codes
    //CODE = EFFECT

    // 1,X,X = CARD PLAYED

    // 2,X = FLIP COIN

    // 5, X, X = ATTACK TO TOKEN
    // 7, X = ATTACK TO KEEPER, X

    // 6 = END TURN

    // 8, X, X = MAGIC CARD PLAYED
    // 9, X, X = SKILL PLAYED

    // 100, X = CHAT MESSAGE

    // 101 = SURRENDER RECEIVED

    // 102 = RIVAL STALLING

    // 103 = MULLIGAN END RECEIVED

    // 10, X, X = DRAW CARD
    // 11, X = DESTROY CARD

    //Sender: 1 = User, -1 = Rival

    public static GameRecorder instance;
    /// <summary>
    /// Static so the static Serialize methods can share it; Awake resets it so each match's first
    /// event records a zero wait.
    /// </summary>
    private static bool isFirstEvent = true;
    /// <summary>
    /// Real time of the previous recorded event, used to measure the gap before the next one.
    /// </summary>
    private static float timeStarted;


    /// <summary>
    /// Entries look like "sender,code,args"; for example, an attack from token 3 on token 5
    /// recorded as rival gives "-1," then the ATTACK code, then ",3,5".
    /// </summary>
    public List<string> eventList = new List<string>();
    /// <summary>
    /// One entry per event, in the same order as eventList, holding the seconds since the previous
    /// event as text.
    /// </summary>
    public List<string> waitList = new List<string>();

    /// <summary>
    /// Holds a JSON array text such as [{"id":4,"lvl":2}], inserted unquoted into the match log.
    /// </summary>
    public string userLineupPlayers;

    public string userLineupMagicCards;

    public string rivalLineupPlayers;

    /// <summary>
    /// Set by StoreRivalLineup, which must run before the match log is built for the rival arrays
    /// to hold data.
    /// </summary>
    public string rivalLineupMagicCards;
    void Awake()
    {
        isFirstEvent = true;
        instance = this;
        StoreUserLineup();
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable so a disabled or destroyed recorder no
        // longer receives match events.
        GameEventManager.GameEnd += OnGameEnd;

        GameEventManager.EndTurn += OnEndTurn;
    }

    void OnDisable()
    {
        GameEventManager.GameEnd -= OnGameEnd;

        GameEventManager.EndTurn -= OnEndTurn;
    }

    void OnGameEnd()
    {
        try
        {
            // The log is not saved while a replay plays, so watching a replay leaves the stored
            // one unchanged.
            if (SceneManagerHelper.ActiveSceneName != "ReplayPlayer")
            {
                // Any exception while building the log, such as a missing GameManager or
                // RivalChat, is swallowed by the empty catch, and nothing is saved.
                PlayerPrefs.SetString("dataRawReplay", BuildMatchLog());
            }
        }
        catch { }
    }

    void OnEndTurn(Player p, int turnNumber)
    {
        // Only the rival's turn end is recorded here, as an ENDTURN event with sender "-1".
        if (p is RemotePlayer)
        {
            SendTurnEndedEv();
        }
    }

    /// <summary>
    /// Builds the log by plain string concatenation; no JSON library is used, so names and values
    /// are written as they are. Header values are quoted strings, and the lineup fields are raw
    /// arrays.
    /// </summary>
    string BuildMatchLog()
    {
        //Build header
        //Build event and wait list
        string eventString = string.Empty;
        string waitListString = string.Empty;

        if(eventList == null || waitList == null)
        { return string.Empty; }

        // Joins the events with ";" between them; for example, three entries a, b, c give "a;b;c".
        for (int i = 0; i < eventList.Count; i++)
        {
            eventString += eventList[i];
            if (i < eventList.Count - 1)
            {
                eventString += ";";
            }
        }

        for (int i = 0; i < waitList.Count; i++)
        {
            waitListString += waitList[i];
            if (i < eventList.Count - 1)
            {
                waitListString += ";";
            }
        }


        // Looks up the scene's GameManager and RivalChat for the result, names, keeper data and
        // rival id at the time the game ends.
        GameManager gm = FindObjectOfType<GameManager>();
        
        RivalChat rivalChat = FindObjectOfType<RivalChat>();

        string toReturn = "{";

        //Header

        toReturn += "\"result\":\"" + ((int)gm.GetGameResult()).ToString() + "\",";

        toReturn += "\"division\":\"" + User.userDivision + "\",";

        toReturn += "\"userName\":\"" + User.name + "\",";
        toReturn += "\"rivalName\":\"" + rivalChat.userName.text + "\",";
        
        toReturn += "\"userLevel\":\"" + User.userLevel + "\",";

        toReturn += "\"rivalLevel\":\"" + RemotePlayer.lvl + "\",";

        toReturn += "\"rivalId\":\"" + gm.netManager.GetRivalID() + "\",";

        toReturn += "\"userKeeperId\":\"" + gm.userKeeper.id + "\",";
        toReturn += "\"userKeeperHp\":\"" + gm.userKeeper.initialMaxHp + "\",";
        toReturn += "\"remoteKeeperId\":\"" + gm.remoteKeeper.id + "\",";
        toReturn += "\"remoteKeeperHp\":\"" + gm.remoteKeeper.initialMaxHp + "\",";

        // The lineup strings are already JSON arrays, so they are added without quotes.
        toReturn += "\"userPlayers\":" + userLineupPlayers + ",";
        toReturn += "\"userMagics\":" + userLineupMagicCards + ",";

        toReturn += "\"rivalPlayers\":" +rivalLineupPlayers + ",";
        toReturn += "\"rivalMagics\":" + rivalLineupMagicCards + ",";

        toReturn += "\"waitTimers\":\"" + waitListString + "\",";

        //Event List
        toReturn += "\"events\":\"" + eventString + "\"";

        toReturn += "}";

        string log = toReturn;

        return log;
    }

    /// <summary>
    /// Reads the user's current lineup from the CollectionManager and writes it as two JSON arrays
    /// of id and level objects.
    /// </summary>
    void StoreUserLineup()
    {
        CollectionManager cm = FindObjectOfType<CollectionManager>();
        // Counts the cards written so far, so that a comma goes after every card except the last.
        // With three cards, commas follow counts 1 and 2 only.
        int cardsToLog = 0;

        userLineupPlayers = "[";
        foreach (CardData playerCard in cm.GetLinedUpPlayerCards())
        {
            userLineupPlayers += "{\"id\":" + playerCard.id.ToString() + ",\"lvl\":" + playerCard.lvl.ToString() + "}";
            cardsToLog++;
            if(cardsToLog < cm.GetLinedUpPlayerCards().Count)
            {
                userLineupPlayers += ",";
            }
        }
        userLineupPlayers += "]";

        // Reset before the magic loop; otherwise the player count would carry over and the comma
        // test would be off.
        cardsToLog = 0;


        userLineupMagicCards = "[";
        foreach (CardData magicCard in cm.GetLinedUpMagicCards())
        {
            userLineupMagicCards += "{\"id\":" + magicCard.id.ToString() + ",\"lvl\":" + magicCard.lvl.ToString() + "}";
            cardsToLog++;
            if (cardsToLog < cm.GetLinedUpMagicCards().Count)
            {
                userLineupMagicCards += ",";
            }
        }
        userLineupMagicCards += "]";
    }

    /// <summary>
    /// Does the same as StoreUserLineup, but for the rival's lineup; it must be called once that
    /// lineup is known to the CollectionManager.
    /// </summary>
    public void StoreRivalLineup()
    {
        CollectionManager cm = FindObjectOfType<CollectionManager>();
        int cardsToLog = 0;

        rivalLineupPlayers = "[";
        foreach (CardData playerCard in cm.GetRivalLinedUpPlayerCards())
        {
            rivalLineupPlayers += "{\"id\":" + playerCard.id.ToString() + ",\"lvl\":" + playerCard.lvl.ToString() + "}";
            cardsToLog++;
            if (cardsToLog < cm.GetRivalLinedUpPlayerCards().Count)
            {
                rivalLineupPlayers += ",";
            }
        }

        rivalLineupPlayers += "]";

        cardsToLog = 0;

        
        rivalLineupMagicCards = "[";
        foreach (CardData magicCard in cm.GetRivalLinedUpMagicCards())
        {
            rivalLineupMagicCards += "{\"id\":" + magicCard.id.ToString() + ",\"lvl\":" + magicCard.lvl.ToString() + "}";
            cardsToLog++;
            if (cardsToLog < cm.GetRivalLinedUpMagicCards().Count)
            {
                rivalLineupMagicCards += ",";
            }
        }

        rivalLineupMagicCards += "]";
    }

    /// <summary>
    /// Records an event with sender "1". It does nothing until Awake has set the instance.
    /// </summary>
    public static void SerializeUserEvent(byte eventcode, System.Object content)
    {
        if (instance == null)
        {
            return;
        }

        SerializeEvent("1", eventcode, content);
    }

    protected System.Collections.IEnumerator SerializeSkillRoutine(string user, byte eventcode, System.Object content)
    {
        yield return new WaitForEndOfFrame();
        SerializeEvent(user, eventcode, content);
    }

    /// <summary>
    /// Records an event with sender "-1". Most Send methods below go through here.
    /// </summary>
    public static void SerializeRemoteEvent(byte eventcode, System.Object content)
    {
        if (instance == null)
        {
            return;
        }

        SerializeEvent("-1", eventcode, content);
    }


    /// <summary>
    /// Each call adds exactly one wait entry and, when the Event method returns normally, one event
    /// entry. The two lists stay index-aligned.
    /// </summary>
    public static void SerializeEvent(string senderid, byte eventcode, System.Object content)
    {
        if (instance == null)
        {
            return;
        }

        // The first event after Awake gets a zero wait and starts the clock. Each later event
        // stores its gap from the previous event, so an event 2.5 s after the last one stores
        // "2.5".
        if (isFirstEvent)
        {
            isFirstEvent = false;
            timeStarted = Time.realtimeSinceStartup;
            instance.waitList.Add((0f).ToString());
        }
        else
        {
            // Invariant culture keeps a "." decimal separator, so the number cannot be confused
            // with the "," and ";" separators.
            instance.waitList.Add((Time.realtimeSinceStartup - timeStarted).ToString(System.Globalization.CultureInfo.InvariantCulture));
            timeStarted = Time.realtimeSinceStartup;
        }

        int eventToSend = eventcode;
        // The content becomes null when it is missing or not a Photon Hashtable. The Event methods
        // then return an empty string, and the entry is just the sender prefix.
        ExitGames.Client.Photon.Hashtable hashContent = content as Hashtable;
        string fullEvent = senderid + ",";

        // The switch works on the int value, so the case labels compare against the GameEventCode
        // constants.
        switch (eventToSend)
        {
            case GameEventCode.DRAWCARD:
                fullEvent += instance.EventDrawCard(hashContent);
                break;

            case GameEventCode.DESTROYCARD:
                fullEvent += instance.EventDestroyCard(hashContent);
                break;

            case GameEventCode.CARDPLAYED:
                fullEvent += instance.EventCard(hashContent);
                break;

            case GameEventCode.MAGICCARDPLAYED:
                fullEvent += instance.EventMagicCard(hashContent);
                break;

            case GameEventCode.SKILLPLAYED:
                fullEvent += instance.EventSkill(hashContent);
                break;

            case GameEventCode.ATTACK:
                fullEvent += instance.EventAttack(hashContent);
                break;

            case GameEventCode.ATTACKKEEPER:
                fullEvent += instance.EventAttackKeeper(hashContent);
                break;

            case GameEventCode.ENDTURN:
                fullEvent += instance.EventEndTurn();
                break;

            case GameEventCode.SURRENDER_RECEIVED:
                fullEvent += instance.SurrenderReceived();
                break;

            case GameEventCode.MULLIGAN_END:
                fullEvent += instance.MulliganEndReceived();
                break;

            case GameEventCode.CHATMESSAGESEND:
                fullEvent += instance.EventChatMessage(hashContent);
                break;


        }

        instance.eventList.Add(fullEvent);
    }

    public string EventDrawCard(Hashtable cnt)
    {
        if (cnt != null)
        {
            // Key 1 holds a bool and key 2 the card id, matching what SendDrawCardEv stores.
            bool isPlayer = (bool)cnt[(byte)1];
            int cardId = (int)cnt[(byte)2];

            int isPlayerID;
            if (isPlayer)
            {
                isPlayerID = 1;
            }
            else
            {
                isPlayerID = 0;
            }

            // The bool is written as 1 or 0; for example, true with card 42 gives the DRAWCARD
            // code followed by ",1,42".
            string toReturn = GameEventCode.DRAWCARD.ToString() + "," + isPlayerID + "," + cardId;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    public string EventDestroyCard(Hashtable cnt)
    {
        if (cnt != null)
        {
            int card = (int)cnt[(byte)1];

            string toReturn = GameEventCode.DESTROYCARD.ToString() + "," + card;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Key 1 is the card id. Key 5 is the target's table position, which SendTokenCardPlayedEv sets
    /// only when there is a target.
    /// </summary>
    public string EventCard(Hashtable cnt)
    {
        if (cnt != null)
        {
            int card = (int)cnt[(byte)1];
            int target = 0;

            // If key 5 is absent or not an int, the cast throws, and the target is recorded as 0.
            try
            {
                target = (int)cnt[(byte)5];
            }
            catch
            {
                target = 0;
            }

            string toReturn = GameEventCode.CARDPLAYED.ToString() + "," + card + "," + target;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Magic cards and skills keep their target under key 7 rather than key 5. A failed read leaves
    /// the target at 0.
    /// </summary>
    public string EventMagicCard(Hashtable cnt)
    {
        if (cnt != null)
        {
            int target = 0;
            int card = (int)cnt[(byte)1];

            try
            {
                target = (int)cnt[(byte)7];
            }
            catch
            {
            }

            string toReturn = GameEventCode.MAGICCARDPLAYED.ToString() + "," + card + "," + target;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    public string EventSkill(Hashtable cnt)
    {
        if (cnt != null)
        {
            int target = 0;
            int skill = (int)cnt[(byte)1];

            try
            {
                target = (int)cnt[(byte)7];
            }
            catch
            {
            }

            string toReturn = GameEventCode.SKILLPLAYED.ToString() + "," + skill + "," + target;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Key 1 is the attacker and key 2 the defender, as stored by SendAttackEv.
    /// </summary>
    public string EventAttack(Hashtable cnt)
    {
        if (cnt != null)
        {
            int att = (int)cnt[(byte)1];
            int def = (int)cnt[(byte)2];

            string toReturn = GameEventCode.ATTACK.ToString() + "," + att + "," + def;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    public string EventAttackKeeper(Hashtable cnt)
    {
        if (cnt != null)
        {
            int att = (int)cnt[(byte)1];

            string toReturn = GameEventCode.ATTACKKEEPER.ToString() + "," + att;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// End turn, surrender and mulligan end carry no arguments, so only their code follows the
    /// sender.
    /// </summary>
    public string EventEndTurn()
    {
        string toReturn = GameEventCode.ENDTURN.ToString();
        return toReturn;
    }

    public string SurrenderReceived()
    {
        string toReturn = GameEventCode.SURRENDER_RECEIVED.ToString(); ;
        return toReturn;
    }

    public string MulliganEndReceived()
    {
        string toReturn = GameEventCode.MULLIGAN_END.ToString(); ;
        return toReturn;
    }


    /// <summary>
    /// Key 1 holds the reply number chosen, not message text.
    /// </summary>
    public string EventChatMessage(Hashtable cnt)
    {
        if (cnt != null)
        {
            int reply = (int)cnt[(byte)1];

            string toReturn = GameEventCode.CHATMESSAGESEND.ToString() + "," + reply;
            return toReturn;
        }
        else
        {
            return string.Empty;
        }
    }


    //SEND EVENTS OUT

    public static void SendCardPlayedEv(Card card, Cell cell, PlayerToken target)
    {
        // Magic cards record the target's id, so target must be non-null on that path. Other cards
        // pass the target on, and it may be null there.
        if (card is CardMagic)
        {
            SendMagicCardPlayedEv(card.getCardData().Id, target.id);
        }
        else
        {
            SendTokenCardPlayedEv(card.getCardData(), cell, target);
        }
    }

    public static void SendTokenCardPlayedEv(CardData card, Cell cell, PlayerToken target)
    {
        // Keys 2 to 4 store attack, defense and rarity, but EventCard reads only keys 1 and 5 from
        // this table.
        Hashtable content = new Hashtable();
        content[(byte)1] = card.Id;
        content[(byte)2] = card.Attack;
        content[(byte)3] = card.Defense;
        content[(byte)4] = card.Rarity;

        if (target != null)
            { content[(byte)5] = target.GetTablePosition(); }
        
        SerializeRemoteEvent((byte)GameEventCode.CARDPLAYED, content);
    }

    public static void SendMagicCardPlayedEv(int cardId, int target)
    {
        Hashtable content = new Hashtable();


        content[(byte)1] = cardId;
        content[(byte)7] = target;

        SerializeRemoteEvent((byte)GameEventCode.MAGICCARDPLAYED, content);
    }



    public static void SendDrawCardEv(CardData cd)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = cd.isPlayer;
        content[(byte)2] = cd.id;

        SerializeUserEvent((byte)GameEventCode.DRAWCARD, content);
    }

    public static void SendDestroyCardEv(CardData cd)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = cd.id;

        SerializeUserEvent((byte)GameEventCode.DESTROYCARD, content);
    }

    public static void SendSkillPlayedEv(int skillHolder, int target)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = skillHolder;
        content[(byte)7] = target;
        
        SerializeRemoteEvent((byte)GameEventCode.SKILLPLAYED, content);
    }

    public static void SendSkillPlayedUserEv(int skillHolder, int target)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = skillHolder;
        content[(byte)7] = target;
        SerializeUserEvent((byte)GameEventCode.SKILLPLAYED, content);
    }

    /// <summary>
    /// Uses the instance to run the coroutine, so Awake must have run first. The event is recorded
    /// at the end of the current frame instead of immediately.
    /// </summary>
    public static void SendSkillDelayed(int skillHolder, int target)
    {
        instance.StartCoroutine(instance.SendSkillDelayedRoutine(skillHolder, target));
    }

    public System.Collections.IEnumerator SendSkillDelayedRoutine(int skillHolder, int target)
    {
        yield return new WaitForEndOfFrame();
        SendSkillPlayedEv(skillHolder, target);
    }

    /// <summary>
    /// Same as SendSkillDelayed, but it records the skill with the user as sender.
    /// </summary>
    public static void SendSkillDelayedUser(int skillHolder, int target)
    {
        instance.StartCoroutine(instance.SendSkillDelayedUserRoutine(skillHolder, target));
    }

    public System.Collections.IEnumerator SendSkillDelayedUserRoutine(int skillHolder, int target)
    {
        yield return new WaitForEndOfFrame();
        SendSkillPlayedUserEv(skillHolder, target);
    }

    public static void SendAttackEv(int attacker, int defender)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = attacker;
        content[(byte)2] = defender;

        SerializeRemoteEvent((byte)GameEventCode.ATTACK, content);
    }

    public static void SendAttackKeeperEv(int attacker)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = attacker;

        SerializeRemoteEvent((byte)GameEventCode.ATTACKKEEPER, content);
    }

    /// <summary>
    /// The turn value goes under key 1 and is recorded with sender "-1".
    /// </summary>
    public static void SendFlippedCoinEv(int turn)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = turn;

        SerializeRemoteEvent((byte)GameEventCode.FLIPCOIN, content);
    }

    public static void SendTurnEndedEv()
    {
        SerializeRemoteEvent((byte)GameEventCode.ENDTURN, null);
    }

    public static void SendSurrenderEv()
    {
        SerializeRemoteEvent((byte)GameEventCode.SURRENDER_RECEIVED, null);
    }

    public static void SendMulliganEndEv()
    {
        SerializeRemoteEvent((byte)GameEventCode.MULLIGAN_END, null);
    }

    /// <summary>
    /// Records a stalling event with no content, with sender "-1".
    /// </summary>
    public static void SendRivalAFKEv()
    {
        SerializeRemoteEvent((byte)GameEventCode.STALLING, null);
    }



    public static void SendChatMessage(int reply)
    {
        Hashtable content = new Hashtable();
        content[(byte)1] = reply;

        SerializeRemoteEvent((byte)GameEventCode.CHATMESSAGESEND, content);
    }
}
