/*
 * Starts the host as a separate process to check a fresh start, saving and loading, the device
 * language and the app row. Each test reads the printed screens and the prefs file in the run's
 * own data folder.
 */
using System.IO;
using Xunit;

/// <summary>The game starts, saves and loads, speaks the device language, knows its app.</summary>
public class StartTests
{
    [Fact]
    public void FreshStartShowsLevelOneWithTheNewbieHandOnAWideScreen()
    {
        var host = new HostRun();
        // On a 1080x2400 screen the host raises orthographicSize from 5 to 6.25 and logs the
        // change.
        var output = host.Run("screen", "--screen 1080x2400");
        Assert.Contains("orthographicSize 5 -> 6.25", output);
        var screen = HostRun.LastScreen(output);
        Assert.Contains("levelText: \"Apple\"", screen);
        Assert.Contains("progInfo/currLv: \"1\"", screen);
        Assert.Contains("progInfo/nextLv: \"2\"", screen);
        Assert.Contains("newbieHand: <NewbieHandAnimate>", screen);
        Assert.DoesNotContain("homeBtn", screen);
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void ProgressIsSavedAndLoadedAndAnUnreadableSaveStartsFresh()
    {
        var host = new HostRun();
        // These drags finish level 1. The second run reuses the same folder, so it starts from the
        // saved progress.
        host.Run("drag 384 0;drag 384 0;drag 0 384;drag -384 0;wait 1");
        Assert.Equal(1, host.Cache.GetProperty("ArchLevels")[0].GetInt32());

        var screen = HostRun.LastScreen(host.Run("screen"));
        Assert.Contains("progInfo/currLv: \"2\"", screen);
        Assert.Contains("homeBtn: [] (button)", screen);

        // An unparseable cache value makes the host start at level 1 and save progress with an
        // empty ArchLevels.
        File.WriteAllText(host.PrefsFile, "{\"Cache_1.2\":\"{not json\"}");
        var output = host.Run("screen");
        Assert.Contains("progInfo/currLv: \"1\"", HostRun.LastScreen(output));
        Assert.Equal(0, host.Cache.GetProperty("ArchLevels").GetArrayLength());
    }

    [Theory]
    [InlineData("fr_FR.UTF-8", "levelText: \"Pomme\"")]
    [InlineData("de_DE.UTF-8", "levelText: \"Apple\"")]
    public void TheProcessCulturePicksTheDictionaryOrFallsBackToEnglish(string culture, string expected)
    {
        var host = new HostRun();
        // LC_ALL sets the child's culture: French has its own dictionary, while German falls back
        // to English.
        host.Env["LC_ALL"] = culture;
        Assert.Contains(expected, HostRun.LastScreen(host.Run("screen")));
    }

    [Fact]
    public void AppReadsItsRowOfThePlatformTable()
    {
        // The empty script still ends with quit. The bundle argument selects the row that the host
        // reports.
        Assert.Contains("App: 2 noads: False", new HostRun().Run("", "--bundle com.example.other"));
    }
}
