// Stands in for the game's server: the data its answers are built from (data.json beside the
// server) and the JSON shapes of cards and boxes that the client parses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    /// <summary>One card of the catalogue. Player ids start at 1, magic ids at 101.</summary>
    public class CardDef
    {
        public int Id;
        public bool IsMagic;
        public string Name, Team, Desc, SkillsDesc;
        public int Rarity, Unlock;
        public JsonObject Skills;                 // player cards: the same at every level
        public List<LevelDef> Levels = new List<LevelDef>();
        public int Type { get { return IsMagic ? 2 : 1; } }  // CardType Player=1 Magic=2
        public int MaxLevel { get { return Levels.Count; } }
    }

    public class LevelDef
    {
        public int Mana, Attack, Defense;
        public JsonObject Skills;                 // magic cards: grow with the level
    }

    /// <summary>
    /// Reads data.json once and builds the card, box and config nodes of the answers.
    /// </summary>
    public class GameData
    {
        public JsonObject Root;
        public JsonObject Rules;
        public Dictionary<int, CardDef> Cards = new Dictionary<int, CardDef>();
        public List<CardDef> Players = new List<CardDef>();
        public List<CardDef> Magics = new List<CardDef>();
        public Dictionary<int, JsonObject> Boxes = new Dictionary<int, JsonObject>();

        public static GameData Load()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "data.json");
            GameData d = new GameData();
            d.Root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            d.Rules = d.Root["rules"].AsObject();
            foreach (JsonNode n in d.Root["players"].AsArray())
            {
                CardDef c = d.ReadCard(n, false);
                foreach (JsonNode l in n["levels"].AsArray())
                {
                    c.Levels.Add(new LevelDef { Mana = (int)l[0], Attack = (int)l[1], Defense = (int)l[2] });
                }
                d.Players.Add(c);
            }
            foreach (JsonNode n in d.Root["magics"].AsArray())
            {
                CardDef c = d.ReadCard(n, true);
                foreach (JsonNode l in n["levels"].AsArray())
                {
                    c.Levels.Add(new LevelDef { Mana = (int)l["mana"], Skills = l["skills"].AsObject() });
                }
                d.Magics.Add(c);
            }
            foreach (JsonNode b in d.Root["boxes"].AsArray())
            {
                d.Boxes[(int)b["id"]] = b.AsObject();
            }
            return d;
        }

        CardDef ReadCard(JsonNode n, bool magic)
        {
            CardDef c = new CardDef
            {
                Id = (int)n["id"], IsMagic = magic, Name = Str(n, "name"), Team = Str(n, "team"),
                Desc = Str(n, "desc"), SkillsDesc = Str(n, "skills_desc"),
                Rarity = (int)n["rarity"], Unlock = (int)n["unlock"], Skills = n["skills"] as JsonObject
            };
            Cards[c.Id] = c;
            return c;
        }

        static string Str(JsonNode n, string key)
        {
            return n[key] == null ? string.Empty : (string)n[key];
        }

        public int Rule(string key) { return (int)Rules[key]; }
        public int RuleAt(string key, int index) { return (int)Rules[key][index]; }

        /// <summary>[cards, cash cost, exp] to go from this level to the next; null at max level.</summary>
        public int[] Upgrade(CardDef c, int level)
        {
            JsonArray table = Root["upgrades"][c.Rarity.ToString()].AsArray();
            if (level >= c.MaxLevel || level - 1 >= table.Count) return null;
            JsonNode u = table[level - 1];
            return new int[] { (int)u[0], (int)u[1], (int)u[2] };
        }

        // ------------------------------------------------------------------ card nodes

        /// <summary>Stats of one level: the part shared by collection, next_level and rival nodes.</summary>
        JsonObject BaseNode(CardDef c, int level, string idKey)
        {
            LevelDef l = c.Levels[Math.Max(1, Math.Min(level, c.MaxLevel)) - 1];
            JsonObject n = new JsonObject();
            n[idKey] = c.Id;
            n["mana"] = l.Mana;
            n["rarity"] = c.Rarity;
            if (!c.IsMagic)
            {
                n["attack"] = l.Attack;
                n["defense"] = l.Defense;
                n["team"] = c.Team;
            }
            n["level"] = level;
            n["name"] = c.Name;
            n["desc"] = c.Desc;
            // A card without a skill still gets a skills object (its target only): the client builds a Skill with no effects.
            JsonObject skills = l.Skills ?? c.Skills;
            n["skills"] = skills != null ? skills.DeepClone() : new JsonObject { ["target"] = 0 };
            return n;
        }

        /// <summary>CARD_P / CARD_M of a collection (getData, upgradeCard, getCardInfo, donations).</summary>
        public JsonObject CardNode(CardDef c, int level, bool owned, bool inLineup, int copies)
        {
            JsonObject n = BaseNode(c, level, c.IsMagic ? "id_card" : "id");
            n["owned"] = owned ? 1 : 0;
            n["status"] = inLineup ? 1 : 0;
            n["contador"] = copies;
            if (!c.IsMagic) n["skills_desc"] = c.SkillsDesc;
            int[] up = Upgrade(c, level);
            n["upgradeCardsReq"] = up == null ? -1 : up[0];
            n["upgradeCost"] = up == null ? -1 : up[1];
            n["upgradeExp"] = up == null ? -1 : up[2];
            n["unlock_level"] = c.Unlock;
            if (level < c.MaxLevel)
            {
                n["next_level"] = BaseNode(c, level + 1, c.IsMagic ? "id_card" : "id");
            }
            return n;
        }

        /// <summary>CARD_RP / CARD_RM of a rival or replay lineup (magic cards use "id").</summary>
        public JsonObject RivalCardNode(CardDef c, int level)
        {
            JsonObject n = BaseNode(c, level, "id");
            n["owned"] = 1;
            n["status"] = 1;
            n["contador"] = 0;
            if (!c.IsMagic) n["skills_desc"] = c.SkillsDesc;
            return n;
        }

        // ------------------------------------------------------------------ boxes and config

        /// <summary>Cards in a box of this type at this division (the division table wins).</summary>
        public int NumCards(int boxType, int division)
        {
            JsonNode div = DivisionNode(division);
            foreach (JsonNode b in div["boxes"].AsArray())
            {
                if ((int)b["id"] == boxType) return (int)b["num_cards"];
            }
            return (int)Boxes[boxType]["num_cards"];
        }

        /// <summary>Entry of config_boxesDivision: index 0 is division 9, index 8 division 1.</summary>
        public JsonNode DivisionNode(int division)
        {
            JsonArray divs = Root["divisions"].AsArray();
            return divs[Math.Max(0, Math.Min(divs.Count - 1, 9 - division))];
        }

        /// <summary>A box as the shop, the offers and the season ranges describe it.</summary>
        public JsonObject BoxInfo(int boxType, int division)
        {
            JsonObject b = Boxes[boxType];
            return new JsonObject
            {
                ["id"] = boxType, ["name"] = (string)b["name"], ["cost"] = (int)b["cost"],
                ["level"] = division, ["num_cards"] = NumCards(boxType, division),
                ["cash_min"] = ((int)b["cash_min"]).ToString(), ["cash_max"] = ((int)b["cash_max"]).ToString(),
                ["min_rare"] = (int)b["min_rare"], ["min_epic"] = (int)b["min_epic"], ["min_legend"] = (int)b["min_legend"]
            };
        }

        /// <summary>The PRINOTRAConfig node read by Config.Init, with the texts of a language.</summary>
        public JsonObject ConfigNode(string language)
        {
            JsonObject cfg = Root["config"].DeepClone().AsObject();
            JsonArray levels = new JsonArray();
            JsonArray levelPoints = Root["level_points"].AsArray();
            for (int i = 0; i < levelPoints.Count; i++)
            {
                levels.Add(new JsonObject { ["id"] = i + 1, ["points"] = (int)levelPoints[i] });
            }
            cfg["config_levelPoints"] = levels;
            JsonArray stars = new JsonArray();
            JsonArray starPoints = Root["star_points"].AsArray();
            for (int i = 0; i < starPoints.Count; i++)
            {
                stars.Add(new JsonObject { ["id"] = i + 1, ["max_points"] = (int)starPoints[i] });
            }
            cfg["config_starPoints"] = stars;
            cfg["config_boxesDivision"] = Root["divisions"].DeepClone();
            cfg["textos"] = Texts(language);
            // The language the player chose is the client's from then on.
            if (language != null) cfg["config_idioma_por_defecto"] = language;
            return cfg;
        }

        /// <summary>Sections of keys to texts for a language; English when it has none.</summary>
        public JsonNode Texts(string language)
        {
            JsonNode t = language == null ? null : Root["texts"][language];
            return (t ?? Root["texts"]["en"]).DeepClone();
        }
    }
}
