// Stands in for the game's server: its in-memory state (players by device and ticket, clubs,
// replays, pending payments). Given a --state file, the Dispatcher writes it there after every request and
// reads it back at the next start.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public class OwnedCard
    {
        public bool Owned, InLineup;
        public int Level = 1, Copies;
    }

    /// <summary>A match box slot. Status is BoxStatus: Empty=0 Idle=1 WaitingTimeout=2 ReadyToOpen=3.</summary>
    public class Slot
    {
        public int Status, Type, Division;
        public DateTime End;
    }

    public class ShopCard
    {
        public int Id, Price, Left;
    }

    public class Player
    {
        public int Id;
        public string Ticket, Name = string.Empty, FbId = string.Empty, FbName, Email, Language = "en", DeviceToken;
        public int Coins, Cash, Experience, Stars, Goals, Division;
        public Dictionary<int, OwnedCard> Cards = new Dictionary<int, OwnedCard>();
        public Slot[] Slots;
        public int FreeAmount, GoalCounter, VideoCounter;
        public DateTime FreeNext;
        public long ShopPeriod = -1;
        public List<ShopCard> ShopCards = new List<ShopCard>();
        public bool OfferBought;
        public int ClubId;
        public DateTime NextRequest;
        public int PendingClub;                    // a closed club this player asked to join
        public int ReceivedCard, ReceivedAmount;   // donated cards not yet shown by getMessages
        public string ReceivedFrom = string.Empty;
        public int SeasonId;
        public JsonObject SeasonReward;            // the ended season's reward until it is opened
        public JsonObject Reward;                  // coins credited from outside the game (offer wall), shown once
        public bool SeasonRewardSent;
        public List<string> Payments = new List<string>();
    }

    public class Club
    {
        public int Id, OwnerId, MinStars, DonationsWeek;
        public string Name, Desc;
        public bool IsOpen;
        public List<int> Members = new List<int>();
        public Dictionary<int, int> Donations = new Dictionary<int, int>();
        public List<JsonObject> Messages = new List<JsonObject>();
    }

    public class Replay
    {
        public int Id, Views, MessageId, ClubId;
        public JsonObject Data;
    }

    /// <summary>The one state class: everything the answers change. Guarded by one lock in Dispatcher.</summary>
    public class ServerState
    {
        public Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public Dictionary<string, int> Devices = new Dictionary<string, int>();
        public Dictionary<string, int> Tickets = new Dictionary<string, int>();
        public Dictionary<int, Club> Clubs = new Dictionary<int, Club>();
        public Dictionary<int, Replay> Replays = new Dictionary<int, Replay>();
        public Dictionary<string, KeyValuePair<int, string>> PendingPayments = new Dictionary<string, KeyValuePair<int, string>>();
        public int NextPlayer = 1, NextClub = 1, NextMessage = 1, NextReplay = 1, NextPayment = 1;
        public DateTime Started = DateTime.UtcNow;
        public JsonObject Message;                 // the message of the day the operators posted (PostMessage)
        public double ClockOffset;   // seconds of game time the hosts ran ahead of real time (Dispatcher.Advance)
    }
}
