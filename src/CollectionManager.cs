/*
 * Holds the player's card collection and lineup, plus the rival's and a replay user's lineups, as
 * id-keyed dictionaries of CardData built from SimpleJSON arrays. The loaders replace their
 * dictionaries wholesale. UpdateCard, the improve-finished handler and the amount and lineup
 * setters then change single entries in place. The object survives scene loads, so later scenes
 * read whatever the last loader produced. Getters index the dictionaries directly, and the list
 * methods return snapshot copies.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectionManager : MonoBehaviour {
	public const string path = "Players/players";

    /// <summary>
    /// Player cards with status 1, keyed by card id. PlayerCards fills it with the same objects it
    /// puts in collectionCards, and UpdateCard and SetCardAsLinedUp change it afterwards.
    /// </summary>
    public Dictionary <int, CardData> lineupCards = new Dictionary <int, CardData> ();
	public Dictionary <int, CardData> lineupMagicCards = new Dictionary <int, CardData> ();

	/// <summary>
	/// Filled by LoadRivalCards, or copied from the player's lineup by LoadTutorialLineup. Every
	/// rival entry is added whatever its status.
	/// </summary>
	public Dictionary <int, CardData> rivalLineupCards = new Dictionary <int, CardData> ();
	public Dictionary <int, CardData> rivalLineupMagicCards = new Dictionary <int, CardData> ();

    /// <summary>
    /// Filled only by LoadReplayUserCards and read through GetReplayPlayerById and
    /// GetReplayMagicById.
    /// </summary>
    public Dictionary<int, CardData> replayUserLineupCards = new Dictionary<int, CardData>();
    public Dictionary<int, CardData> replayUserLineupMagicCards = new Dictionary<int, CardData>();

    /// <summary>
    /// Every card the server returns, owned or not, keyed by id.
    /// </summary>
    public Dictionary <int, CardData> collectionCards = new Dictionary <int, CardData> ();
	public Dictionary <int, CardData> collectionMagicCards = new Dictionary <int, CardData> ();

	static System.Action brp;

	private void Awake () {
		// Keeps this component and its dictionaries alive across scene loads, so data loaded in
		// one scene is still there in the next.
		DontDestroyOnLoad (this.gameObject);
	}

	private void OnEnable () {
		// Subscribed while enabled and removed again in OnDisable, so a disabled or destroyed
		// manager is not left in the static event's invocation list.
		LineUpEventManager.ImproveCardDidFinish += OnCardImproveDidFinish;
	}

	private void OnDisable () {
		LineUpEventManager.ImproveCardDidFinish -= OnCardImproveDidFinish;
	}

    /// <summary>
    /// Replaces the stored card with the improved one, picking the player or magic collection by
    /// isPlayer. An id that is not already present is not added, and the lineup dictionaries are
    /// left as they are.
    /// </summary>
    private void OnCardImproveDidFinish(CardData cd, int exp)
    {
        if (cd.isPlayer)
        {
            if (this.collectionCards.ContainsKey(cd.id))
            {
                this.collectionCards[cd.id] = cd;
            }
        } else
        {
            if (this.collectionMagicCards.ContainsKey(cd.id))
            {
                this.collectionMagicCards[cd.id] = cd;
            }
        }
    }

    public void LoadTutorialLineup()
    {
        // The copy constructor gives the rival its own dictionaries holding the same entries, so
        // adding or removing rival entries later does not change the player's lineup.
        this.rivalLineupCards      = new Dictionary<int, CardData>(this.lineupCards);
        this.rivalLineupMagicCards = new Dictionary<int, CardData>(this.lineupMagicCards);
    }

	/// <summary>
	/// Rebuilds both player dictionaries from a JSON array. int.Parse throws on text that is not an
	/// integer, which stops the loop and leaves the dictionaries partly filled. A repeated id makes
	/// Add throw the same way.
	/// </summary>
	public void PlayerCards (SimpleJSON.JSONNode data) {
		this.lineupCards = new Dictionary <int, CardData> ();
		this.collectionCards = new Dictionary <int, CardData> ();

		for (int i = 0; i < data.Count; i++) {
			var card = data [i];

			bool selectedAsRival = false;
			bool lineup = false;
			bool owned = false;

			// Any owned count above zero marks the card owned, and only status 1 puts it in the
			// lineup.
			if (int.Parse (card ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (card ["status"].Value) == 1) {
				lineup = true;
			}

			Skill skill = null;
			if (card["skills"].Count > 0) {
				skill = new Skill (card["skills"]);
			}

			CardData nextLevelCardData = null;
			// The next-level preview is built first so it can be passed to the card's constructor.
			// It keeps the current card's id and counter, takes its stats from next_level, and
			// gets zeros for the upgrade fields.
			if (card ["next_level"].Count > 0) {
				
				Skill nextLevelSkill = null;
				if (card ["next_level"] ["skills"].Count > 0) {
					nextLevelSkill = new Skill (card ["next_level"] ["skills"]);
				}

				nextLevelCardData = new CardData (
					int.Parse (card ["id"].Value), 
					int.Parse (card ["next_level"] ["mana"].Value), 
					int.Parse (card ["next_level"] ["rarity"].Value), 
					int.Parse (card ["next_level"] ["attack"].Value), 
					int.Parse (card ["next_level"] ["defense"].Value), 
					selectedAsRival, 
					selectedAsRival,
					card ["next_level"] ["name"].Value, 
					card ["next_level"] ["team"].Value, 
					owned, 
					lineup, 
					int.Parse (card ["next_level"] ["level"].Value), 
					int.Parse (card ["contador"].Value), 
					card ["next_level"] ["desc"].Value,
					0,
					0,
					0,
					0,
					0,
					card ["skills_desc"].Value,
					null,
					nextLevelSkill
				);
				
			}

			// The player overload takes the next-level data before the skill, the reverse of the
			// magic overload used in MagicCards.
			CardData c = new CardData (
				int.Parse (card ["id"].Value), 
				int.Parse (card ["mana"].Value), 
				int.Parse (card ["rarity"].Value), 
				int.Parse (card ["attack"].Value), 
				int.Parse (card ["defense"].Value), 
				selectedAsRival, 
				selectedAsRival,
				card ["name"].Value, 
				card ["team"].Value, 
				owned, 
				lineup, 
				int.Parse (card ["level"].Value), 
				int.Parse (card ["contador"].Value), 
				card ["desc"].Value,
				0,
				int.Parse (card ["upgradeCost"].Value),
				int.Parse (card ["upgradeCardsReq"].Value),
				int.Parse (card ["upgradeExp"].Value),
				int.Parse (card ["unlock_level"].Value),
				card ["skills_desc"].Value,
				nextLevelCardData,
				skill
			);
			// Keeps the element's raw JSON text on the card.
			c.dataRawString = card.ToString ();
			// The skill is linked to its card only once both exist, because the card's constructor
			// already needs the skill.
			if (skill != null) {
				skill.SetHolder (c);
			}
			// Lineup membership is read back from the built card, and the same object goes into
			// both dictionaries.
			if (c.linedUp) {
				this.lineupCards.Add (c.id, c); 
			}
			this.collectionCards.Add (c.id, c);
		}
	}

	/// <summary>
	/// Same flow as PlayerCards, but for magic cards. These are keyed by id_card and built with the
	/// magic CardData overload, where the skill comes before the next-level data.
	/// </summary>
	public void MagicCards (SimpleJSON.JSONNode data) {
		this.lineupMagicCards = new Dictionary <int, CardData> ();
		this.collectionMagicCards = new Dictionary <int, CardData> ();

        Skill skill = null;
        for (int i = 0; i < data.Count; i++) {
			var card = data [i];

			bool lineup = false;
			bool owned = false;

			if (int.Parse (card ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (card ["status"].Value) == 1) {
				lineup = true;
			}

			// skill is declared outside the loop, so it is reset here to stop one card's skill
			// carrying over to the next.
			if (card["skills"].Count > 0) {
                skill = new Skill (card["skills"]);
            } else
            {
                skill = null;
            }

            CardData nextLevelCardData = null;
            if (card ["next_level"].Count > 0) {

                Skill nextLevelSkill = null;
                if (card ["next_level"] ["skills"].Count > 0) {
                    nextLevelSkill = new Skill (card ["next_level"] ["skills"]);
                }

                // The next-level magic card takes its own id_card from next_level and copies the
                // upgrade fields from the current card.
                nextLevelCardData = new CardData (
					int.Parse (card ["next_level"] ["id_card"].Value), 
					int.Parse (card ["next_level"] ["mana"].Value), 
					int.Parse (card ["next_level"] ["rarity"].Value), 
					card ["next_level"] ["desc"].Value, 
					card ["next_level"] ["name"].Value, 
					owned, 
					lineup, 
					int.Parse (card ["next_level"] ["level"].Value), 
					int.Parse (card ["contador"].Value), 
					MagicType.AreaHealMagic,
					int.Parse (card ["upgradeCost"].Value),
					int.Parse (card ["upgradeCardsReq"].Value),
					int.Parse (card ["upgradeExp"].Value),
					0,
					int.Parse (card ["unlock_level"].Value),
                    nextLevelSkill,
                    null
				);

			}

			CardData c = new CardData (
                int.Parse (card ["id_card"].Value), 
				int.Parse (card ["mana"].Value), 
				int.Parse (card ["rarity"].Value), 
				card ["desc"].Value, 
				card ["name"].Value, 
				owned, 
				lineup, 
				int.Parse (card ["level"].Value), 
				int.Parse (card ["contador"].Value),
				MagicType.AreaHealMagic,
				int.Parse (card ["upgradeCost"].Value),
				int.Parse (card ["upgradeCardsReq"].Value),
				int.Parse (card ["upgradeExp"].Value),
				0,
				int.Parse (card ["unlock_level"].Value),
				skill,
				nextLevelCardData
			);
            c.dataRawString = card.ToString();
            if (skill != null) {
                skill.SetHolder(c);
            }
            if (c.linedUp) {
				this.lineupMagicCards.Add (c.id, c); 
			}
			this.collectionMagicCards.Add (c.id, c);
		}
	}

	/// <summary>
	/// Rebuilds both rival dictionaries. Unlike PlayerCards, every element is added whatever its
	/// status, and no next-level data or raw JSON is kept. Upgrade fields are zero, and magic cards
	/// are keyed by the id field.
	/// </summary>
	public void LoadRivalCards (SimpleJSON.JSONNode playerCardsData, SimpleJSON.JSONNode magicCardsData) {
		this.rivalLineupCards = new Dictionary <int, CardData> ();
		this.rivalLineupMagicCards = new Dictionary <int, CardData> ();

		Skill skill = null;
		
		for (int i = 0; i < playerCardsData.Count; i++) {
			var card = playerCardsData [i];

			bool selectedAsRival = false;
			bool lineup = false;
			bool owned = false;

			if (int.Parse (card ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (card ["status"].Value) == 1) {
				lineup = true;
			}

			// Reset for each card because skill is shared by both loops.
			if (card ["skills"].Count > 0) {
				skill = new Skill (card ["skills"]);
			} else {
				skill = null;
			}

			CardData c = new CardData (
				int.Parse (card ["id"].Value), 
				int.Parse (card ["mana"].Value), 
				int.Parse (card ["rarity"].Value), 
				int.Parse (card ["attack"].Value), 
				int.Parse (card ["defense"].Value), 
				selectedAsRival, 
				selectedAsRival,
				card ["name"].Value, 
				card ["team"].Value, 
				owned, 
				lineup, 
				int.Parse (card ["level"].Value), 
				int.Parse (card ["contador"].Value), 
				card ["desc"].Value,
				0,
				0,
				0,
				0,
				0,
				card ["skills_desc"].Value,
				null,
				skill
			);
			if (skill != null) {
				skill.SetHolder (c);
			}
			this.rivalLineupCards.Add (c.id, c); 
		}

		for (int i = 0; i < magicCardsData.Count; i++) {
			var card = magicCardsData [i];

			bool lineup = false;
			bool owned = false;

			if (int.Parse (card ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (card ["status"].Value) == 1) {
				lineup = true;
			}

			if (card ["skills"].Count > 0) {
				skill = new Skill (card ["skills"]);
			} else {
				skill = null;
			}

			CardData c = new CardData (
				int.Parse (card ["id"].Value), 
				int.Parse (card ["mana"].Value), 
				int.Parse (card ["rarity"].Value), 
				card ["desc"].Value, 
				card ["name"].Value, 
				owned, 
				lineup, 
				int.Parse (card ["level"].Value), 
				int.Parse (card ["contador"].Value), 
				MagicType.AreaHealMagic,
				0,
				0,
				0,
				0,
				0,
				skill,
				null
			);
			if (skill != null) {
				skill.SetHolder (c);
			}
			this.rivalLineupMagicCards.Add (c.id, c); 
		}

		// A complete rival lineup is 8 player cards and 4 magic cards. Any other count shows an
		// error overlay whose callback is SceneLoadingManager.ExitApp.
		if (this.rivalLineupMagicCards.Count != 4 ||
			this.rivalLineupCards.Count != 8) {
			UIOverlayManager.CreateErrorOverlay (I18NDictionary.Get ("error", "rival_lineup_broken", "Opps! Something went wrong trying to connect with the rival"), SceneLoadingManager.ExitApp);
		}
	}

    /// <summary>
    /// Builds the replay user's lineup into the replay dictionaries, the same way LoadRivalCards
    /// builds the rival's.
    /// </summary>
    public void LoadReplayUserCards(SimpleJSON.JSONNode playerCardsData, SimpleJSON.JSONNode magicCardsData)
    {
        this.replayUserLineupCards  = new Dictionary<int, CardData>();
        this.replayUserLineupMagicCards = new Dictionary<int, CardData>();

        Skill skill = null;

        for (int i = 0; i < playerCardsData.Count; i++)
        {
            var card = playerCardsData[i];

            bool selectedAsRival = false;
            bool lineup = false;
            bool owned = false;

            if (int.Parse(card["owned"].Value) > 0)
            {
                owned = true;
            }

            if (int.Parse(card["status"].Value) == 1)
            {
                lineup = true;
            }

            if (card["skills"].Count > 0)
            {
                skill = new Skill(card["skills"]);
            }
            else
            {
                skill = null;
            }

            CardData c = new CardData(
                int.Parse(card["id"].Value),
                int.Parse(card["mana"].Value),
                int.Parse(card["rarity"].Value),
                int.Parse(card["attack"].Value),
                int.Parse(card["defense"].Value),
                selectedAsRival,
                selectedAsRival,
                card["name"].Value,
                card["team"].Value,
                owned,
                lineup,
                int.Parse(card["level"].Value),
                int.Parse(card["contador"].Value),
                card["desc"].Value,
                0,
                0,
                0,
                0,
                0,
                card["skills_desc"].Value,
                null,
                skill
            );
            if (skill != null)
            {
                skill.SetHolder(c);
            }
            this.replayUserLineupCards.Add(c.id, c);
        }

        for (int i = 0; i < magicCardsData.Count; i++)
        {
            var card = magicCardsData[i];

            bool lineup = false;
            bool owned = false;

            if (int.Parse(card["owned"].Value) > 0)
            {
                owned = true;
            }

            if (int.Parse(card["status"].Value) == 1)
            {
                lineup = true;
            }

            if (card["skills"].Count > 0)
            {
                skill = new Skill(card["skills"]);
            }
            else
            {
                skill = null;
            }

            CardData c = new CardData(
                int.Parse(card["id"].Value),
                int.Parse(card["mana"].Value),
                int.Parse(card["rarity"].Value),
                card["desc"].Value,
                card["name"].Value,
                owned,
                lineup,
                int.Parse(card["level"].Value),
                int.Parse(card["contador"].Value),
                MagicType.AreaHealMagic,
                0,
                0,
                0,
                0,
                0,
                skill,
                null
            );
            if (skill != null)
            {
                skill.SetHolder(c);
            }
            this.replayUserLineupMagicCards.Add(c.id, c);
        }

        // Same 8 and 4 check as for the rival, but the overlay gets a null callback instead of
        // exiting the app.
        if (this.replayUserLineupMagicCards.Count != 4 ||
            this.replayUserLineupCards.Count != 8)
        {
            UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("error", "rival_lineup_broken", "Opps! Something went wrong trying to load the replay"), null);
        }
    }

    /// <summary>
    /// Parses one card from the server and writes it into the collection, and into the lineup when
    /// its status is 1. Returns the new CardData.
    /// </summary>
    public CardData UpdateCard (SimpleJSON.JSONNode node) {

		// Only a defense above zero marks a player card. A node with a missing or zero defense is
		// parsed as a magic card and must then carry id_card and the other magic fields.
		bool isPlayer = ( 
			node ["defense"] == null
			? false
			: node ["defense"].AsInt > 0
		);

		CardData result = null;
		Skill skill = null;

		if (isPlayer == false) {

			bool owned = false;
			bool lineup = false;

			if (int.Parse (node ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (node ["status"].Value) == 1) {
				lineup = true;
			}

			if (node ["skills"].Count > 0) {
				skill = new Skill (node ["skills"]);
			}

			CardData nextLevelCardData = null;
            Skill nextLevelSkill = null;
            if (node ["next_level"].Count > 0) {
               
                if (node ["next_level"] ["skills"].Count > 0) {
                    nextLevelSkill = new Skill (node ["next_level"] ["skills"]);
                }

                nextLevelCardData = new CardData (
                    int.Parse (node ["next_level"] ["id_card"].Value), 
                    int.Parse (node ["next_level"] ["mana"].Value), 
                    int.Parse (node ["next_level"] ["rarity"].Value), 
                    node ["next_level"] ["desc"].Value, 
                    node ["next_level"] ["name"].Value, 
                    owned, 
                    lineup, 
                    int.Parse (node ["next_level"] ["level"].Value), 
                    int.Parse (node ["contador"].Value), 
                    MagicType.AreaHealMagic,
                    int.Parse (node ["upgradeCost"].Value),
                    int.Parse (node ["upgradeCardsReq"].Value),
                    int.Parse (node ["upgradeExp"].Value),
                    0,
                    int.Parse (node ["unlock_level"].Value),
                    nextLevelSkill,
                    null
                );

            }

            result = new CardData (
				int.Parse (node ["id_card"].Value), 
				int.Parse (node ["mana"].Value), 
				int.Parse (node ["rarity"].Value), 
				node ["desc"].Value, 
				node ["name"].Value, 
				owned, 
				lineup, 
				int.Parse (node ["level"].Value), 
                int.Parse (node["contador"].Value),
                MagicType.AreaHealMagic,
				int.Parse (node ["upgradeCost"].Value),
				int.Parse (node ["upgradeCardsReq"].Value),
				int.Parse (node ["upgradeExp"].Value),
				0,
				int.Parse (node ["unlock_level"].Value),
				skill,
				nextLevelCardData
			);
            if (skill != null) {
                skill.SetHolder(result);
            }
            // Remove then Add replaces an existing entry or inserts a new one; Remove on an absent
            // key just returns false.
            this.collectionMagicCards.Remove(result.id);
            this.collectionMagicCards.Add(result.id, result);
            // When the status is not 1 the lineup dictionary is not touched, so an entry already
            // there keeps the previous object.
            if (result.linedUp)
            {
                this.lineupMagicCards.Remove(result.id);
                this.lineupMagicCards.Add(result.id, result);
            }
        } else {
			bool selectedAsRival = false;
			bool lineup = false;
			bool owned = false;

			if (int.Parse (node ["owned"].Value) > 0) {
				owned = true;
			}

			if (int.Parse (node ["status"].Value) == 1) {
				lineup = true;
			}

			if (node ["skills"].Count > 0) {
				skill = new Skill (node ["skills"]);
			}

			CardData nextLevelCardData = null;
            Skill nextLevelSkill = null;
            if (node ["next_level"].Count > 0) {
                
                if (node ["next_level"] ["skills"].Count > 0) {
                    nextLevelSkill = new Skill (node ["next_level"] ["skills"]);
                }

                // Here the next-level player card reads only its id, stats and level from
                // next_level. Name, team, desc and the upgrade fields come from the top-level
                // node.
                nextLevelCardData = new CardData (
                    int.Parse (node ["next_level"] ["id"].Value), 
                    int.Parse (node ["next_level"] ["mana"].Value), 
                    int.Parse (node ["next_level"] ["rarity"].Value), 
                    int.Parse (node ["next_level"] ["attack"].Value), 
                    int.Parse (node ["next_level"] ["defense"].Value), 
                    selectedAsRival, 
                    selectedAsRival,
                    node ["name"].Value, 
                    node ["team"].Value, 
                    owned, 
                    lineup, 
                    int.Parse (node ["next_level"] ["level"].Value), 
                    int.Parse (node ["contador"].Value), 
                    node ["desc"].Value,
                    0,
                    int.Parse (node ["upgradeCost"].Value),
                    int.Parse (node ["upgradeCardsReq"].Value),
                    int.Parse (node ["upgradeExp"].Value),
                    int.Parse (node ["unlock_level"].Value),
                    node ["skills_desc"].Value,
                    null,
                    nextLevelSkill
                );

            }
            
            result = new CardData (
				int.Parse (node ["id"].Value), 
				int.Parse (node ["mana"].Value), 
				int.Parse (node ["rarity"].Value), 
				int.Parse (node ["attack"].Value), 
				int.Parse (node ["defense"].Value), 
				selectedAsRival, 
				selectedAsRival,
				node ["name"].Value, 
				node ["team"].Value, 
				owned, 
				lineup, 
				int.Parse (node ["level"].Value), 
				int.Parse (node ["contador"].Value), 
				node ["desc"].Value,
				0,
				int.Parse (node ["upgradeCost"].Value),
				int.Parse (node ["upgradeCardsReq"].Value),
				int.Parse (node ["upgradeExp"].Value),
				int.Parse (node ["unlock_level"].Value),
				node ["skills_desc"].Value,
				nextLevelCardData,
				skill
			);
			if (skill != null) {
				skill.SetHolder (result);
			}
            // Same replace-or-insert step as the magic branch, applied to the player dictionaries.
            this.collectionCards.Remove(result.id);
            this.collectionCards.Add(result.id, result);
            if (result.linedUp)
            {
                this.lineupCards.Remove(result.id);
                this.lineupCards.Add(result.id, result);
            }
        }

        return result;
	}

	/// <summary>
	/// Adds copies to the magic card with this id by scanning every value; an unknown id changes
	/// nothing. isNew is true only if the card was unowned before this call. For example, an
	/// unowned card given 2 gets repeatedCount +2, isNew true and owned true, and a second call
	/// then clears isNew.
	/// </summary>
	public void AddMagicCardAmout (int id, int amount) {

		foreach (CardData c in collectionMagicCards.Values) {
			if (c.id == id) {
				c.repeatedCount += amount;
				if (c.owned == false) {
					c.isNew = true;
				} else {
					c.isNew = false;
				}
				c.owned = true;
			}
		}
	}

	/// <summary>
	/// Player-card version of AddMagicCardAmout, with the same isNew rule.
	/// </summary>
	public void AddPlayerCardAmout (int id, int amount) { 

		foreach (CardData c in collectionCards.Values) {
			if (c.id == id) {
				c.repeatedCount += amount;
				if (c.owned == false) {
					c.isNew = true;
				} else {
					c.isNew = false;
				}
				c.owned = true;
			}
		}
	}

	/// <summary>
	/// Scans the magic collection and returns true only if a card with this id is owned; an unknown
	/// id gives false.
	/// </summary>
	private bool IsMagicCardOwned (int id) {
		foreach (CardData c in collectionMagicCards.Values) {
			if (c.id == id) {
				if (c.owned == true) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// These lookups use the dictionary indexer, so an id that has not been loaded throws
	/// KeyNotFoundException.
	/// </summary>
	public CardData GetRivalPlayerById (int id) {
		return this.rivalLineupCards [id];
	}

	public CardData GetRivalMagicById (int id) {
		return this.rivalLineupMagicCards [id];
	}

	public CardData GetPlayerById (int id) {
		return this.collectionCards [id];
	}

    public CardData GetReplayPlayerById(int id)
    {
        return this.replayUserLineupCards[id];
    }

    public CardData GetReplayMagicById(int id)
    {
        return this.replayUserLineupMagicCards[id];
    }

    public CardData GetMagicById (int id) {
		return this.collectionMagicCards [id];
	}

	/// <summary>
	/// Returns a new list on each call, so callers can sort or change it without touching the
	/// dictionary. Its order follows dictionary enumeration.
	/// </summary>
	public List <CardData> GetAllPlayers () {
		return new List <CardData> (this.collectionCards.Values);
	}

	public List <CardData> GetAllMagicCards () {
		return new List <CardData> (this.collectionMagicCards.Values);
	}

	public List <CardData> GetLinedUpMagicCards () {
		return new List <CardData> (this.lineupMagicCards.Values);
	}

	public List <CardData> GetLinedUpPlayerCards () {
		return new List <CardData> (this.lineupCards.Values);
	}

	public List <CardData> GetRivalLinedUpPlayerCards () {
		return new List <CardData> (this.rivalLineupCards.Values);
	}

	public List <CardData> GetRivalLinedUpMagicCards () {
		return new List <CardData> (this.rivalLineupMagicCards.Values);
	}

    /// <summary>
    /// Swaps oldCard for newCard in the player or magic lineup, chosen by newCard.isPlayer. Remove
    /// runs first, so if Add then throws because newCard's id is already present, oldCard stays
    /// removed. That exception, like one from a null argument, is only logged.
    /// </summary>
    public void SetCardAsLinedUp (CardData newCard, CardData oldCard)
    {
        try {
            if (newCard.isPlayer)
            {
                this.lineupCards.Remove(oldCard.id);
                this.lineupCards.Add(newCard.id, newCard);
            }
            else
            {
                this.lineupMagicCards.Remove(oldCard.id);
                this.lineupMagicCards.Add(newCard.id, newCard);
            }
        } catch (System.Exception e)
        {
            Debug.LogError("Caught error: " + e);
        }
    }

	/// <summary>
	/// Counts player cards whose owned flag is set; unowned entries from the server are skipped.
	/// </summary>
	public int GetNumOwnedPlayers () {

		int owned = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.owned) {
				owned++;
			}
		}

		return owned;
	}

	/// <summary>
	/// Returns true at the first owned card that is not lined up, checking player cards before
	/// magic cards.
	/// </summary>
	public bool IsAnyCardNotLinedUp () {

		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.owned && !(kvp.Value.linedUp)) {
				return true;
			}
		}
		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.owned && !(kvp.Value.linedUp)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A card counts once its copies reach the requirement: repeatedCount 5 with
	/// repeatedNeededNextLevel 4 counts, 3 with 4 does not. A requirement of zero never counts,
	/// even though any count would pass the first test.
	/// </summary>
	public int GetNumLevelablePlayers () {

		int numLevelable = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.repeatedCount >= kvp.Value.repeatedNeededNextLevel && kvp.Value.repeatedNeededNextLevel > 0) {
				numLevelable++;
			}
		}

		return numLevelable;
	}

	/// <summary>
	/// Same rule as GetNumLevelablePlayers, applied to the magic collection.
	/// </summary>
	public int GetNumLevelableMagics () {

		int numLevelable = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.repeatedCount >= kvp.Value.repeatedNeededNextLevel && kvp.Value.repeatedNeededNextLevel > 0) {
				numLevelable++;
			}
		}

		return numLevelable;
	}

	/// <summary>
	/// Counts cards flagged isNew, which AddPlayerCardAmout sets when a card gets its first copy.
	/// </summary>
	public int GetNumNewPlayers () {

		int num = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.isNew) {
				num++;
			}
		}

		return num;
	}

	public int GetNumNewMagics () {

		int num = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.isNew) {
				num++;
			}
		}

		return num;
	}

	/// <summary>
	/// Collects owned and unowned cards whose unlockDivision matches, magic cards first and then
	/// player cards.
	/// </summary>
	public List <CardData> GetAllDivisionCards (int division) {
		List <CardData> allCardsInDivision = new List<CardData> ();

		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.unlockDivision == division) {
				allCardsInDivision.Add (kvp.Value);
			}
		}
		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.unlockDivision == division) {
				allCardsInDivision.Add (kvp.Value);
			}
		}

		return allCardsInDivision;
	}

	/// <summary>
	/// Returns every card, owned or not, whose rarity is neither Epic nor Legendary, with magic
	/// cards first.
	/// </summary>
	public List <CardData> GetWantableChatCards () {
		List <CardData> cards = new List <CardData> ();

		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.rarity != CardRarity.Epic && kvp.Value.rarity != CardRarity.Legendary) {
				cards.Add (kvp.Value);
			}
		}
		foreach (KeyValuePair <int, CardData> kvp in this.collectionCards) {
			if (kvp.Value.rarity != CardRarity.Epic && kvp.Value.rarity != CardRarity.Legendary) {
				cards.Add (kvp.Value);
			}
		}

		return cards;
	}

	/// <summary>
	/// Magic-card counterpart of GetNumOwnedPlayers.
	/// </summary>
	public int GetNumOwnedMagics () {

		int owned = 0;

		foreach (KeyValuePair <int, CardData> kvp in this.collectionMagicCards) {
			if (kvp.Value.owned) {
				owned++;
			}
		}

		return owned;
	}

}
