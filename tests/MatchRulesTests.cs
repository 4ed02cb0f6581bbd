/*
 * Builds the Game scene through GameScene.BuildMatch on StandInEngine and plays hand cards and
 * skill cards against its board and keepers. It checks mana costs, token placement, and the
 * damage, heal and keeper targeting of magic cards. Match sets up the shared start: the user's
 * turn with 3 mana and both keepers at 6 health. Card, Player and Magic make the card data and
 * hand cards each test plays.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules a match rests on, through Card and CardMagic on the Game scene as its builder makes it.</summary>
public class MatchRulesTests
{
    /// <summary>The Game scene started (Loading's managers beside it), the user on turn with 3 mana, keepers of 6.</summary>
    static GameScene.Match Match()
    {
        TestWorld.Fresh();
        // This is assigned only when the registered builder runs for the loaded scene, so it is
        // read only after the frames below have passed.
        GameScene.Match m = null;
        StandInEngine.RegisterScene("Game", () =>
        {
            m = GameScene.BuildMatch<GameManager, BoardManager, HandManager, BotAI, EndTurnButton, TurnChange>();
            new GameObject("NetworkManager").AddComponent<NetworkManager>();
            new GameObject("CollectionManager").AddComponent<CollectionManager>();
        });
        SceneManager.LoadScene("Game");
        StandInEngine.Frame();
        StandInEngine.Frame();
        CardImageHelper.instance = new GameObject("CardImageHelper").AddComponent<CardImageHelper>();
        m.Game.isBotGame = m.Game.gameStarted = true;
        m.Game.userPlayer.currentMana = 3;
        m.Game.userKeeper.InitWithData(new KeeperData(1, "Mine", 6));
        m.Game.remoteKeeper.InitWithData(new KeeperData(2, "Theirs", 6));
        return m;
    }

    /// <summary>A hand card of the owner, made as UserPlayer/RemotePlayer make them.</summary>
    static T Card<T>(GameScene.Match m, Player owner, CardData data) where T : Card
    {
        // The plain Card type takes the player prefab and any subclass takes the magic one. The
        // component is looked up among the instance's children.
        T card = Object.Instantiate(typeof(T) == typeof(Card) ? m.Hand.cardPrefab : m.Hand.magicPrefab).GetComponentInChildren<T>();
        data.rarity = CardRarity.Common;
        card.Init(owner, data);
        card.DoStart();
        return card;
    }

    static CardData Player(int id, int mana)
    {
        return new CardData { id = id, mana = mana, attack = 1, defense = 3 };
    }

    static CardData Magic(TargetType target, string effect, int amount)
    {
        // The skill is read from JSON holding the target as its enum number plus the effect key
        // with its amount, for example {"target":N,"sk_damage":2}.
        return new CardData { id = 101, mana = 1, skill = new Skill(JSON.Parse("{\"target\":" + (int)target + ",\"" + effect + "\":" + amount + "}")) };
    }

    /// <summary>Plays a card of 1 mana for owner (the rival's on its cell, as RemotePlayer does) and returns its token.</summary>
    static PlayerToken Spawn(GameScene.Match m, Player owner, int id)
    {
        Card card = Card<Card>(m, owner, Player(id, 1));
        // The rival's card is given the enemy cell as its target, while the user's passes none.
        card.PlayCard(card, owner is UserPlayer ? null : m.Board.getEnemyCell(), 0);
        return m.Board.GetTokenByCardDataId(owner, id);
    }

    static int[] Ids(PlayerToken[] tokens)
    {
        // Null entries are dropped before the ids are compared.
        return tokens.Where(t => t != null).Select(t => t.data.id).ToArray();
    }

    [Fact]
    public void APlayerCardCostsItsManaAndSpawnsATokenOnItsOwnersSideAndOneThatCannotBePaidIsNotPlayed()
    {
        GameScene.Match m = Match();
        Card dear = Card<Card>(m, m.Game.userPlayer, Player(7, 4)), cheap = Card<Card>(m, m.Game.userPlayer, Player(8, 2));
        Assert.False(dear.CanBePlayed(m.Game.userPlayer));
        Assert.True(cheap.CanBePlayed(m.Game.userPlayer));
        Assert.False(cheap.CanBePlayed(m.Game.remotePlayer));

        // Costing 4 against 3 mana, this play leaves the board empty. The 2-mana card then leaves
        // 3 - 2 = 1.
        dear.PlayCard(dear, null, -1);
        Assert.Empty(Ids(m.Board.GetUserTokens()));
        cheap.PlayCard(cheap, null, -1);
        Assert.Equal(1, m.Game.userPlayer.currentMana);
        Assert.Equal(new[] { 8 }, Ids(m.Board.GetUserTokens()));
        Spawn(m, m.Game.remotePlayer, 9);
        Assert.Equal(new[] { 9 }, Ids(m.Board.GetRivalTokens()));
        Assert.Equal(new[] { 8 }, Ids(m.Board.GetUserTokens()));
    }

    [Fact]
    public void DamageAndHealMagicsChangeTheirTargetsDefenseAndAKeeperMagicTakesOnlyItsSidesKeeper()
    {
        GameScene.Match m = Match();
        Player user = m.Game.userPlayer, rival = m.Game.remotePlayer;
        // Both tokens start at defense 3, as Player makes every card.
        PlayerToken mine = Spawn(m, user, 8), theirs = Spawn(m, rival, 9);
        CardMagic shot = Card<CardMagic>(m, user, Magic(TargetType.Enemy, "sk_damage", 2));
        CardMagic cure = Card<CardMagic>(m, user, Magic(TargetType.Friendly, "sk_heal", 5));
        Assert.True(shot.CanTarget(theirs) && !shot.CanTarget(mine));
        Assert.False(cure.CanTarget(mine));   // nothing to heal yet
        shot.Play(theirs, false);
        Card<CardMagic>(m, rival, Magic(TargetType.Enemy, "sk_damage", 2)).Play(mine, true);
        // Each 2-damage magic takes its target from 3 to 1, which is what lets the heal target
        // mine.
        Assert.Equal(1, theirs.data.defense);
        Assert.Equal(1, mine.data.defense);
        Assert.True(cure.CanTarget(mine) && !cure.CanTarget(theirs));
        cure.Play(mine, false);
        // 5 healing on a token at 1 stops at 3.
        Assert.Equal(3, mine.data.defense);   // up to its defense only

        CardMagic goal = Card<CardMagic>(m, user, Magic(TargetType.EnemyKeeper, "sk_damage", 1));
        CardMagic rivalGoal = Card<CardMagic>(m, rival, Magic(TargetType.EnemyKeeper, "sk_damage", 1));
        CardMagic save = Card<CardMagic>(m, user, Magic(TargetType.FriendlyKeeper, "sk_heal", 1));
        Assert.True(goal.CanTargetKeeper(m.Game.remoteKeeper) && !goal.CanTargetKeeper(m.Game.userKeeper));
        Assert.True(rivalGoal.CanTargetKeeper(m.Game.userKeeper) && !rivalGoal.CanTargetKeeper(m.Game.remoteKeeper));
        // Keeper magics take no token target. Each takes 1 from the keeper opposite its owner, 6
        // to 5.
        goal.Play(null, false);
        rivalGoal.Play(null, true);
        Assert.Equal(5, m.Game.remoteKeeper.GetHealth());
        Assert.Equal(5, m.Game.userKeeper.GetHealth());
        Assert.True(save.CanTargetKeeper(m.Game.userKeeper) && !save.CanTargetKeeper(m.Game.remoteKeeper));   // both hurt, one its own
    }
}
