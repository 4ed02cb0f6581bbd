// Stands in for the game's server: the Shop, InAPPPurchases, Boxes, Matches and Coleccion ops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public partial class Dispatcher
    {
        // ------------------------------------------------------------------ Shop

        /// <summary>
        /// A new shop period: player cards, then shop_skill_cards skill cards, those unlocked at the player's
        /// division first, each with copies left to buy.
        /// </summary>
        void NewShop(Player p, long period)
        {
            p.ShopPeriod = period;
            p.OfferBought = false;
            p.ShopCards.Clear();
            int skills = data.Rule("shop_skill_cards");
            foreach (bool magic in new[] { false, true })
            {
                IEnumerable<CardDef> kind = data.Cards.Values.Where(c => c.IsMagic == magic)
                    .OrderBy(c => c.Unlock >= p.Division ? 0 : 1).ThenBy(c => random.Next());
                foreach (CardDef c in kind.Take(magic ? skills : data.Rule("shop_cards") - skills))
                {
                    p.ShopCards.Add(new ShopCard
                    {
                        Id = c.Id, Price = data.RuleAt("shop_card_price", c.Rarity - 1), Left = data.RuleAt("shop_card_max", c.Rarity - 1)
                    });
                }
            }
        }

        /// <summary>SHOP, read by ShopManager.SetShopData and OfferManager.Init.</summary>
        JsonObject ShopNode(Player p)
        {
            JsonArray boxes = new JsonArray();
            foreach (JsonNode id in data.Rules["shop_boxes"].AsArray()) boxes.Add(data.BoxInfo((int)id, p.Division));
            JsonArray cards = new JsonArray();
            foreach (ShopCard s in p.ShopCards)
            {
                cards.Add(new JsonObject
                {
                    ["id"] = s.Id, ["price"] = s.Price, ["type"] = data.Cards[s.Id].Type, ["max_cards"] = s.Left,
                    ["max_cards_price"] = s.Left * s.Price, ["item_blocked"] = s.Left == 0 ? 1 : 0
                });
            }
            JsonObject shop = new JsonObject
            {
                ["boxes"] = boxes, ["cards"] = cards, ["cash"] = data.Root["cash_packs"].DeepClone(), ["timer"] = ShopTimer
            };
            JsonObject offer = CurrentOffer(p);
            if (offer != null && !p.OfferBought) shop["offer"] = OfferNode(p, offer);
            return shop;
        }

        int ShopTimer { get { return data.Rule("shop_seconds") - SeasonElapsed % data.Rule("shop_seconds"); } }

        JsonObject CurrentOffer(Player p)
        {
            JsonArray offers = data.Root["offers"].AsArray();
            return offers.Count == 0 ? null : offers[(int)(p.ShopPeriod % offers.Count)].AsObject();
        }

        JsonObject OfferNode(Player p, JsonObject offer)
        {
            JsonObject n = offer.DeepClone().AsObject();
            n["timer"] = ShopTimer;
            foreach (JsonNode item in n["items"].AsArray())
            {
                if ((int)item["type"] != 3) continue;    // OfferItemType box: describe the box
                foreach (KeyValuePair<string, JsonNode> kv in data.BoxInfo((int)item["id"], p.Division))
                {
                    if (item[kv.Key] == null) item[kv.Key] = kv.Value.DeepClone();
                }
                item["division"] = p.Division.ToString();
            }
            return n;
        }

        /// <summary>Grants the items of an offer: coins=1, cash=2, box=3.</summary>
        void GrantOffer(Player p, JsonObject offer, Loot loot)
        {
            foreach (JsonNode item in offer["items"].AsArray())
            {
                int type = (int)item["type"];
                int amount = type == 3 ? 0 : int.Parse(Text(item["amount"]));
                if (type == 1) { p.Coins += amount; loot.Coins += amount; }
                if (type == 2) { p.Cash += amount; loot.Cash += amount; }
                if (type == 3) OpenBox(p, (int)item["id"], p.Division, loot);
            }
        }

        JsonObject ShopAnswer(int status, Player p, Loot loot)
        {
            JsonObject body = new JsonObject { ["shop"] = ShopNode(p), ["userHeader"] = Header(p) };
            if (loot != null) body["content"] = loot.ToJson();
            return Answer(status, "Shop", body);
        }

        JsonObject BuyCard(Player p, Form f, bool all)
        {
            ShopCard s = p.ShopCards.FirstOrDefault(x => x.Id == f.I("id"));
            if (s == null || s.Left == 0) return ShopAnswer(ErrorBuyPack, p, null);
            int amount = all ? s.Left : 1;
            if (p.Cash < amount * s.Price) return ShopAnswer(ErrorBuyPack, p, null);
            p.Cash -= amount * s.Price;
            s.Left -= amount;
            AddCopies(p, s.Id, amount);
            return ShopAnswer(Ok0, p, null);
        }

        JsonObject BuyCash(Player p, Form f)
        {
            JsonNode pack = data.Root["cash_packs"].AsArray().FirstOrDefault(x => (int)x["id"] == f.I("type"));
            if (pack == null || p.Coins < (int)pack["cost"]) return ShopAnswer(ErrorBuyPack, p, null);
            p.Coins -= (int)pack["cost"];
            p.Cash += (int)pack["cash"];
            return ShopAnswer(Ok0, p, null);
        }

        JsonObject BuyBox(Player p, Form f)
        {
            int type = f.I("type");
            bool sold = data.Rules["shop_boxes"].AsArray().Any(x => (int)x == type);
            if (!sold || p.Coins < (int)data.Boxes[type]["cost"]) return ShopAnswer(ErrorBuyPack, p, null);
            p.Coins -= (int)data.Boxes[type]["cost"];
            Loot loot = new Loot();
            OpenBox(p, type, p.Division, loot);
            return ShopAnswer(Ok0, p, loot);
        }

        /// <summary>The offer paid with coins or cash; a real-money offer only comes through insertPagoOffer.</summary>
        JsonObject BuyOffer(Player p)
        {
            JsonObject offer = CurrentOffer(p);
            if (offer == null || p.OfferBought) return ShopAnswer(ErrorBuyPack, p, null);
            int type = (int)offer["payment"]["type"];
            int amount = type == 3 ? 0 : (int)offer["payment"]["amount"];
            if (type == 3 || (type == 1 && p.Coins < amount) || (type == 2 && p.Cash < amount)) return ShopAnswer(ErrorBuyPack, p, null);
            if (type == 1) p.Coins -= amount; else p.Cash -= amount;
            Loot loot = new Loot();
            GrantOffer(p, offer, loot);
            p.OfferBought = true;
            return ShopAnswer(Ok0, p, loot);
        }

        // ------------------------------------------------------------------ InAPPPurchases

        /// <summary>Step 1 of a real-money purchase: a pending payment and its reference. Nothing is granted.</summary>
        JsonObject InsertTemp(Player p, Form f)
        {
            string sku = f.S("data");
            try { sku = (string)JsonNode.Parse(sku)["orderId"]; } catch (Exception) { }
            string reference = "ref" + state.NextPayment++;
            state.PendingPayments[reference] = new KeyValuePair<int, string>(p.Id, sku);
            return Ok("InAPPPurchases", new JsonObject { ["referencia"] = reference });
        }

        /// <summary>
        /// Step 2, sent by the client only after its store reported the purchase paid: records the
        /// payment of a pending reference and grants the coin pack or the offer bought.
        /// </summary>
        JsonObject InsertPayment(Player p, Form f, bool isOffer)
        {
            KeyValuePair<int, string> pending;
            string reference = f.S("referencia");
            if (!state.PendingPayments.TryGetValue(reference, out pending) || pending.Key != p.Id) return Status(InvalidPayment);
            string sku = f.S("data") != string.Empty ? f.S("data") : pending.Value;
            JsonNode pack = data.Root["purchases"].AsArray().FirstOrDefault(x => (string)x["product"] == sku);
            JsonNode offer = data.Root["offers"].AsArray().FirstOrDefault(x => (int)x["payment"]["type"] == 3 && (string)x["payment"]["product"] == sku);
            if ((isOffer ? offer : pack) == null) return Status(InvalidPayment);
            state.PendingPayments.Remove(reference);
            p.Payments.Add(sku + " " + f.S("transactionID") + " " + reference);

            Loot loot = new Loot();
            if (isOffer)
            {
                GrantOffer(p, offer.AsObject(), loot);
                if (offer == CurrentOffer(p)) p.OfferBought = true;
            }
            else
            {
                p.Coins += (int)pack["packs"];
            }
            string price = f.S("localizedPrice") != string.Empty ? f.S("localizedPrice") : Text((isOffer ? offer["payment"] : pack)["price"]);
            JsonObject body = new JsonObject
            {
                ["userHeader"] = Header(p), ["price"] = price,
                ["currency"] = f.S("currencyCode") != string.Empty ? f.S("currencyCode") : "USD",
                ["order_id"] = f.S("transactionID") != string.Empty ? f.S("transactionID") : reference, ["bundle"] = sku
            };
            JsonObject r = Ok("InAPPPurchases", body);
            if (isOffer)
            {
                body["content"] = new JsonObject { ["boxContent"] = loot.ToJson() };
                r["Shop"] = new JsonObject { ["userHeader"] = Header(p) };
            }
            return r;
        }

        // ------------------------------------------------------------------ Boxes

        Slot SlotOf(Player p, Form f)
        {
            int i = f.I("id") - 1;
            return i >= 0 && i < p.Slots.Length ? p.Slots[i] : null;
        }

        JsonObject BoxesAnswer(int status, Player p, Loot loot)
        {
            JsonObject body = new JsonObject { ["boxes"] = BoxesNode(p), ["userHeader"] = Header(p) };
            if (loot != null) body["content"] = loot.ToJson();
            return Answer(status, "Boxes", body);
        }

        /// <summary>Starts the countdown of an idle box (one at a time); "Boxes" is the BOXES node itself.</summary>
        JsonObject StartUnlock(Player p, Form f)
        {
            Slot s = SlotOf(p, f);
            if (s != null && s.Status == 1 && !p.Slots.Any(x => x.Status == 2))
            {
                int seconds = (int)data.Boxes[s.Type]["seconds"];
                s.End = Now.AddSeconds(seconds);
                s.Status = seconds > 0 ? 2 : 3;
            }
            return Ok("Boxes", BoxesNode(p));
        }

        /// <summary>type 1 = match box slot id, 2 = free box, 3 = goal box, 5 = video box.</summary>
        JsonObject OpenBoxOp(Player p, Form f)
        {
            Loot loot = new Loot();
            int type = f.I("type");
            if (type == 1)
            {
                Slot s = SlotOf(p, f);
                if (s == null || s.Status != 3) return BoxesAnswer(ErrorOpenPack, p, null);
                OpenBox(p, s.Type, s.Division, loot);
                p.Slots[f.I("id") - 1] = new Slot();
            }
            else if (type == 2 && p.FreeAmount > 0)
            {
                if (p.FreeAmount == data.Rule("free_box_max")) p.FreeNext = Now.AddSeconds(data.Rule("free_box_seconds"));
                p.FreeAmount--;
                OpenBox(p, data.Rule("free_box_type"), p.Division, loot);
            }
            else if (type == 3 && p.GoalCounter >= data.Rule("goal_box_goals"))
            {
                p.GoalCounter -= data.Rule("goal_box_goals");
                OpenBox(p, data.Rule("goal_box_type"), p.Division, loot);
            }
            else if (type == 5 && p.VideoCounter >= data.Rule("video_box_videos"))
            {
                p.VideoCounter = 0;
                OpenBox(p, data.Rule("video_box_type"), p.Division, loot);
            }
            else
            {
                return BoxesAnswer(ErrorOpenPack, p, null);
            }
            JsonObject r = BoxesAnswer(Ok0, p, loot);
            if (type == 5) r["Boxes"]["box_type"] = data.Rule("video_box_type");
            return r;
        }

        JsonObject VideoSeen(Player p)
        {
            p.VideoCounter = Math.Min(p.VideoCounter + 1, data.Rule("video_box_videos"));
            return Ok("Boxes", new JsonObject { ["boxes"] = BoxesNode(p) });
        }

        /// <summary>Pays coins to skip a countdown: one coin per started seconds_per_coin left, at least one.</summary>
        JsonObject DeleteCountDown(Player p, Form f)
        {
            Slot s = SlotOf(p, f);
            if (s == null || (s.Status != 1 && s.Status != 2)) return BoxesAnswer(ErrorOpenPack, p, null);
            int left = s.Status == 2 ? SecondsUntil(s.End) : (int)data.Boxes[s.Type]["seconds"];
            int price = Math.Max(1, (int)Math.Ceiling(left / (double)data.Rule("seconds_per_coin")));
            if (p.Coins < price) return BoxesAnswer(ErrorBuyPack, p, null);
            p.Coins -= price;
            s.Status = 3;
            return BoxesAnswer(Ok0, p, null);
        }

        // ------------------------------------------------------------------ Matches

        /// <summary>The rival's lineup: the real one of a player id, or a bot's for "-1".</summary>
        JsonObject InitializeMatch(Player p, Form f)
        {
            int id;
            Player rival = int.TryParse(f.S("rivalID"), out id) && state.Players.ContainsKey(id) ? state.Players[id] : null;
            JsonArray cards = new JsonArray(), magics = new JsonArray();
            string name;
            int exp;
            if (rival != null)
            {
                foreach (CardDef c in data.Players.Concat(data.Magics).Where(c => rival.Cards[c.Id].InLineup))
                {
                    (c.IsMagic ? magics : cards).Add(data.RivalCardNode(c, rival.Cards[c.Id].Level));
                }
                name = NameOf(rival);
                exp = rival.Experience;
            }
            else
            {
                // The bot plays cards unlocked at the player's division, at the player's mean lineup level.
                List<OwnedCard> lineup = p.Cards.Values.Where(o => o.InLineup).ToList();
                int level = lineup.Count == 0 ? 1 : (int)Math.Round(lineup.Average(o => o.Level));
                foreach (CardDef c in BotPick(data.Players, p.Division, 8)) cards.Add(data.RivalCardNode(c, Math.Min(level, c.MaxLevel)));
                foreach (CardDef c in BotPick(data.Magics, p.Division, 4)) magics.Add(data.RivalCardNode(c, Math.Min(level, c.MaxLevel)));
                JsonArray names = data.Root["bot_names"].AsArray();
                name = (string)names[random.Next(names.Count)];
                exp = p.Experience;
            }
            return Ok("Matches", new JsonObject { ["rivalName"] = name, ["rivalExp"] = exp, ["rivalCards"] = cards, ["rivalMagicCards"] = magics });
        }

        IEnumerable<CardDef> BotPick(List<CardDef> cards, int division, int count)
        {
            return cards.OrderBy(c => c.Unlock >= division ? 0 : 1).ThenBy(c => random.Next()).Take(count);
        }

        /// <summary>
        /// Result (GameResult Lose=0 Win=1 Draw=2) moves stars and division, pays cash, counts the
        /// goals for the goal box and puts a match box in a free slot on a win.
        /// </summary>
        JsonObject StoreMatchResult(Player p, Form f)
        {
            int result = f.I("result");
            int stars = result == 1 ? data.Rule("win_stars") : result == 2 ? data.Rule("draw_stars") : data.Rule("lose_stars");
            stars = Math.Max(stars, -p.Stars);
            JsonNode division = data.DivisionNode(p.Division);
            int cash = result == 1 ? (int)division["coins"] : result == 2 ? (int)division["coins"] / 2 : 0;
            int goals = Math.Max(0, f.I("userScore"));
            p.Stars += stars;
            p.Cash += cash;
            p.Goals += goals;
            p.GoalCounter = Math.Min(p.GoalCounter + goals, data.Rule("goal_box_goals"));
            int boxId = 0;
            if (result == 1)
            {
                p.Experience += data.Rule("win_exp");
                int free = Array.FindIndex(p.Slots, s => s.Status == 0);
                if (free >= 0)
                {
                    JsonArray boxes = division["boxes"].AsArray();
                    int roll = random.Next(10);
                    int pick = Math.Min(boxes.Count - 1, roll < 6 ? 0 : roll < 9 ? 1 : 2);
                    p.Slots[free] = new Slot { Status = 1, Type = (int)boxes[pick]["id"], Division = p.Division };
                    boxId = free + 1;
                }
            }
            p.Division = DivisionOf(p.Stars);
            return Ok("Matches", new JsonObject
            {
                ["rewardStars"] = stars, ["rewardCash"] = cash, ["rewardIDBox"] = boxId,
                ["userBoxes"] = BoxesNode(p), ["userHeader"] = Header(p), ["shop"] = ShopNode(p)
            });
        }

        // ------------------------------------------------------------------ Coleccion

        CardDef CardOf(Form f)
        {
            CardDef c;
            return data.Cards.TryGetValue(f.I("cardID"), out c) ? c : null;
        }

        /// <summary>Spends the copies and cash of the next level; the card's level and stats go up.</summary>
        JsonObject UpgradeCard(Player p, Form f)
        {
            CardDef c = CardOf(f);
            if (c == null) return Status(NotDone);
            OwnedCard o = p.Cards[c.Id];
            int[] up = data.Upgrade(c, o.Level);
            if (!o.Owned || up == null || o.Copies < up[0] || p.Cash < up[1]) return Status(NotDone);
            o.Copies -= up[0];
            p.Cash -= up[1];
            p.Experience += up[2];
            o.Level++;
            return Ok("Coleccion", new JsonObject { ["userHeader"] = Header(p), ["card"] = CollectionCard(p, c) });
        }

        /// <summary>The card at every level, level 1 first.</summary>
        JsonObject GetCardInfo(Player p, Form f)
        {
            CardDef c = CardOf(f);
            JsonArray levels = new JsonArray();
            if (c == null) return Answer(NotDone, "Coleccion", new JsonObject { ["cardInfo"] = levels });
            OwnedCard o = p.Cards[c.Id];
            for (int level = 1; level <= c.MaxLevel; level++) levels.Add(data.CardNode(c, level, o.Owned, o.InLineup, o.Copies));
            return Ok("Coleccion", new JsonObject { ["cardInfo"] = levels });
        }

        /// <summary>Keeps the lineup when it is 8 owned player cards and 4 owned magic cards.</summary>
        JsonObject StoreLineups(Player p, Form f)
        {
            List<int> players = Ids(f.S("lineupCards")), magics = Ids(f.S("lineupMagic"));
            bool valid = players.Count == 8 && magics.Count == 4
                && players.All(id => data.Cards.ContainsKey(id) && !data.Cards[id].IsMagic && p.Cards[id].Owned)
                && magics.All(id => data.Cards.ContainsKey(id) && data.Cards[id].IsMagic && p.Cards[id].Owned);
            if (!valid) return Status(NotDone);
            foreach (KeyValuePair<int, OwnedCard> kv in p.Cards) kv.Value.InLineup = players.Contains(kv.Key) || magics.Contains(kv.Key);
            return Status(Ok0);
        }

        /// <summary>"3,7,12," to the distinct ids.</summary>
        static List<int> Ids(string list)
        {
            List<int> ids = new List<int>();
            foreach (string s in list.Split(','))
            {
                int id;
                if (int.TryParse(s.Trim(), out id) && !ids.Contains(id)) ids.Add(id);
            }
            return ids;
        }

        /// <summary>A JSON scalar as text, whether it was sent as a string or a number.</summary>
        static string Text(JsonNode n)
        {
            return n == null ? string.Empty : n.ToString();
        }
    }
}
