/*
 * These tests launch the game through HostRun and check where it lands. A new device reaches
 * Tutorial with a nonzero User.id, and once tutorial_started is set, Home with 100 coins and
 * division 9. A server at an unreachable address leaves it in Loading with the Service unavailable
 * overlay.
 */
using Xunit;

/// <summary>The program starts, registers a new device, and brings a returning player Home.</summary>
public class StartTests
{
    [Fact]
    public void FirstLaunchRegistersAndOpensTheTutorialThenTheNextLaunchReachesHome()
    {
        GameServerStandIn.GameServer server = HostRun.NewServer();
        HostRun device = new HostRun(server);

        string first = device.Run("wait 5", "scene", "show User.id");
        Assert.Contains("scene Tutorial", first);
        Assert.DoesNotContain("User.id = 0", first);

        device.SetPref("tutorial_started", 1);
        string second = device.Run("wait 5", "scene", "show User.coins", "show User.userDivision");
        Assert.Contains("scene Home", second);
        Assert.Contains("User.coins = 100", second);
        Assert.Contains("User.userDivision = 9", second);
        Assert.DoesNotContain("\nException:", second);
        server.Stop();
    }

    [Fact]
    public void AServerThatCannotBeReachedShowsServiceUnavailable()
    {
        // Loopback port 1 serves as the unreachable server, and no GameServer is started here, so
        // none is stopped.
        string output = new HostRun("http://127.0.0.1:1/").Run("wait 3", "show UIOverlayPRINOTRA.message.text", "scene");
        Assert.Contains("UIOverlayPRINOTRA.message.text = Service unavailable", output);
        Assert.Contains("scene Loading", output);
    }
}
