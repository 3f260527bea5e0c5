/*
 * Plays rewarded-ad, free-help and banner flows through HostRun scripts of semicolon-separated
 * commands, then splits the printed output on "> screen" so that index 1 is the first screen dump
 * and each later index the next one. Results are read from the saved cache JSON and from lines the
 * SDK prints. AdsSdkTests instead calls AdsManager directly in this process after Game.Fresh and
 * captures the console.
 */
using System.Linq;
using Xunit;

/// <summary>Rewarded ads through the SDK's test mode, the loading panel, free buttons, offline.</summary>
public class AdsJobTests
{
    /// <summary>
    /// HomeJobTests shows "1/3" for [1001,1], so [1001,2] leaves this fragment one short of
    /// complete.
    /// </summary>
    const string OneShort = "{\"CurrLevel\":3,\"ArchLevels\":[1,2],\"SaveFragment\":[1001,2]}";
    /// <summary>
    /// Goes home, opens the first theme's handbook and presses the get button on cell #5's
    /// fragment, which opens the ad.
    /// </summary>
    const string Get = "click GamePanel/homeBtn;click HomePanel/pageView/content/#0;click HandBookPanel/table/content/#5/lvInfo/fragInfo/fragGetBtn;";

    /// <summary>
    /// A failed report after a completed play still rewards, so only the completed step decides the
    /// outcome.
    /// </summary>
    [Theory]
    [InlineData("click AdsPanel/closedBtn", false)]
    [InlineData("click AdsPanel/faildBtn", false)]
    [InlineData("click AdsPanel/completedBtn;click AdsPanel/failedNoCallbackBtn", true)]
    public void ARewardedAdRewardsOnlyACompletedPlay(string ad, bool rewarded)
    {
        var host = new HostRun(OneShort);
        var output = host.Run(Get + "screen;" + ad + ";screen");
        // s[1] is taken while the ad is up, s[2] after its outcome; both panels must be gone by
        // then.
        var s = output.Split("> screen");
        Assert.Contains("== LoadingPanel", s[1]);
        Assert.Contains("== AdsPanel", s[1]);
        Assert.DoesNotContain("== AdsPanel", s[2]);
        Assert.DoesNotContain("== LoadingPanel", s[2]);
        // A reward shows up as at least one entry in UnlockedLevels.
        Assert.Equal(rewarded, host.Cache.GetProperty("UnlockedLevels").EnumerateArray().Any());
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void AnAdFailedWithoutCallbackLeavesTheLoadingPanelWhoseCloseButtonReportsClosed()
    {
        var host = new HostRun(OneShort);
        // The loading panel has no close button at first and shows one after the 5.5 second wait.
        var output = host.Run(Get + "click AdsPanel/failedNoCallbackBtn;screen;wait 5.5;screen;click LoadingPanel/closeBtn;screen");
        var s = output.Split("> screen");
        Assert.DoesNotContain("== AdsPanel", s[1]);
        Assert.Contains("== LoadingPanel", s[1]);
        Assert.DoesNotContain("closeBtn", s[1].Substring(s[1].IndexOf("== LoadingPanel")));
        Assert.Contains("  closeBtn: [] (button)", s[2].Substring(s[2].IndexOf("== LoadingPanel")));
        Assert.DoesNotContain("== LoadingPanel", s[3]);
        // Closing the loading panel reports the ad as closed with adSite "hidden", and nothing is
        // unlocked.
        Assert.Contains("onAdClosed: {\"adSite\":\"hidden\"}", output);
        Assert.Empty(host.Cache.GetProperty("UnlockedLevels").EnumerateArray());
    }

    [Fact]
    public void OfflineNoAdIsShownAndNothingIsGiven()
    {
        var host = new HostRun(OneShort);
        // Set before Run, so the host starts offline.
        host.Env["UNITY_OFFLINE"] = "1";
        var screen = HostRun.LastScreen(host.Run(Get + "screen"));
        Assert.DoesNotContain("== AdsPanel", screen);
        Assert.DoesNotContain("== LoadingPanel", screen);
        Assert.Empty(host.Cache.GetProperty("UnlockedLevels").EnumerateArray());
    }

    [Fact]
    public void TheFreeHelpGivesHelpBallsWithoutAnAdAndReachesTheSdkLog()
    {
        var host = new HostRun();
        // After two drags the help button reads "Free" and two boxes are left; pressing it changes
        // that count without any ad panel.
        var output = host.Run("drag 384 0;drag 384 0;screen;click GamePanel/helpBtn;wait 0.2;screen");
        var s = output.Split("> screen");
        Assert.Contains("helpBtn/label: \"Free\"", s[1]);
        Assert.DoesNotContain("== AdsPanel", s[2]);
        Assert.Contains("GGame: logEvent 1 FreeHelpClicked", output);
        Assert.True(host.Cache.GetProperty("IsFreeHelped").GetBoolean());
        Assert.Contains("boxes left 2", s[1]);
        Assert.DoesNotContain("boxes left 2", s[2]);
    }

    [Fact]
    public void TheBannerShowsWhileTheGameRunsAndHidesWhenItIsLeft()
    {
        var host = new HostRun("{\"CurrLevel\":2,\"ArchLevels\":[1]}");
        // After 1.1 seconds in the game the banner shows; it hides on the home screen, where the
        // back button cannot be clicked, and returns once a level is opened from the handbook.
        var output = host.Run("wait 1.1;screen;click GamePanel/homeBtn;screen;click HomePanel/backBtn;"
            + "click HomePanel/pageView/content/#0;click HandBookPanel/table/content/#1/lvInfo;screen");
        var s = output.Split("> screen");
        Assert.Contains("not clickable: HomePanel/backBtn", output);
        Assert.Contains("== BannerPanel", s[1]);
        Assert.DoesNotContain("== BannerPanel", s[2]);
        Assert.Contains("== BannerPanel", s[3]);
    }
}

/// <summary>The SDK calls the game makes outside any button.</summary>
[Collection("game")]
public class AdsSdkTests
{
    [Fact]
    public void VibrateAndTheDeviceIdReachTheSdk()
    {
        // Calling Fresh also runs Game's static constructor, which starts the game once per
        // process.
        Game.Fresh();
        var printed = new System.IO.StringWriter();
        var console = System.Console.Out;
        // The console is swapped so SDK lines can be read, and restored in finally so later tests
        // print normally.
        System.Console.SetOut(printed);
        try
        {
            AdsManager.CallSystemVibrate();
            var id = AdsManager.OpenUuid();
            Assert.NotEmpty(id);
            // A second call must give back the same device id.
            Assert.Equal(id, AdsManager.OpenUuid());
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Contains("GGame: runShake", printed.ToString());
    }
}
