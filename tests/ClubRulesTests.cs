/*
 * Checks club-side rules directly in a fresh TestWorld, with no host. ClanMessageFactory turns a
 * chat JSON into one message class per type, and ClanChatManager replaces a message that reuses an
 * id. ClanCreateManager opens the resources popup when cash falls short of the club price.
 * GameRecorder logs events with the wait before each, and ReplayManager reorders them on reading.
 */
using System.Globalization;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The rules the club jobs rest on: chat messages by type, the create form's cash check, the replay log.</summary>
public class ClubRulesTests
{
    /// <summary>
    /// Every message shares user 7, time 100 and facebookID 0; each call appends the message id,
    /// the type and that type's own fields.
    /// </summary>
    static ClanMessage Build(string fields)
    {
        return ClanMessageFactory.BuildChatMessage(JSON.Parse("{\"userID\":\"7\",\"userName\":\"Bob\",\"time\":\"100\",\"facebookID\":\"0\"," + fields + "}"));
    }

    [Fact]
    public void TheFactoryBuildsOneMessageClassPerTypeAndTheChatKeepsOneCopyOfAnId()
    {
        TestWorld.Fresh();
        // DeleteAllMessages empties the static message list, so earlier tests leave nothing in it.
        ClanChatManager.DeleteAllMessages();
        Assert.Equal("hi", ((ClanTextMessage)Build("\"id_message\":\"1\",\"type\":\"Text\",\"message\":\"hi\"")).GetMessage());
        ClanCardRequest request = (ClanCardRequest)Build("\"id_message\":\"2\",\"type\":\"Request\",\"idCard\":\"5\",\"received\":\"1\",\"max_amount\":\"10\",\"can_donate\":\"true\"");
        Assert.True(request.idCard == 5 && request.receivedAmount == 1 && request.maxAmount == 10 && request.canDonate);
        Assert.Equal(7, ((ClanJoinRequest)Build("\"id_message\":\"3\",\"type\":\"JoinRequest\"")).GetUserID());
        Assert.Equal("Bob", ((ClanJoinMessage)Build("\"id_message\":\"4\",\"type\":\"JoinMessage\"")).userName);
        // The leave message's time reads 0 even though the shared JSON carries 100.
        Assert.Equal(0, ((ClanLeaveMessage)Build("\"id_message\":\"5\",\"type\":\"leavemessage\"")).time);   // the type in any case
        ClanReplayMessage replay = (ClanReplayMessage)Build("\"id_message\":\"6\",\"type\":\"ReplayMessage\",\"id\":\"3\",\"division\":\"9\",\"views\":\"2\"");
        Assert.True(replay.messageId == 6 && replay.idReplay == 3 && replay.views == 2);
        // A match request's stars read 999 even though the JSON has no stars field.
        Assert.Equal(999, ((ClanMatchMessage)Build("\"id_message\":\"7\",\"type\":\"MatchRequest\"")).stars);
        // A DeleteMessage builds no message object, so the factory returns null.
        Assert.Null(Build("\"id_message\":\"8\",\"type\":\"DeleteMessage\",\"type_to_delete\":\"Text\""));

        // Adding a second message with id 1 replaces the first, so one message remains and it
        // holds the later text.
        ClanChatManager.AddMessage(Build("\"id_message\":\"1\",\"type\":\"Text\",\"message\":\"hi\""));
        ClanChatManager.AddMessage(Build("\"id_message\":\"1\",\"type\":\"Text\",\"message\":\"edited\""));
        Assert.Equal("edited", ((ClanTextMessage)Assert.Single(ClanChatManager.messageList)).GetMessage());
    }

    [Fact]
    public void CreatingAClubWithTooLittleCashOpensTheResourcesPopUpInstead()
    {
        TestWorld.Fresh();
        GameObject go = new GameObject("CreateSection");
        // The object is made inactive before AddComponent, so Unity holds back the form's Awake
        // while its fields are still unset.
        go.SetActive(false);
        ClanCreateManager form = go.AddComponent<ClanCreateManager>();
        form.resourcesPopUp = new GameObject("ResourcesPopUp");
        form.resourcesPopUp.SetActive(false);
        // 499 cash is one short of the 500 price, the smallest possible shortfall.
        Config.createClubPrice = 500;
        User.cash = 499;
        form.CreateClanButton();
        Assert.True(form.resourcesPopUp.activeSelf);
    }

    [Fact]
    public void TheLogKeepsEachEventWithTheWaitBeforeItAndTheReplayReadsASkillBackAfterItsCard()
    {
        TestWorld.Fresh();
        new GameObject("Collection").AddComponent<CollectionManager>();
        GameRecorder recorder = new GameObject("GameRecorder").AddComponent<GameRecorder>();
        // Each Send call appends to the recorder's eventList and records the time since the
        // previous event in waitList, so the first wait is "0".
        GameRecorder.SendDrawCardEv(new CardData { id = 42, isPlayer = true });
        StandInEngine.Run(2f);
        GameRecorder.SendSkillPlayedEv(4, 2);   // the skill's target was chosen before its card landed
        GameRecorder.SendTokenCardPlayedEv(new CardData { id = 4 }, null, null);
        GameRecorder.SendTurnEndedEv();
        Assert.Equal(new[] { "1,10,1,42", "-1,9,4,2", "-1,1,4,0", "-1,6" }, recorder.eventList);
        Assert.Equal("0", recorder.waitList[0]);
        // Precision 1 compares to one decimal place, so the recorded wait only has to parse close
        // to 2.
        Assert.Equal(2f, float.Parse(recorder.waitList[1], CultureInfo.InvariantCulture), 1);

        ReplayManager replay = new GameObject("ReplayManager").AddComponent<ReplayManager>();
        // BuildEventList is private, so reflection calls it with the events joined by semicolons.
        typeof(ReplayManager).GetMethod("BuildEventList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(replay, new object[] { string.Join(";", recorder.eventList) });
        // The skill event, logged before the token card, is read back after it: the second and
        // third entries swap.
        Assert.Equal(new[] { "1,10,1,42", "-1,1,4,0", "-1,9,4,2", "-1,6" }, replay.eventList);
    }
}
