using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The guided tutorial match, from a new device's first launch to Home.</summary>
public class TutorialTests
{
    [Fact]
    public void ANewPlayerFollowsTheTutorialToAStoredResultAndHomeAndThenStartsAtHome()
    {
        // Free play after the last sequence: a card's info, an attack, the keeper, a magic, a card, then the turn ends.
        string[] turn = { "hold MagicSlot1 1", "drag UserToken1 RivalToken1", "drag UserToken2 RivalKeeper", "drag MagicSlot1 UserToken1",
            "drag CardSlot1 UserCell", "wait 1", "press EndTurnButton", "wait 12" };
        GameServerStandIn.GameServer server = HostRun.NewServer();
        HostRun device = new HostRun(server);
        string output = device.Run(new[] { "wait 5", "show UIOverlayPRINOTRA.message.text", "press AcceptButton", "wait 3",
                "show UIOverlayPRINOTRA.message.text", "call GameManager.EndTurn", "show GameManager.turn", "drag CardSlot1 UserCell", "wait 6",
                "show UIOverlayPRINOTRA.message.text", "press EndTurnButton", "wait 12", "show UIOverlayPRINOTRA.message.text",
                "press AcceptButton", "wait 2" }
            .Concat(Enumerable.Repeat(turn, 6).SelectMany(t => t))
            .Concat(new[] { "show FinalScreenManager.scoreText.text", "call EndAnimButtonController.goHome", "wait 3", "scene", "show User.cash" })
            .ToArray());
        string next = device.Run("wait 5", "scene", "show User.cash");
        server.Stop();
        // The steps in order; ending the turn before the EndTurn step leaves it the player's (turn 1).
        Assert.Matches("text = Hey!.*\n(.*\n)*.*text = Drag a card.*\n(.*\n)*GameManager.turn = 1\n(.*\n)*.*text = Awesome. Now you can end the turn.\n"
            + "(.*\n)*.*text = When two players fight", output);
        Match score = Regex.Match(output, @"scoreText.text = (\d+)-(\d+)");
        int user = int.Parse(score.Groups[1].Value), rival = int.Parse(score.Groups[2].Value);
        string cash = "User.cash = " + (user > rival ? 1010 : user == rival ? 1005 : 1000);   // what the stored result paid
        Assert.Matches("scene Home\n(.*\n)*" + cash, output);
        Assert.Equal("1", device.Pref("tutorial_started"));
        Assert.Matches("scene Home\n(.*\n)*" + cash, next);
        Assert.DoesNotContain("\nException:", output);
    }
}
