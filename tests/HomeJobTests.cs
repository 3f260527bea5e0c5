/*
 * Walks the home screen, handbook, achievements, gift box and VIP panels through HostRun scripts,
 * mostly with UNITY_OFFLINE set so no ad step appears. Each test splits the output on "> screen"
 * and looks for exact dump lines, where a child under a panel header is indented two spaces and
 * list cells are named "#n" by position. Progress comes from the JSON given to HostRun and is
 * checked afterwards in host.Cache.
 */
using System.Linq;
using Xunit;

/// <summary>Home, handbook, achievements, replay, tips.</summary>
public class HomeJobTests
{
    /// <summary>
    /// Two spaces mark a line under the HomePanel header in a screen dump.
    /// </summary>
    const string Cards = "  pageView/content/";

    [Fact]
    public void HomeShowsACardPerThemeTiltsThemByDistanceAndPagesWithADragOnHomeOnly()
    {
        var host = new HostRun("{\"CurrLevel\":2,\"ArchLevels\":[1]}");
        host.Env["UNITY_OFFLINE"] = "1";
        // The drag on the achievements panel must not page home, so s[1] still centres card #0;
        // the drag on home centres #1 for s[2]; clicking locked #1 opens nothing (s[3]) and
        // clicking #0 opens the Fruits handbook (s[4]).
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/achBtn;drag -300 0;click AchievePanel/backBtn;wait 0.1;screen;drag -300 0;wait 0.1;screen;click HomePanel/pageView/content/#1;screen;click HomePanel/pageView/content/#0;screen");
        var screens = output.Split("> screen");
        Assert.Contains(Cards + "#0/card/title: \"Fruits\"", screens[1]);
        // ArchLevels [1] gives one of the theme's 20 levels done.
        Assert.Contains(Cards + "#0/card/proInfo/proNum: \"1/20\"", screens[1]);
        Assert.Contains(Cards + "#1/card/bg: [UI/card_h]", screens[1]);
        // Theme 2 stays locked until 8 Fruits levels are done, as DataRuleTests also shows with
        // level 16.
        Assert.Contains(Cards + "#1/card/unlockDesc: \"Finish 8 levels of Fruits to unlock\"", screens[1]);
        Assert.Contains(Cards + "#2/card/payInfo/payPrice: \"$2.99\"", screens[1]);
        // The centred card's line ends right after the component name, with no rot or scale; a
        // card one place away shows rot 3.08 and scale 0.975, its sign set by which side it is on.
        Assert.Contains(Cards + "#0/card: <HomeCellControl>\n", screens[1]);
        Assert.Contains(Cards + "#1/card: <HomeCellControl> rot -3.08 scale 0.975", screens[1]);
        Assert.Contains(Cards + "#0/card: <HomeCellControl> rot 3.08 scale 0.975", screens[2]);
        Assert.Contains(Cards + "#1/card: <HomeCellControl>\n", screens[2]);
        Assert.DoesNotContain("== HandBookPanel", screens[3]);
        Assert.Contains("== HandBookPanel", screens[4]);
        Assert.Contains("  title: \"Fruits\"", screens[4]);
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void TheHandbookListsTheThemesLevelsWithAnUnboughtPayGroupAsOneCard()
    {
        var host = new HostRun("{\"CurrLevel\":3,\"ArchLevels\":[1,2],\"SaveFragment\":[1001,1]}");
        host.Env["UNITY_OFFLINE"] = "1";
        // Clicking #12 checks that no such cell exists.
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#0;screen;click HandBookPanel/table/content/#12");
        var s = output.Split("> screen");
        const string cell = "  table/content/";
        Assert.Contains(cell + "#0/lvInfo/title: \"Apple\"", s[1]);
        // With CurrLevel 3, cell #2 carries the choosed marker.
        Assert.Contains(cell + "#2/lvInfo/choosed: []", s[1]);
        Assert.Contains(cell + "#3/lvInfo/icon: [UI/hb_wenhao_1]", s[1]);
        // SaveFragment [1001,1] shows as 1 of the 3 fragments.
        Assert.Contains(cell + "#5/lvInfo/fragInfo/fragNum: \"1/3\"", s[1]);
        // The unbought pack fills cell #11 alone, so #12 is absent and the list resumes by #14.
        Assert.Contains(cell + "#11/payInfo/payTitle: \"Fruit Pack\"", s[1]);
        Assert.DoesNotContain(cell + "#12/", s[1]);
        Assert.Contains("not clickable: HandBookPanel/table/content/#12", s[1]);
        Assert.Contains(cell + "#14/lvInfo/title: \"Kite\"", s[1]);
        // ArchLevels [1,2] gives 2 of 20.
        Assert.Contains("  themeNum: \"2/20\"", s[1]);
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void AHiddenLevelOneFragmentShortIsCompletedThroughAnAdAndThenPlays()
    {
        var host = new HostRun("{\"CurrLevel\":3,\"ArchLevels\":[1,2],\"SaveFragment\":[1001,2]}");
        const string get = "HandBookPanel/table/content/#5/lvInfo/fragInfo/fragGetBtn";
        // Completing the ad then closing it turns cell #5's get button into a play button, which
        // starts hidden level 101.
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#0;click " + get
            + ";screen;click AdsPanel/completedBtn;click AdsPanel/closedBtn;screen;click HandBookPanel/table/content/#5/lvInfo/fragInfo/fragPlayBtn;screen");
        var s = output.Split("> screen");
        Assert.Contains("== AdsPanel", s[1]);
        Assert.Contains("#5/lvInfo/fragInfo/fragPlayBtn", s[2]);
        Assert.Contains("level 101 Start", s[3]);
        Assert.Contains(101, host.Cache.GetProperty("UnlockedLevels").EnumerateArray().Select(e => e.GetInt32()));
    }

    [Fact]
    public void FromTheGameTheHandbookOpensWithABackButtonThatReturnsToTheGame()
    {
        var host = new HostRun("{\"CurrLevel\":3,\"ArchLevels\":[1,2]}");
        host.Env["UNITY_OFFLINE"] = "1";
        // Opening a level from the handbook and pressing home in the game returns straight to the
        // handbook, now with a back button and no settings button, skipping HomePanel.
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#0;click HandBookPanel/table/content/#2/lvInfo;"
            + "click GamePanel/homeBtn;screen;click HandBookPanel/backBtn;screen");
        var s = output.Split("> screen");
        var book = s[1].Substring(s[1].IndexOf("== HandBookPanel"));
        Assert.Contains("  backBtn: [] (button)", book);
        Assert.DoesNotContain("  setBtn:", book);
        Assert.DoesNotContain("== HomePanel", s[1]);
        // The newline makes this match the GamePanel header line exactly.
        Assert.Contains("== GamePanel\n", s[2]);
        Assert.DoesNotContain("== HandBookPanel", s[2]);
    }

    [Fact]
    public void AchievementsShowTheTrophyProgressAndClaimableFirstAndClaimingAddsPoints()
    {
        var host = new HostRun("{\"CurrLevel\":3,\"ArchLevels\":[1,2]}");
        host.Env["UNITY_OFFLINE"] = "1";
        // The new-achievement dot shows on home and is gone once the panel is opened; claiming the
        // first reward moves points from 0/10 to 10/30 and the title to Silver, and tapping a slot
        // icon opens the tips panel.
        var output = host.Run("click GamePanel/homeBtn;screen;click HomePanel/achBtn;screen;click AchievePanel/tableView/content/#0/rewardBtn;wait 0.5;screen;"
            + "click AchievePanel/tableView/content/#0/itemInfo/slot1/icon;screen");
        var s = output.Split("> screen");
        Assert.Contains("achBtn/achNew: []", s[1]);
        Assert.DoesNotContain("achBtn/achNew", s[2]);
        Assert.Contains("  ptsTxt: \"0/10\"", s[2]);
        Assert.Contains("tableView/content/#0/info: \"First Steps\"", s[2]);
        Assert.Contains("  ptsTxt: \"10/30\"", s[3]);
        Assert.Contains("  title: \"Silver\"", s[3]);
        Assert.Contains(1, host.Cache.GetProperty("Achievements").EnumerateArray().Select(e => e.GetInt32()));
        Assert.Contains("== TipsPanel", s[4]);
    }

    [Fact]
    public void TheOfflineBoxOpensThroughAnAdThenCountsDownAndTheVipDotShowsOnce()
    {
        var host = new HostRun("{\"CurrLevel\":2,\"ArchLevels\":[1],\"SaveFragment\":[1001,1]}");
        // The box is opened through a completed ad, then after 4 seconds home shows the countdown,
        // a second press reports no box, and the VIP dot is gone after the no-ads panel is opened
        // once.
        var output = host.Run("click GamePanel/homeBtn;screen;click HomePanel/boxBtn;click BoxPanel/boxInfo/boxBtn;click AdsPanel/completedBtn;click AdsPanel/closedBtn;"
            + "wait 4;screen;click HomePanel/boxBtn;screen;click HomePanel/vipBtn;click NoAdsPanel/closeBtn;screen");
        var s = output.Split("> screen");
        Assert.DoesNotContain("boxTimer", s[1]);
        Assert.Contains("vipBtn/vipNew: []", s[1]);
        Assert.DoesNotContain("== BoxPanel", s[2]);
        // Either text is accepted because the countdown may already have ticked below 30:00 by the
        // time of the dump.
        Assert.Matches("boxBtn/timerBg/boxTimer: \"(30:00|29:[0-5][0-9])\"", s[2]);
        Assert.Contains("root/content: \"No gift box now. Come back later!\"", s[3]);
        Assert.DoesNotContain("vipNew", s[4]);
        // The fragment count goes from the saved 1 to 2, and one box opening time is stored.
        Assert.Equal(2, host.Cache.GetProperty("Fragments").GetProperty("1001").GetInt32());
        Assert.Equal(1, host.Cache.GetProperty("LastBoxTime").GetArrayLength());
    }
}
