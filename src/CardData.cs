/*
 * Holds one card's stats, text, ownership and upgrade progress. One constructor is for magic
 * cards: it sets isPlayer to false and fills typeMagic and basePower. Another is for player cards:
 * it sets isPlayer to true and fills attack, defense, charge, skillId and skillDesc. A third
 * constructor copies a subset of fields from another card, and nextData can point to another
 * CardData. The read-only properties and GetPower compute their values from the public fields,
 * which any code can change directly.
 */
using UnityEngine;

/// <summary>
/// Encapsulates all the information that the CardView need to display.
/// </summary>
public class CardData {

    #region Immutable attributes
    public int id;
    public int attack;
    public int defense;
    public int mana;
    public CardRarity rarity;
    public Skill skill;
    public bool charge;
    public string name;
    public string team;
    public string description;
    #endregion

    #region Mutable attributes
    public bool owned;
    public bool linedUp;
    public int lvl;
    public int repeatedCount;
    public int repeatedNeededNextLevel;
    public int improveCost;
    public int improveExp;
    public bool isPlayer;
    public int skillId;
    public string skillDesc;
    public MagicType typeMagic;
    public int basePower;
    public int unlockDivision;
    public bool isNew;
    /// <summary>
    /// Holds the reference passed to the constructors as it is, without making a copy.
    /// </summary>
    public CardData nextData;
    #endregion

    public string dataRawString;

    public CardData()
    {
    }

    public CardData(int id)
    {
    }

    // To be used by Magic Cards
    public CardData(
        int id,
        int mana,
        int rarity,
        string description,
        string name,
        bool owned,
        bool linedUp,
        int lvl,
        int repeatedCount,
        MagicType typeMagic,
        int upgradeCost,
        int upgradeCardsReq,
        int upgradeExp,
        int basePower,
        int unlockDivision,
        Skill skill,
        CardData nextData = null
        )
    {
        this.id = id;
        this.mana = mana;
        // The int is cast straight to CardRarity, so a number with no named member stays as an
        // unnamed enum value.
        this.rarity = (CardRarity)rarity;
        this.name = name;
        this.description = description;
        team = description; // magic cards uses the team property as description (chutzpah!)
        this.owned = owned;
        this.linedUp = linedUp;
        this.lvl = lvl;
        this.repeatedCount = repeatedCount;
        // The upgrade parameters map to fields with other names: upgradeCardsReq goes to
        // repeatedNeededNextLevel, upgradeCost to improveCost and upgradeExp to improveExp.
        this.repeatedNeededNextLevel = upgradeCardsReq;
        this.improveCost = upgradeCost;
        this.improveExp = upgradeExp;
        // Marks this as a magic card; the player-card constructor sets it to true instead.
        this.isPlayer = false;
        this.typeMagic = typeMagic;
        this.basePower = basePower;
        this.unlockDivision = unlockDivision;
        this.skill = skill;
        this.nextData = nextData;
    }

    // To be used by Player Cards
    public CardData(
        int id,
        int mana,
        int rarity,
        int attack,
        int defense,
        bool charge,
        bool taunt,
        string name,
        string team,
        bool owned,
        bool linedUp,
        int lvl,
        int repeatedCount,
        string description,
        int skillId,
        int upgradeCost,
        int upgradeCardsReq,
        int upgradeExp,
        int unlockDivision,
        string skill_desc,
        CardData nextData = null,
        Skill skill = null)
    {
        this.id = id;
        this.mana = mana;
        this.rarity = (CardRarity)rarity;
        this.attack = attack;
        this.defense = defense;
        this.charge = charge;
        this.team = team;
        this.name = name;
        this.owned = owned;
        this.linedUp = linedUp;
        this.lvl = lvl;
        this.repeatedCount = repeatedCount;
        this.repeatedNeededNextLevel = upgradeCardsReq;
        this.improveCost = upgradeCost;
        this.improveExp = upgradeExp;
        this.description = description;
        this.isPlayer = true;
        this.skillId = skillId;
        this.unlockDivision = unlockDivision;
        this.skill = skill;
        this.nextData = nextData;
        this.skillDesc = skill_desc;
    }

    /// <summary>
    /// Copies identity, stats, text, skill references and level. owned, linedUp, the upgrade
    /// counters, typeMagic, basePower, unlockDivision and isNew keep their default values. skill
    /// and nextData end up as the same objects cd refers to.
    /// </summary>
    public CardData(CardData cd){
        this.id = cd.id;
        this.mana = cd.mana;
        this.rarity = cd.rarity;
        this.attack = cd.attack;
        this.defense = cd.defense;
        this.charge = cd.charge;
        this.team = cd.team;
        this.name = cd.name;
        this.isPlayer = cd.isPlayer;
        this.description = cd.description;
        this.skillId = cd.skillId;
        this.skill = cd.skill;
        this.nextData = cd.nextData;
        this.skillDesc = cd.skillDesc;
        this.lvl = cd.lvl;
    }

    public int Id
    {
        get { return id; }
    }

    public int Attack
    {
        get { return attack; }
    }

    public int Defense
    {
        get { return defense; }
    }

    public int Mana
    {
        get { return mana; }
    }

    public string Name
    {
        get { return name; }
    }

    public CardRarity Rarity
    {
        get { return rarity; }
    }

    /// <summary>
    /// Power equals basePower at level 1 and goes up by one per level: basePower 5 at lvl 3 gives 5
    /// + 3 - 1 = 7. The player-card constructor leaves basePower at 0, so for those cards this
    /// gives lvl - 1.
    /// </summary>
    public int GetPower()
    {
        return basePower + lvl - 1;
    }

    public override string ToString()
    {
        return string.Format("[CardData: Id={0}, Attack={1}, Defense={2}, Mana={3}, Rarity={4}, Name={5}, Level={6}, TypeMagic={7}]", this.Id, this.Attack, this.Defense, this.Mana, this.Rarity, this.Name, lvl, typeMagic);
    }
}
