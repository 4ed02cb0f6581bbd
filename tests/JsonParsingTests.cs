/*
 * Parses server-style JSON with SimpleJSON and feeds it to Config.Init and the User constructor,
 * then checks the static fields they fill. The User test runs Config.Init first because the user's
 * level and keeper defense come from Config.levelPoints and the keeper settings. The chat test
 * encodes a message with ClanMessageFactory and parses it back, so the encoder and the factory
 * must agree on field names and escaping. The first two tests reset static state with
 * TestWorld.Fresh before parsing.
 */
using System;
using SimpleJSON;
using Xunit;

/// <summary>Server JSON read by the game's own parsers, and chat JSON written and read back by them.</summary>
public class JsonParsingTests
{
    // Numbers and strings mixed as the server sends them; config_starPoints and most switches are absent.
    const string ConfigJson = @"{
        ""config_max_goals"": 3,
        ""config_goalkeeper_basepoints"": ""100"",
        ""config_goalkeeper_increment"": 5,
        ""config_idioma_por_defecto"": ""Spanish"",
        ""config_turntime"": ""30"",
        ""config_max_turns"": 6,
        ""config_win_by_disconnect_min_goals"": ""0"",
        ""config_news_active"": 1,
        ""config_match_making_division"": ""10"",
        ""config_levelPoints"": [{""id"": 0, ""points"": 100}, {""id"": ""1"", ""points"": ""200""}, {""id"": 2, ""points"": 300}],
        ""config_dynamic"": {""config_max_idle_time"": ""25""},
        ""config_boxesDivision"": [{""boxes"": [{""id"": 1, ""num_cards"": 3}], ""coins"": 50, ""coinsMax"": 100}]
    }";

    [Fact]
    public void ConfigInitTakesPresentValuesAndFallsBackForMissingKeys()
    {
        TestWorld.Fresh();
        // These non-default values are set before Init. The later asserts show that Init replaces
        // each one with its fallback when its key is absent from the JSON, instead of keeping what
        // was there.
        Config.matchMakingMaxTime = 99;
        Config.chatRefreshRateSeconds = 1f;
        Config.isOfflineMode = true;

        Config.Init(JSON.Parse(ConfigJson));

        Assert.True(Config.configCargada);
        Assert.Equal(3, Config.maxGoals);
        Assert.Equal(100, Config.keeperBaseHealth);
        Assert.Equal("Spanish", Config.language);
        Assert.Equal(30, Config.turnTime);
        Assert.Equal(0, Config.winByDisconnectMinGoals);
        Assert.True(Config.newsButtonActive);
        Assert.Equal(25, Config.maxIdleTime);
        Assert.Equal(new[] { 100, 200, 300 }, Config.levelPoints.Values);
        Assert.Equal(50, DivisionSectionManager.divCoinData[0]);

        Assert.Equal(20, Config.matchMakingMaxTime);
        Assert.Equal(5f, Config.chatRefreshRateSeconds);
        Assert.False(Config.isOfflineMode);
        Assert.Empty(Config.starPoints);
    }

    [Fact]
    public void UserTakesItsLevelFromConfigLevelPoints()
    {
        TestWorld.Fresh();
        Config.Init(JSON.Parse(ConfigJson));
        // This is set to 9 first, so the later 0 shows that the constructor resets it when its key
        // is missing.
        User.nextStarLevel = 9;

        new User(JSON.Parse(@"{""season"": {""timer"": ""3600"", ""userRank"": 7}, ""id"": ""42"", ""nombre"": ""Pelé"",
            ""coins"": 1500, ""cash"": ""20"", ""experience"": 250, ""goals"": ""0"", ""stars"": 12, ""level_arena"": ""3"",
            ""id_fb"": """", ""keeper"": {}}"));

        Assert.Equal(2, User.userLevel); // 250 passes the 100 threshold, not the next 200
        // Experience is what is left above the passed threshold: 250 - 100 = 150. The next
        // threshold, 200, becomes nextLevelExp.
        Assert.Equal(150, User.experience);
        Assert.Equal(200, User.nextLevelExp);
        Assert.Equal(110, User.keeper.defense); // 100 + 5 per level
        Assert.Equal("Pelé", User.name);
        Assert.Equal(1500, User.coins);
        Assert.Equal(20, User.cash);
        Assert.Equal(3, User.userDivision);
        Assert.Equal(0, User.nextStarLevel); // next_arena_stars is absent
    }

    [Fact]
    public void ChatTextMessageEncodedByTheGameIsReadBackByTheFactory()
    {
        User.id = 42;
        User.name = "Pelé \"O Rei\"";
        // Quotes, a newline, a backslash and braces all need escaping in JSON. The round trip
        // checks that EncodeTextMessage escapes them and that the parser restores them.
        string text = "Hola, \"equipo\"\n¡vamos! \\o/ {}[]";
        // Current Unix time in seconds, giving a ±5 s window for the message's stamp.
        int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

        ClanMessage message = ClanMessageFactory.BuildChatMessage(JSON.Parse(ClanMessageFactory.EncodeTextMessage("7", text)));

        Assert.Equal(text, Assert.IsType<ClanTextMessage>(message).GetMessage());
        Assert.Equal(7, message.messageId);
        Assert.Equal(42, message.userID);
        Assert.Equal(User.name, message.userName);
        Assert.InRange(message.time, now - 5, now + 5);
        Assert.Equal("", message.userFBID);
    }
}
