// Stands in for the game's server: the request dispatcher (one switch on "service/op"), the
// shared answer shapes (payload, userHeader, boxes, shop) and the PRINOTRAConfig, Users, Ranking
// and Utils ops. The other ops are in Dispatcher.Game.cs and Dispatcher.Club.cs.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    /// <summary>The posted form fields. A field sent twice keeps its first value.</summary>
    public class Form : Dictionary<string, string>
    {
        public string S(string key)
        {
            string v;
            return TryGetValue(key, out v) && v != null ? v : string.Empty;
        }

        public int I(string key)
        {
            int v;
            int.TryParse(S(key), out v);
            return v;
        }
    }

    /// <summary>Client reward list (REWARD_CONTENT): what a box, offer or purchase granted.</summary>
    public class Loot
    {
        public int Coins, Cash;
        public List<int[]> Cards = new List<int[]>();   // {CardType, id, quantity}

        public JsonObject ToJson()
        {
            JsonArray cards = new JsonArray();
            foreach (int[] c in Cards)
            {
                cards.Add(new JsonObject { ["type"] = c[0], ["id"] = c[1], ["quantity"] = c[2] });
            }
            return new JsonObject { ["coins"] = Coins, ["cash"] = Cash, ["cards"] = cards };
        }
    }

    public partial class Dispatcher
    {
        // Status codes of Services.StatusCode that the client handles.
        const int Ok0 = 0, NotDone = 1, SessionLost = -5, Database = -100, ErrorOpenPack = 51, ErrorBuyPack = 52,
            InvalidPayment = -6001, Kicked = 711;

        readonly GameData data;
        readonly ServerState state = new ServerState();
        readonly string url, stateFile;
        readonly object gate = new object();
        readonly Random random = new Random();
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>stateFile, when given, keeps the state across runs: read here, written after every request.</summary>
        public Dispatcher(GameData data, string url, string stateFile)
        {
            this.data = data;
            this.url = url;
            this.stateFile = stateFile;
            if (stateFile != null && File.Exists(stateFile))
                state = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(stateFile), StateJson);
        }

        /// <summary>Answers one request; key is "service/op" (the last two path segments).</summary>
        public string Handle(string key, Form f)
        {
            lock (gate)
            {
                string answer = Dispatch(key, f).ToJsonString(JsonOut);
                if (stateFile != null)
                    File.WriteAllText(stateFile, JsonSerializer.Serialize(state, StateJson));
                return answer;
            }
        }

        JsonObject Dispatch(string key, Form f)
        {
            // Ops reached before there is a ticket identify the device themselves.
            switch (key)
            {
                case "PRINOTRAConfig/getURL": return Ok("PRINOTRAConfig", new JsonObject { ["url"] = url });
                case "PRINOTRAConfig/getData": return GetData(f);
                case "PRINOTRAConfig/refreshTicket": return RefreshTicket(f);
                case "Users/register": return Register(f);
                case "Users/recuperarFB": return RecoverFacebook(f);
                case "tapjoy": return TapjoyCredit(f);
            }

            Player p = Resolve(f);
            if (p == null) return Status(SessionLost);
            Touch(p);

            switch (key)
            {
                case "Users/setName": return SetName(p, f);
                case "Users/vincularFB": return LinkFacebook(p, f);
                case "Users/logout": return Logout(p);
                case "Users/selectLanguage": return SelectLanguage(p, f);
                case "Users/setDeviceToken": p.DeviceToken = f.S("name"); return Status(Ok0);
                case "Ranking/getRanking": return GetRanking(p);
                case "Ranking/openRankingBox": return OpenRankingBox(p, f);
                case "Shop/buyCard": return BuyCard(p, f, false);
                case "Shop/buyAllCards": return BuyCard(p, f, true);
                case "Shop/buyCash": return BuyCash(p, f);
                case "Shop/buyBox": return BuyBox(p, f);
                case "Shop/buyOffer": return BuyOffer(p);
                case "Shop/getUserShop": return Ok("Shop", ShopNode(p));
                case "InAPPPurchases/insertTemp": return InsertTemp(p, f);
                case "InAPPPurchases/insertTempOffer": return InsertTemp(p, f);
                case "InAPPPurchases/insertPago": return InsertPayment(p, f, false);
                case "InAPPPurchases/insertPagoOffer": return InsertPayment(p, f, true);
                case "Boxes/startUnlock": return StartUnlock(p, f);
                case "Boxes/openBox": return OpenBoxOp(p, f);
                case "Boxes/videoSeen": return VideoSeen(p);
                case "Boxes/deleteCountDown": return DeleteCountDown(p, f);
                case "Boxes/refresh": return BoxesAnswer(Ok0, p, null);
                case "Matches/initializeMatch": return InitializeMatch(p, f);
                case "Matches/startMatch": return Status(Ok0);
                case "Matches/storeMatchResult": return StoreMatchResult(p, f);
                case "Coleccion/upgradeCard": return UpgradeCard(p, f);
                case "Coleccion/getCardInfo": return GetCardInfo(p, f);
                case "Coleccion/storeLineups": return StoreLineups(p, f);
                case "Club/createClub": return CreateClub(p, f);
                case "Club/searchClub": return SearchClub(p, f);
                case "Club/joinClub": return JoinClub(p, f);
                case "Club/getClubData": return GetClubData(p);
                case "Club/getMessages": return GetMessages(p);
                case "Club/sendTextMessage": return SendTextMessage(p, f);
                case "Club/requestCard": return RequestCard(p, f);
                case "Club/donateCard": return DonateCard(p, f);
                case "Club/getClubInfo": return GetClubInfo(p, f);
                case "Club/leaveClub": return LeaveClub(p);
                case "Club/kickMember": return KickMember(p, f);
                case "Club/acceptMember": return AnswerJoin(p, f, true);
                case "Club/rejectMember": return AnswerJoin(p, f, false);
                case "Club/getEventInfo": return GetEventInfo(p);
                case "Club/getClanBoxInfo": return Status(Ok0);
                case "Club/sendReplay": return SendReplay(p, f);
                case "Club/viewReplay": return ViewReplay(p, f);
                case "Club/sendMatch": return SendMatch(p);
                case "Club/deleteMatch": return DeleteMatch(p, f);
                case "Utils/setNewText": Console.Error.WriteLine("GameServer: new text " + f.S("section") + "." + f.S("key") + " = " + f.S("text")); return Status(Ok0);
                case "Utils/reportError": Console.Error.WriteLine("GameServer: client error " + f.S("data")); return Status(Ok0);
            }
            Console.Error.WriteLine("GameServer: unknown op " + key);
            return Status(Database);
        }

        // ------------------------------------------------------------------ small helpers

        static JsonObject Status(int status) { return new JsonObject { ["status"] = status }; }

        static JsonObject Ok(string key, JsonNode body) { return new JsonObject { ["status"] = Ok0, [key] = body }; }

        static JsonObject Answer(int status, string key, JsonObject body) { return new JsonObject { ["status"] = status, [key] = body }; }

        /// <summary>The server's clock: real time plus the game time the hosts ran ahead of it (Advance).</summary>
        DateTime Now { get { return DateTime.UtcNow.AddSeconds(state.ClockOffset); } }

        /// <summary>Moves the clock on by seconds of game time that a host ran (its "wait"), so both count timers alike.</summary>
        public void Advance(double seconds)
        {
            lock (gate) state.ClockOffset += seconds;
        }

        int Unix { get { return (int)(Now - DateTime.UnixEpoch).TotalSeconds; } }

        int SecondsUntil(DateTime t) { return Math.Max(0, (int)Math.Ceiling((t - Now).TotalSeconds)); }

        static string Bool(bool b) { return b ? "true" : "false"; }

        int SeasonSeconds { get { return data.Rule("season_seconds"); } }
        int SeasonElapsed { get { return (int)(Now - state.Started).TotalSeconds; } }
        int CurrentSeason { get { return 1 + SeasonElapsed / SeasonSeconds; } }
        int SeasonTimer { get { return SeasonSeconds - SeasonElapsed % SeasonSeconds; } }

        /// <summary>The player a request is for: by ticket, or by device when no ticket is sent.</summary>
        Player Resolve(Form f)
        {
            int id;
            if (f.S("ticket") != string.Empty)
            {
                return state.Tickets.TryGetValue(f.S("ticket"), out id) ? state.Players[id] : null;
            }
            return state.Devices.TryGetValue(f.S("deviceuid"), out id) ? state.Players[id] : null;
        }

        string NewTicket(Player p)
        {
            if (p.Ticket != null) state.Tickets.Remove(p.Ticket);
            p.Ticket = Guid.NewGuid().ToString("N");
            state.Tickets[p.Ticket] = p.Id;
            return p.Ticket;
        }

        Player NewPlayer()
        {
            Player p = new Player
            {
                Id = state.NextPlayer++, Coins = data.Rule("start_coins"), Cash = data.Rule("start_cash"),
                Division = data.Rule("start_division"), Slots = new Slot[data.Rule("slots")],
                FreeAmount = data.Rule("free_box_max"), SeasonId = CurrentSeason
            };
            for (int i = 0; i < p.Slots.Length; i++) p.Slots[i] = new Slot();
            foreach (CardDef c in data.Cards.Values) p.Cards[c.Id] = new OwnedCard();
            foreach (JsonNode id in data.Rules["start_players"].AsArray().Concat(data.Rules["start_magics"].AsArray()))
            {
                OwnedCard o = p.Cards[(int)id];
                o.Owned = true;
                o.InLineup = true;
            }
            state.Players[p.Id] = p;
            return p;
        }

        /// <summary>Brings the timers of a player up to now: season end, free box, unlocking slots, shop.</summary>
        void Touch(Player p)
        {
            if (p.SeasonId < CurrentSeason)
            {
                int rank = RankOf(p.Stars);
                if (rank > 0)
                {
                    JsonNode r = data.Root["season_ranks"][rank - 1];
                    p.SeasonReward = new JsonObject
                    {
                        ["level"] = rank, ["id_season"] = p.SeasonId, ["rank_name"] = (string)r["nombre"],
                        ["stars"] = p.Stars.ToString(), ["id_box"] = (int)r["box"], ["ranking_position"] = RankingPosition(p)
                    };
                    p.SeasonRewardSent = false;
                }
                p.SeasonId = CurrentSeason;
            }
            int freeMax = data.Rule("free_box_max");
            while (p.FreeAmount < freeMax && Now >= p.FreeNext)
            {
                p.FreeAmount++;
                p.FreeNext = p.FreeNext.AddSeconds(data.Rule("free_box_seconds"));
            }
            foreach (Slot s in p.Slots)
            {
                if (s.Status == 2 && Now >= s.End) s.Status = 3;
            }
            long period = SeasonElapsed / data.Rule("shop_seconds");
            if (p.ShopPeriod != period) NewShop(p, period);
        }

        /// <summary>Copies of a card go to the player, as the client adds them to repeatedCount.</summary>
        void AddCopies(Player p, int cardId, int amount)
        {
            OwnedCard o = p.Cards[cardId];
            o.Owned = true;
            o.Copies += amount;
        }

        /// <summary>Division from the stars: 9 minus the thresholds of config_starPoints reached.</summary>
        int DivisionOf(int stars)
        {
            int division = 9;
            foreach (JsonNode t in data.Root["star_points"].AsArray())
            {
                if (stars >= (int)t) division--;
            }
            return division;
        }

        /// <summary>Season range reached with these stars (0 = none).</summary>
        int RankOf(int stars)
        {
            int rank = 0;
            foreach (JsonNode r in data.Root["season_ranks"].AsArray())
            {
                if (stars >= (int)r["min_points"]) rank = (int)r["id"];
            }
            return rank;
        }

        // ------------------------------------------------------------------ shared answer shapes

        /// <summary>USERHEADER, read by User.UpdateHeaderData.</summary>
        JsonObject Header(Player p)
        {
            JsonObject h = Balances(p);
            if (p.Name != string.Empty) h["name"] = p.Name;
            if (p.SeasonReward != null && !p.SeasonRewardSent)
            {
                h["seasonReward"] = p.SeasonReward.DeepClone();
                p.SeasonRewardSent = true;
            }
            if (p.Reward != null) h["reward"] = p.Reward;
            p.Reward = null;
            return h;
        }

        /// <summary>Balances, stars and division: shared by the userHeader and the usuario node.</summary>
        JsonObject Balances(Player p)
        {
            JsonObject h = new JsonObject
            {
                ["season"] = SeasonNode(p), ["coins"] = p.Coins, ["stars"] = p.Stars, ["cash"] = p.Cash,
                ["experience"] = p.Experience, ["level_arena"] = p.Division
            };
            if (p.Division > 1) h["next_arena_stars"] = (int)data.Root["star_points"][9 - p.Division];
            return h;
        }

        JsonObject SeasonNode(Player p)
        {
            int rank = RankOf(p.Stars);
            JsonObject s = new JsonObject { ["timer"] = SeasonTimer, ["userRank"] = rank };
            JsonArray ranks = data.Root["season_ranks"].AsArray();
            if (rank < ranks.Count) s["next_rank_stars"] = (int)ranks[rank]["min_points"];
            return s;
        }

        /// <summary>The getData / register payload (Services.WaitForEntrada); no ticket for an unknown device.</summary>
        JsonObject Payload(Player p)
        {
            JsonObject r = new JsonObject
            {
                ["status"] = Ok0,
                ["PRINOTRAConfig"] = data.ConfigNode(p == null ? "en" : p.Language),
                ["purchases"] = data.Root["purchases"].DeepClone(),
                ["keepers"] = data.Root["keepers"].DeepClone()
            };
            if (p == null) return r;
            Touch(p);
            r["Users"] = new JsonObject { ["ticket"] = p.Ticket ?? NewTicket(p) };
            JsonObject u = Balances(p);
            u["id"] = p.Id;
            u["nombre"] = p.Name;
            u["goals"] = p.Goals;
            u["id_fb"] = p.FbId;
            u["boxes"] = BoxesNode(p);
            u["shop"] = ShopNode(p);
            u["news"] = data.Root["news"].DeepClone();
            if (p.ClubId != 0) u["club"] = ClanNode(state.Clubs[p.ClubId], p, true);
            if (state.Message != null) u["server_message"] = state.Message.DeepClone();
            r["usuario"] = u;
            JsonArray cards = new JsonArray(), magics = new JsonArray();
            foreach (CardDef c in data.Players) cards.Add(CollectionCard(p, c));
            foreach (CardDef c in data.Magics) magics.Add(CollectionCard(p, c));
            r["cards"] = cards;
            r["magic_cards"] = magics;
            return r;
        }

        JsonObject CollectionCard(Player p, CardDef c)
        {
            OwnedCard o = p.Cards[c.Id];
            return data.CardNode(c, o.Level, o.Owned, o.InLineup, o.Copies);
        }

        /// <summary>BOXES, read by BoxesManager.BuildBoxes.</summary>
        JsonObject BoxesNode(Player p)
        {
            JsonArray slots = new JsonArray();
            for (int i = 0; i < p.Slots.Length; i++)
            {
                Slot s = p.Slots[i];
                JsonObject n = new JsonObject { ["id"] = i + 1, ["status"] = s.Status };
                if (s.Status != 0)
                {
                    JsonObject b = data.Boxes[s.Type];
                    n["type"] = s.Type;
                    n["seconds"] = s.Status == 2 ? SecondsUntil(s.End) : s.Status == 1 ? (int)b["seconds"] : 0;
                    n["arena"] = s.Division;
                    n["cards"] = data.NumCards(s.Type, s.Division);
                    n["name"] = (string)b["name"];
                    n["cash"] = (int)b["cash_min"] + " - " + (int)b["cash_max"];
                    n["min_rare"] = (int)b["min_rare"];
                    n["min_epic"] = (int)b["min_epic"];
                    n["min_legend"] = (int)b["min_legend"];
                }
                slots.Add(n);
            }
            int freeLeft = p.FreeAmount < data.Rule("free_box_max") ? SecondsUntil(p.FreeNext) : 0;
            return new JsonObject
            {
                ["free_box_info"] = new JsonObject { ["amount"] = p.FreeAmount, ["timeLeft"] = freeLeft },
                ["goal_box_info"] = new JsonObject { ["counter"] = p.GoalCounter, ["counter_max"] = data.Rule("goal_box_goals"), ["timeLeft"] = 0 },
                ["video_box_info"] = new JsonObject { ["counter"] = p.VideoCounter, ["counter_max"] = data.Rule("video_box_videos"), ["timeLeft"] = 0 },
                ["match_box"] = slots
            };
        }

        /// <summary>Opens a box of this type: cards of the catalogue by rarity, cash and coins, kept by the player.</summary>
        void OpenBox(Player p, int boxType, int division, Loot loot)
        {
            JsonObject b = data.Boxes[boxType];
            int n = data.NumCards(boxType, division);
            int legend = Math.Min(n, (int)b["min_legend"]);
            int epic = Math.Min(n - legend, (int)b["min_epic"]);
            int rare = Math.Min(n - legend - epic, (int)b["min_rare"]);
            int common = n - legend - epic - rare;
            GiveCards(p, loot, 4, legend, division);
            GiveCards(p, loot, 3, epic, division);
            GiveCards(p, loot, 2, rare, division);
            GiveCards(p, loot, 1, common - common / 2, division);
            GiveCards(p, loot, 1, common / 2, division);
            int cash = random.Next((int)b["cash_min"], (int)b["cash_max"] + 1);
            int coins = (int)b["coins"];
            p.Cash += cash;
            p.Coins += coins;
            loot.Cash += cash;
            loot.Coins += coins;
        }

        /// <summary>Some copies of one card of this rarity, among those unlocked at the division and not yet in the loot.</summary>
        void GiveCards(Player p, Loot loot, int rarity, int count, int division)
        {
            if (count <= 0) return;
            List<CardDef> pool = data.Cards.Values.Where(c => c.Rarity == rarity && c.Unlock >= division && !loot.Cards.Any(l => l[1] == c.Id)).ToList();
            if (pool.Count == 0) pool = data.Cards.Values.Where(c => c.Rarity == rarity).ToList();
            CardDef card = pool[random.Next(pool.Count)];
            AddCopies(p, card.Id, count);
            int[] same = loot.Cards.FirstOrDefault(c => c[1] == card.Id);
            if (same != null) same[2] += count;
            else loot.Cards.Add(new int[] { card.Type, card.Id, count });
        }

        // ------------------------------------------------------------------ PRINOTRAConfig and Users

        JsonObject GetData(Form f)
        {
            int id;
            Player p = state.Devices.TryGetValue(f.S("deviceuid"), out id) ? state.Players[id] : null;
            return Payload(p);
        }

        JsonObject RefreshTicket(Form f)
        {
            int id;
            if (!state.Devices.TryGetValue(f.S("deviceuid"), out id)) return Status(NotDone);
            return Ok("PRINOTRAConfig", new JsonObject { ["ticket"] = NewTicket(state.Players[id]) });
        }

        /// <summary>
        /// Creates the account of a device, or returns the one the device (or the Facebook id) already has,
        /// which keeps its name.
        /// </summary>
        JsonObject Register(Form f)
        {
            string device = f.S("deviceuid");
            string fbId = f.S("tipo_login") == "2" ? f.S("id_fb") : string.Empty;
            Player p = fbId == string.Empty ? null : state.Players.Values.FirstOrDefault(x => x.FbId == fbId);
            int id;
            if (p == null && state.Devices.TryGetValue(device, out id)) p = state.Players[id];
            if (p == null) p = NewPlayer();
            state.Devices[device] = p.Id;
            if (p.Name == string.Empty) p.Name = f.S("nombre");
            if (fbId != string.Empty)
            {
                p.FbId = fbId;
                p.Email = f.S("email");
            }
            if (data.Root["texts"][f.S("idioma")] != null) p.Language = f.S("idioma");
            NewTicket(p);
            return Payload(p);
        }

        JsonObject RecoverFacebook(Form f)
        {
            Player p = state.Players.Values.FirstOrDefault(x => x.FbId == f.S("fbID") && x.FbId != string.Empty);
            if (p == null) return Status(NotDone);
            state.Devices[f.S("device") != string.Empty ? f.S("device") : f.S("deviceuid")] = p.Id;
            return Status(Ok0);
        }

        JsonObject SetName(Player p, Form f)
        {
            if (f.S("name").Trim() != string.Empty) p.Name = f.S("name").Trim();
            return Ok("Users", new JsonObject { ["userHeader"] = Header(p) });
        }

        JsonObject LinkFacebook(Player p, Form f)
        {
            string fbId = f.S("fbID");
            if (state.Players.Values.Any(x => x != p && x.FbId == fbId)) return Status(NotDone);
            p.FbId = fbId;
            p.FbName = f.S("fbName");
            p.Email = f.S("fbEmail");
            return Ok("Users", new JsonObject { ["userHeader"] = Header(p) });
        }

        /// <summary>The device is let go of the account; the next register on it makes a new one.</summary>
        JsonObject Logout(Player p)
        {
            foreach (string device in state.Devices.Where(d => d.Value == p.Id).Select(d => d.Key).ToList())
            {
                state.Devices.Remove(device);
            }
            state.Tickets.Remove(p.Ticket);
            p.Ticket = null;
            return Status(Ok0);
        }

        /// <summary>The message of the day, sent with every getData from now on.</summary>
        public void PostMessage(string title, string message)
        {
            lock (gate) state.Message = new JsonObject { ["title"] = title, ["message"] = message };
        }

        /// <summary>
        /// Tapjoy's currency callback (GET tapjoy?snuid=&lt;the Tapjoy user id, "version:1:playerId"&gt;&amp;currency=N):
        /// the player completed an offer of the offer wall; the coins are added and shown with the next header.
        /// </summary>
        JsonObject TapjoyCredit(Form f)
        {
            Player p;
            if (!state.Players.TryGetValue(Id(f.S("snuid")), out p)) return Status(NotDone);
            int amount = f.I("currency") + (p.Reward == null ? 0 : int.Parse((string)p.Reward["amount"]));
            p.Coins += f.I("currency");
            p.Reward = new JsonObject { ["type"] = "1", ["amount"] = amount.ToString(), ["title"] = "Free coins" };
            return Status(Ok0);
        }

        static int Id(string snuid)
        {
            int id;
            return int.TryParse(snuid.Substring(snuid.LastIndexOf(':') + 1), out id) ? id : -1;
        }

        JsonObject SelectLanguage(Player p, Form f)
        {
            p.Language = f.S("language");
            return Ok("Users", new JsonObject { ["textos"] = data.Texts(p.Language) });
        }

        // ------------------------------------------------------------------ Ranking

        /// <summary>Players and the data's rivals by stars, best first.</summary>
        List<KeyValuePair<string, int>> Standings()
        {
            List<KeyValuePair<string, int>> all = new List<KeyValuePair<string, int>>();
            foreach (JsonNode b in data.Root["ranking_bots"].AsArray())
            {
                all.Add(new KeyValuePair<string, int>("bot:" + (string)b["nombre"], (int)b["stars"]));
            }
            foreach (Player x in state.Players.Values) all.Add(new KeyValuePair<string, int>("p:" + x.Id, x.Stars));
            return all.OrderByDescending(e => e.Value).ToList();
        }

        int RankingPosition(Player p)
        {
            return Standings().FindIndex(e => e.Key == "p:" + p.Id) + 1;
        }

        JsonObject GetRanking(Player p)
        {
            JsonArray ranking = new JsonArray();
            List<KeyValuePair<string, int>> all = Standings();
            for (int i = 0; i < all.Count && i < 50; i++)
            {
                string key = all[i].Key;
                Player x = key.StartsWith("p:") ? state.Players[int.Parse(key.Substring(2))] : null;
                string name = x == null ? key.Substring(4) : (x.Name != string.Empty ? x.Name : "Player " + x.Id);
                ranking.Add(new JsonObject { ["stars"] = all[i].Value, ["position"] = i + 1, ["id"] = x == null ? 0 : x.Id, ["nombre"] = name });
            }
            int rank = RankOf(p.Stars);
            JsonArray ranges = new JsonArray();
            foreach (JsonNode r in data.Root["season_ranks"].AsArray())
            {
                ranges.Add(new JsonObject
                {
                    ["min_points"] = (int)r["min_points"], ["nombre"] = (string)r["nombre"], ["id"] = (int)r["id"],
                    ["owner"] = (int)r["id"] == rank ? 1 : 0, ["box"] = data.BoxInfo((int)r["box"], p.Division)
                });
            }
            return Ok("Ranking", new JsonObject
            {
                ["ranking"] = ranking,
                ["info"] = new JsonObject { ["user_position"] = RankingPosition(p).ToString(), ["user_stars"] = p.Stars.ToString(), ["max_range"] = rank },
                ["ranges"] = ranges
            });
        }

        /// <summary>The reward of an ended season: the box of the range reached, once.</summary>
        JsonObject OpenRankingBox(Player p, Form f)
        {
            if (p.SeasonReward == null || (int)p.SeasonReward["id_season"] != f.I("id_season")) return Status(ErrorOpenPack);
            JsonNode range = data.Root["season_ranks"][(int)p.SeasonReward["level"] - 1];
            Loot loot = new Loot();
            OpenBox(p, (int)range["box"], p.Division, loot);
            p.SeasonReward = null;
            return Ok("Ranking", new JsonObject { ["content"] = loot.ToJson(), ["userHeader"] = Header(p) });
        }
    }
}
