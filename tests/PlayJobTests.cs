/*
 * Drives the host as a separate process with scripted commands and checks the printed screens and
 * the saved progress for play, help, the mail box, settlement and the rating prompt. Each test
 * builds a HostRun, sometimes seeding progress as cache JSON, runs one semicolon-separated script,
 * and splits the output on "> screen". After the split, index n holds what the nth screen command
 * printed and index 0 holds everything printed before it. Frags and host.Cache read the prefs file
 * after the run has ended, so they see only what the host saved.
 */
using System.Linq;
using Xunit;

/// <summary>Play, help, mail box, settlement, rate us.</summary>
public class PlayJobTests
{
    /// <summary>
    /// Four drags that finish level 1: after the first drag three boxes are left, and after the
    /// other three none are. The settlement tests reuse the same drags to reach settlement on their
    /// seeded levels.
    /// </summary>
    const string Play = "drag 384 0;drag 384 0;drag 0 384;drag -384 0;";

    /// <summary>
    /// UNITY_OFFLINE is set only in the child's environment. Offline tests never click through
    /// AdsPanel, while the other tests click its completed and closed buttons.
    /// </summary>
    static HostRun Offline(string cache = null)
    {
        var host = new HostRun(cache);
        host.Env["UNITY_OFFLINE"] = "1";
        return host;
    }

    /// <summary>
    /// SaveFragment is a flat int array that the tests compare as an id followed by a count. For
    /// example, collecting one fragment of 1001 gives {1001, 1}.
    /// </summary>
    static int[] Frags(HostRun host) => host.Cache.GetProperty("SaveFragment").EnumerateArray().Select(e => e.GetInt32()).ToArray();

    [Fact]
    public void EachBoxGoesWithMarksAndTheFirstNewbieFinishCollectsOneFragmentIntoTheHandbook()
    {
        var host = Offline();
        // Screens are taken after the first drag, after the remaining three, and 2 seconds after
        // collecting the first drop.
        var s = host.Run("drag 384 0;screen;drag 384 0;drag 0 384;drag -384 0;screen;click SettlePanel/firstDropInfo/firstRewardBtn;wait 2;screen").Split("> screen");
        Assert.Contains("level 1 Start: ball (2.0, 0.0, 0.0), boxes left 3: (4.0, 0.0, 0.0) (4.0, 0.0, 2.0) (2.0, 0.0, 2.0), marks 8", s[1]);
        // The help button is not shown yet during this first play.
        Assert.DoesNotContain("helpBtn", s[1]);
        Assert.Contains("level 1 Finished: ball (2.9, 0.0, 2.0), boxes left 0, marks 27", s[2]);
        Assert.Contains("firstDropInfo/firstRewardBtn: [] (button)", s[2]);
        // Collecting the drop opens the handbook without its back button and closes settlement.
        Assert.Contains("== HandBookPanel", s[3]);
        Assert.DoesNotContain("  backBtn", s[3]);
        Assert.DoesNotContain("== SettlePanel", s[3]);
        Assert.Equal(new[] { 1001, 1 }, Frags(host));
    }

    [Fact]
    public void FiveSecondsAfterHelpWithOneBoxLeftTheSkipButtonFinishesTheLevel()
    {
        // The help balls paint one of the two boxes (seed 1); the tip effect goes on the last one.
        var s = Offline().Run("drag 384 0;drag 384 0;click GamePanel/helpBtn;wait 4.5;screen;wait 1;screen;click GamePanel/skipBtn;screen").Split("> screen");
        // At 4.5 s neither the skip button nor the tip effect is up. One second later both are, so
        // they appear between 4.5 and 5.5 seconds after help.
        Assert.Contains("boxes left 1:", s[1]);
        Assert.DoesNotContain("skipBtn", s[1]);
        Assert.DoesNotContain("eff_Tips", s[1]);
        Assert.Contains("  skipBtn: [] (button)", s[2]);
        Assert.Contains(")+eff_Tips", s[2]);
        Assert.Contains("== SettlePanel", s[3]);
        Assert.Contains("level 1 Finished", s[3]);
    }

    [Fact]
    public void TheMailBoxButtonComesAfterThreeSecondsAndTheOpenedBoxAddsItsFragmentAndCloses()
    {
        // This run is not offline, so opening the box goes through AdsPanel. The save starts with
        // one fragment of 1001 and ends with two, because the box drops only a fragment that has
        // already been started.
        var host = new HostRun("{\"CurrLevel\":2,\"ArchLevels\":[1],\"SaveFragment\":[1001,1]}");
        var s = host.Run("wait 2.8;screen;wait 0.4;screen;click GamePanel/boxBtn;click BoxPanel/boxInfo/boxBtn;"
            + "click AdsPanel/completedBtn;click AdsPanel/closedBtn;screen;wait 4;screen").Split("> screen");
        // The box button is absent at 2.8 s and present at 3.2 s.
        Assert.DoesNotContain("boxBtn", s[1]);
        Assert.Contains("  boxBtn: [] (button)", s[2]);
        Assert.Contains("== BoxPanel", s[3]);
        Assert.DoesNotContain("boxBtn", s[3]);
        // Four seconds after the ad closes, BoxPanel has closed itself.
        Assert.DoesNotContain("== BoxPanel", s[4]);
        Assert.Equal(new[] { 1001, 2 }, Frags(host));
    }

    [Fact]
    public void AFirstDropIsDoubledFreeOnceOnADoubleLevel()
    {
        // Level 6 is current with levels 1 to 5 archived. The double button reads Free, and using
        // it moves on to level 7 with two fragments of 1002 and sets IsFreeDoubled.
        var host = Offline("{\"CurrLevel\":6,\"ArchLevels\":[1,2,3,4,5]}");
        var s = host.Run(Play + "screen;click SettlePanel/firstDropInfo/firstDoubleBtn;wait 2;screen").Split("> screen");
        Assert.Contains("firstDropInfo/firstDoubleBtn/label: \"Free\"", s[1]);
        Assert.DoesNotContain("firstRewardBtn", s[1]);
        Assert.Contains("progInfo/currLv: \"7\"", s[2]);
        Assert.Equal(new[] { 1002, 2 }, Frags(host));
        Assert.True(host.Cache.GetProperty("IsFreeDoubled").GetBoolean());
    }

    [Fact]
    public void AReplayedLevelDropsAStartedFragmentTakenThroughTheAd()
    {
        // Level 1 is replayed from the handbook's first cell while the current level stays 4. The
        // drop is taken through the ad, which is why this run is online.
        var host = new HostRun("{\"CurrLevel\":4,\"ArchLevels\":[1,2,3],\"SaveFragment\":[1001,1],\"IsFreeReceived\":true}");
        var s = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#0;click HandBookPanel/table/content/#0/lvInfo;click ReplayPanel/replayBtn;"
            + Play + "screen;click SettlePanel/dropInfo/rewardInfo/rewardBtn;click AdsPanel/completedBtn;click AdsPanel/closedBtn;wait 2.5;screen").Split("> screen");
        // The text "1/3" counts the one fragment held against the three that merge into a hidden
        // level.
        Assert.Contains("dropInfo/fragBg/fragNum: \"1/3\"", s[1]);
        Assert.Contains("dropInfo/skipBtn/skipTxt: \"No thanks\"", s[1]);
        Assert.Contains("progInfo/currLv: \"4\"", s[2]);
        Assert.Equal(new[] { 1001, 2 }, Frags(host));
        // The replayed level 1 is recorded in RepeatLevels, which makes a further replay drop
        // nothing.
        Assert.Equal(1, host.Cache.GetProperty("RepeatLevels")[0].GetInt32());
    }

    [Fact]
    public void NoDropOkOpensTheNextLevelAndTheFirstReachOfLevelThreeAsksForARating()
    {
        var host = Offline("{\"CurrLevel\":2,\"ArchLevels\":[1]}");
        // Finishing level 2 with no drop shows finishedBtn. Clicking it opens level 3 and the
        // rating panel, and the panel's button opens the store page and closes the panel.
        var output = host.Run(Play + "screen;click SettlePanel/finishedInfo/finishedBtn;screen;click RateusPanel/rateusBtn;screen");
        var s = output.Split("> screen");
        Assert.Contains("finishedInfo/finishedBtn: [] (button)", s[1]);
        Assert.DoesNotContain("== RateusPanel", s[1]);
        Assert.Contains("progInfo/currLv: \"3\"", s[2]);
        Assert.Contains("== RateusPanel", s[2]);
        Assert.DoesNotContain("== RateusPanel", s[3]);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game", output);
        // The score report is printed during play, before the first screen command.
        Assert.Contains("GameCenter: ReportScore Score 2", s[0]);
    }
}
