// Stands in for the game's server: the Club ops (clubs, chat messages, card requests and
// donations, join requests, shared replays, friendly match requests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public partial class Dispatcher
    {
        Club ClubOf(Player p)
        {
            Club c;
            return p.ClubId != 0 && state.Clubs.TryGetValue(p.ClubId, out c) ? c : null;
        }

        static string NameOf(Player p)
        {
            return p.Name != string.Empty ? p.Name : "Player " + p.Id;
        }

        /// <summary>Adds a chat message (CHATMSG base fields) to the club; the newest 100 are kept.</summary>
        JsonObject Message(Club c, Player from, string type)
        {
            JsonObject m = new JsonObject
            {
                ["id_message"] = state.NextMessage++, ["type"] = type, ["userID"] = from.Id, ["userName"] = NameOf(from),
                ["time"] = Unix, ["facebookID"] = from.FbId
            };
            c.Messages.Add(m);
            if (c.Messages.Count > 100) c.Messages.RemoveAt(0);
            return m;
        }

        /// <summary>A removed message stays as a DeleteMessage with the same id, so every client drops it.</summary>
        static void Delete(JsonObject m)
        {
            m["type_to_delete"] = (string)m["type"];
            m["type"] = "DeleteMessage";
        }

        /// <summary>A message as one member sees it: a card request says whether that member can donate.</summary>
        JsonObject ForViewer(JsonObject m, Player viewer)
        {
            JsonObject v = m.DeepClone().AsObject();
            if ((string)m["type"] == "Request")
            {
                OwnedCard o = viewer.Cards[(int)m["idCard"]];
                v["can_donate"] = Bool((int)m["userID"] != viewer.Id && (int)m["received"] < (int)m["max_amount"] && o.Copies > 0);
            }
            return v;
        }

        JsonArray MessagesFor(Club c, Player viewer)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject m in c.Messages) list.Add(ForViewer(m, viewer));
            return list;
        }

        /// <summary>CLANDATA, optionally with the chat messages.</summary>
        JsonObject ClanNode(Club c, Player viewer, bool withMessages)
        {
            JsonNode ev = data.Rules["club_event"];
            JsonObject n = new JsonObject
            {
                ["id"] = c.Id, ["nombre"] = c.Name, ["total_stars"] = c.Members.Sum(id => state.Players[id].Stars),
                ["donations"] = c.DonationsWeek, ["num_members"] = c.Members.Count.ToString(), ["can_join"] = "true",
                ["donation_timer"] = SecondsUntil(viewer.NextRequest),
                ["event"] = new JsonObject { ["id"] = (int)ev["id"], ["timer"] = SeasonTimer, ["nombre"] = (string)ev["nombre"] }
            };
            if (withMessages) n["messages"] = MessagesFor(c, viewer);
            return n;
        }

        /// <summary>CLUBINFO: members by stars, captain, description and rules of the club.</summary>
        JsonObject ClubInfo(Club c)
        {
            JsonArray members = new JsonArray();
            int position = 1;
            foreach (Player m in c.Members.Select(id => state.Players[id]).OrderByDescending(m => m.Stars))
            {
                int donated;
                c.Donations.TryGetValue(m.Id, out donated);
                members.Add(new JsonObject
                {
                    ["nombre"] = NameOf(m), ["stars"] = m.Stars, ["experience"] = m.Experience, ["donation"] = donated,
                    ["is_captain"] = Bool(m.Id == c.OwnerId), ["position"] = position++, ["id"] = m.Id
                });
            }
            return new JsonObject
            {
                ["members"] = members, ["id_owner"] = c.OwnerId, ["nombre"] = c.Name, ["desc"] = c.Desc,
                ["club_points"] = c.Members.Sum(id => state.Players[id].Stars).ToString(), ["donations_week"] = c.DonationsWeek.ToString(),
                ["needed_stars"] = c.MinStars.ToString(), ["isOpen"] = Bool(c.IsOpen)
            };
        }

        void Join(Club c, Player p)
        {
            foreach (Club other in state.Clubs.Values)
            {
                foreach (JsonObject m in other.Messages.Where(m => (string)m["type"] == "JoinRequest" && (int)m["userID"] == p.Id)) Delete(m);
            }
            c.Members.Add(p.Id);
            p.ClubId = c.Id;
            p.PendingClub = 0;
            Message(c, p, "JoinMessage");
        }

        void RemoveMember(Club c, Player p)
        {
            c.Members.Remove(p.Id);
            p.ClubId = 0;
            Message(c, p, "LeaveMessage");
            if (c.Members.Count == 0) state.Clubs.Remove(c.Id);
            else if (c.OwnerId == p.Id) c.OwnerId = c.Members[0];
        }

        // ------------------------------------------------------------------ ops

        JsonObject CreateClub(Player p, Form f)
        {
            string name = f.S("name").Trim();
            int cost = (int)data.Root["config"]["config_club_cost_create"];
            if (ClubOf(p) != null || name.Length < 3) return Status(NotDone);
            if (p.Cash < cost) return Status(ErrorBuyPack);
            p.Cash -= cost;
            Club c = new Club
            {
                Id = state.NextClub++, Name = name, Desc = f.S("desc"), IsOpen = f.I("is_open") != 0, MinStars = f.I("stars"), OwnerId = p.Id
            };
            state.Clubs[c.Id] = c;
            Join(c, p);
            return Ok("Club", new JsonObject { ["club"] = ClanNode(c, p, true), ["userHeader"] = Header(p) });
        }

        /// <summary>Clubs whose name contains the text ("" = all). "Club" is the array itself.</summary>
        JsonObject SearchClub(Player p, Form f)
        {
            string text = f.S("name").Trim();
            int max = data.Rule("club_max_members");
            JsonArray found = new JsonArray();
            foreach (Club c in state.Clubs.Values.Where(c => c.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).Take(30))
            {
                found.Add(new JsonObject
                {
                    ["nombre"] = c.Name, ["min_stars"] = c.MinStars, ["id"] = c.Id,
                    ["can_join"] = Bool(p.ClubId == 0 && p.Stars >= c.MinStars && c.Members.Count < max),
                    ["num_usuarios"] = c.Members.Count.ToString(), ["max_member"] = max.ToString()
                });
            }
            return Ok("Club", found);
        }

        /// <summary>An open club is joined at once; a closed one gets a JoinRequest for the captain.</summary>
        JsonObject JoinClub(Player p, Form f)
        {
            Club c;
            if (!state.Clubs.TryGetValue(f.I("id_club"), out c) || ClubOf(p) != null || p.Stars < c.MinStars
                || c.Members.Count >= data.Rule("club_max_members")) return Status(NotDone);
            if (c.IsOpen)
            {
                Join(c, p);
                return Ok("Club", new JsonObject { ["club"] = ClanNode(c, p, true) });
            }
            if (!c.Messages.Any(m => (string)m["type"] == "JoinRequest" && (int)m["userID"] == p.Id))
            {
                Message(c, p, "JoinRequest")["id_user"] = p.Id;
            }
            p.PendingClub = c.Id;
            return Ok("Club", new JsonObject());
        }

        /// <summary>CLANDATA with messages; an empty object while the player is in no club.</summary>
        JsonObject GetClubData(Player p)
        {
            Club c = ClubOf(p);
            return Ok("Club", c == null ? new JsonObject() : ClanNode(c, p, true));
        }

        /// <summary>The chat, and the cards donated to this player since the last call; 711 when out of the club.</summary>
        JsonObject GetMessages(Player p)
        {
            Club c = ClubOf(p);
            if (c == null) return Status(Kicked);
            JsonObject body = new JsonObject { ["messages"] = MessagesFor(c, p) };
            if (p.ReceivedAmount > 0)
            {
                body["received_cards"] = new JsonObject
                {
                    ["id"] = p.ReceivedCard, ["card"] = CollectionCard(p, data.Cards[p.ReceivedCard]),
                    ["amount"] = p.ReceivedAmount, ["donators"] = p.ReceivedFrom
                };
                p.ReceivedAmount = 0;
                p.ReceivedFrom = string.Empty;
            }
            return Ok("Club", body);
        }

        JsonObject SendTextMessage(Player p, Form f)
        {
            Club c = ClubOf(p);
            if (c == null || f.S("msg") == string.Empty) return Status(NotDone);
            JsonObject m = Message(c, p, "Text");
            m["message"] = f.S("msg");
            return Ok("Club", new JsonObject { ["messages"] = ForViewer(m, p) });
        }

        /// <summary>Asks the club for copies of an owned card; one request per request_seconds.</summary>
        JsonObject RequestCard(Player p, Form f)
        {
            Club c = ClubOf(p);
            CardDef card;
            if (c == null || Now < p.NextRequest || !data.Cards.TryGetValue(f.I("id_card"), out card) || !p.Cards[card.Id].Owned) return Status(NotDone);
            JsonObject m = Message(c, p, "Request");
            m["idCard"] = card.Id;
            m["received"] = 0;
            m["max_amount"] = data.RuleAt("request_max", card.Rarity - 1);
            p.NextRequest = Now.AddSeconds(data.Rule("request_seconds"));
            return Ok("Club", new JsonObject { ["messages"] = ForViewer(m, p), ["donation_timer"] = data.Rule("request_seconds") });
        }

        /// <summary>One copy goes from the donor to the requester (id_member); the donor earns cash and experience.</summary>
        JsonObject DonateCard(Player p, Form f)
        {
            Club c = ClubOf(p);
            if (c == null) return Status(NotDone);
            int requesterId = f.I("id_member"), cardId = f.I("id_card");
            JsonObject request = c.Messages.LastOrDefault(m => (string)m["type"] == "Request" && (int)m["userID"] == requesterId
                && (int)m["idCard"] == cardId && (int)m["received"] < (int)m["max_amount"]);
            if (request == null || requesterId == p.Id || !c.Members.Contains(requesterId) || p.Cards[cardId].Copies <= 0) return Status(NotDone);
            Player requester = state.Players[requesterId];
            CardDef card = data.Cards[cardId];
            int cash = data.RuleAt("donate_cash", card.Rarity - 1), exp = data.RuleAt("donate_exp", card.Rarity - 1);
            p.Cards[cardId].Copies--;
            p.Cash += cash;
            p.Experience += exp;
            AddCopies(requester, cardId, 1);
            if (requester.ReceivedCard != cardId) { requester.ReceivedAmount = 0; requester.ReceivedFrom = string.Empty; }
            requester.ReceivedCard = cardId;
            requester.ReceivedAmount++;
            if (!requester.ReceivedFrom.Split(", ").Contains(NameOf(p)))
            {
                requester.ReceivedFrom += (requester.ReceivedFrom == string.Empty ? "" : ", ") + NameOf(p);
            }
            request["received"] = (int)request["received"] + 1;
            c.DonationsWeek++;
            int donated;
            c.Donations.TryGetValue(p.Id, out donated);
            c.Donations[p.Id] = donated + 1;
            return Ok("Club", new JsonObject
            {
                ["userHeader"] = Header(p), ["cash"] = cash, ["experience"] = exp, ["card"] = CollectionCard(p, card), ["request"] = ForViewer(request, p)
            });
        }

        JsonObject GetClubInfo(Player p, Form f)
        {
            Club c;
            return state.Clubs.TryGetValue(f.I("id_club"), out c) ? Ok("Club", ClubInfo(c)) : Status(NotDone);
        }

        JsonObject LeaveClub(Player p)
        {
            Club c = ClubOf(p);
            if (c != null) RemoveMember(c, p);
            return Status(Ok0);
        }

        JsonObject KickMember(Player p, Form f)
        {
            Club c = ClubOf(p);
            int id = f.I("id_user");
            if (c == null || c.OwnerId != p.Id || id == p.Id || !c.Members.Contains(id)) return Status(NotDone);
            RemoveMember(c, state.Players[id]);
            return Ok("Club", new JsonObject { ["clubInfo"] = ClubInfo(c), ["club"] = ClanNode(c, p, true) });
        }

        /// <summary>The captain accepts or rejects a join request; either way the request leaves the chat.</summary>
        JsonObject AnswerJoin(Player p, Form f, bool accept)
        {
            Club c = ClubOf(p);
            Player asker;
            if (c == null || c.OwnerId != p.Id || !state.Players.TryGetValue(f.I("id_user"), out asker)) return Status(NotDone);
            foreach (JsonObject m in c.Messages.Where(m => (string)m["type"] == "JoinRequest" && (int)m["userID"] == asker.Id)) Delete(m);
            if (asker.PendingClub == c.Id)
            {
                asker.PendingClub = 0;
                if (accept && asker.ClubId == 0 && c.Members.Count < data.Rule("club_max_members")) Join(c, asker);
            }
            return Status(Ok0);
        }

        /// <summary>The club event: every player's goals this server run, best first.</summary>
        JsonObject GetEventInfo(Player p)
        {
            JsonNode ev = data.Rules["club_event"];
            List<Player> ranked = state.Players.Values.OrderByDescending(x => x.Goals).ToList();
            JsonArray members = new JsonArray();
            for (int i = 0; i < ranked.Count && i < 20; i++)
            {
                Club c = ClubOf(ranked[i]);
                members.Add(new JsonObject
                {
                    ["nombre"] = NameOf(ranked[i]), ["points"] = ranked[i].Goals, ["position"] = i + 1, ["id_usuario"] = ranked[i].Id,
                    ["prize_coins"] = i < 3 ? (int)ev["coins"] : 0, ["clan"] = c == null ? "-" : c.Name
                });
            }
            return Ok("Club", new JsonObject
            {
                ["members"] = members, ["name"] = (string)ev["nombre"], ["rules"] = (string)ev["rules"], ["coins"] = ((int)ev["coins"]).ToString(),
                ["position"] = (ranked.IndexOf(p) + 1).ToString(), ["points"] = p.Goals.ToString()
            });
        }

        /// <summary>Keeps the replay log the client built and posts a ReplayMessage.</summary>
        JsonObject SendReplay(Player p, Form f)
        {
            Club c = ClubOf(p);
            JsonObject log = null;
            try { log = JsonNode.Parse(f.S("data")) as JsonObject; } catch (Exception) { }
            if (c == null || log == null) return Status(NotDone);
            Replay r = new Replay { Id = state.NextReplay++, Data = log, ClubId = c.Id };
            state.Replays[r.Id] = r;
            int division;
            if (!int.TryParse(Text(log["division"]), out division)) division = p.Division;
            JsonObject m = Message(c, p, "ReplayMessage");
            m["id"] = r.Id;
            m["division"] = division;
            m["views"] = 0;
            m["local_name"] = Text(log["userName"]);
            m["visitor_name"] = Text(log["rivalName"]);
            m["local_club"] = c.Name;
            r.MessageId = (int)m["id_message"];
            return Ok("Club", new JsonObject { ["messages"] = ForViewer(m, p) });
        }

        /// <summary>The stored replay with its {id,lvl} lineups expanded into full card objects.</summary>
        JsonObject ViewReplay(Player p, Form f)
        {
            Replay r;
            if (!state.Replays.TryGetValue(f.I("id"), out r)) return Status(NotDone);
            r.Views++;
            Club c;
            JsonObject m = state.Clubs.TryGetValue(r.ClubId, out c) ? c.Messages.FirstOrDefault(x => (int)x["id_message"] == r.MessageId) : null;
            if (m != null && (string)m["type"] == "ReplayMessage") m["views"] = r.Views;
            JsonObject replay = r.Data.DeepClone().AsObject();
            foreach (string key in new[] { "userPlayers", "userMagics", "rivalPlayers", "rivalMagics" })
            {
                JsonArray cards = new JsonArray();
                foreach (JsonNode entry in (replay[key] as JsonArray) ?? new JsonArray())
                {
                    CardDef card;
                    int id, level;
                    if (int.TryParse(Text(entry["id"]), out id) && data.Cards.TryGetValue(id, out card))
                    {
                        int.TryParse(Text(entry["lvl"]), out level);
                        cards.Add(data.RivalCardNode(card, Math.Max(1, Math.Min(level, card.MaxLevel))));
                    }
                }
                replay[key] = cards;
            }
            return Ok("Club", new JsonObject { ["replay_data"] = replay });
        }

        /// <summary>A friendly match request in the chat; the sender hosts room PrivateRoomerino_{userID}.</summary>
        JsonObject SendMatch(Player p)
        {
            Club c = ClubOf(p);
            if (c == null) return Status(NotDone);
            foreach (JsonObject old in c.Messages.Where(m => (string)m["type"] == "MatchRequest" && (int)m["userID"] == p.Id)) Delete(old);
            return Ok("Club", new JsonObject { ["messages"] = ForViewer(Message(c, p, "MatchRequest"), p) });
        }

        /// <summary>Removes the match request of a host (id_user) and answers with its DeleteMessage.</summary>
        JsonObject DeleteMatch(Player p, Form f)
        {
            Club c = ClubOf(p);
            JsonObject deleted = null;
            if (c != null)
            {
                foreach (JsonObject m in c.Messages.Where(m => (string)m["type"] == "MatchRequest" && (int)m["userID"] == f.I("id_user")))
                {
                    Delete(m);
                    deleted = m;
                }
            }
            return Ok("Club", deleted == null ? new JsonObject() : new JsonObject { ["messages"] = deleted.DeepClone() });
        }
    }
}
