/*
 * These checks show that IsCorrectStatus accepts Ok and OkWithMessage but rejects SessionLost,
 * ErrorBuyPack and ErrorWithCustomMessage, so such answers count as failures even when they carry
 * a message.
 */
using Xunit;

/// <summary>The rules that every server answer goes through.</summary>
public class ServicesRulesTests
{
    [Fact]
    public void OnlyOkAndOkWithMessageAreSuccess()
    {
        Assert.True(Services.IsCorrectStatus((int)Services.StatusCode.Ok));
        Assert.True(Services.IsCorrectStatus((int)Services.StatusCode.OkWithMessage));
        Assert.False(Services.IsCorrectStatus((int)Services.StatusCode.SessionLost));
        Assert.False(Services.IsCorrectStatus((int)Services.StatusCode.ErrorBuyPack));
        Assert.False(Services.IsCorrectStatus((int)Services.StatusCode.ErrorWithCustomMessage));
    }
}
