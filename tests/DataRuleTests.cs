/*
 * Checks data rules in this process within the shared "game" collection: ConfigReader turning
 * header and value strings into a row of typed cells, reading a CSV file from Resources.Root,
 * theme and level lookups that depend on the progress in Caches.info, and localization fallback.
 * Tests that change shared state (culture, language, files, objects) restore it in finally.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tables, their values, levels and themes, the dictionaries.</summary>
[Collection("game")]
public class DataRuleTests
{
    [Fact]
    public void ConfigRowsSkipHashColumnsStopAtAnEmptyTitleAndReadEmptyValuesAsZero()
    {
        // "#note" is dropped, the empty title stops the row so "after" is absent, and " IDS_A " is
        // trimmed.
        var row = ConfigReader.ToDictionary(new[] { "id", "#note", "name", "list", "colour", "pos", "", "after" },
                                            new[] { "7", "x", " IDS_A ", "1;2;3", "#00FF00", "1;2;3", "", "9" });
        Assert.False(row.ContainsKey("#note"));
        Assert.False(row.ContainsKey("after"));
        Assert.Equal(7, (int)row["id"]);
        Assert.Equal("IDS_A", (string)row["name"]);
        Assert.Equal(new[] { 1, 2, 3 }, (int[])row["list"]);
        // "#00FF00" converts to a Color whose green channel is 1.
        Color green = row["colour"];
        Assert.Equal(1f, green.g);
        // The same "1;2;3" text reads as an int array or as a Vector3 with z = 3.
        Vector3 pos = row["pos"];
        Assert.Equal(3f, pos.z);
        // An absent key gives an empty cell that reads as 0, empty and false.
        Assert.Equal(0, (int)row["missing"]);
        Assert.True(row["missing"].IsEmpty);
        Assert.False((bool)row["missing"]);
    }

    [Fact]
    public void ATableWithWindowsLineEndingsAndAShortRowReadsDecimalsWhateverTheCulture()
    {
        var file = Path.Combine(Resources.Root, "Config", "crlf_rows.csv");
        // Rows end in CRLF, and the second row holds only its id.
        File.WriteAllText(file, "id,name,angle,pos\r\n1,IDS_A,0.5,0.5;1;2\r\n2\r\n");
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // German culture writes 0.5 as "0,5", so a passing read proves decimals parse
            // independent of culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var rows = new ConfigReader("crlf_rows").ToList();
            Assert.Equal(0.5f, (float)rows[0]["angle"]);
            Assert.Equal(0.5f, ((Vector3)rows[0]["pos"]).x);
            Assert.Equal(2, (int)rows[1]["id"]);
            // Cells the short row lacks come back empty.
            Assert.True(rows[1]["angle"].IsEmpty);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            File.Delete(file);
        }
    }

    [Fact]
    public void AZeroIsEmptyAndABadColourIsRed()
    {
        // A "0" cell counts as empty: it reads as "" and ToString gives back the fallback passed
        // in.
        var row = ConfigReader.ToDictionary(new[] { "a", "c" }, new[] { "0", "blue" });
        Assert.Equal("", (string)row["a"]);
        Assert.Equal("x", row["a"].ToString("x"));
        // "blue" is not a parsable colour, so the cell reads as red, with green 0.
        Color c = row["c"];
        Assert.Equal(Color.red.r, c.r);
        Assert.Equal(0f, c.g);
    }

    [Fact]
    public void ThemesHoldTheirSortedLevelsAndLevelsKnowTheirTheme()
    {
        Game.Fresh();
        var sea = Themes.GetTheme(2);
        // Hidden level 102 sits between 23 and 24 in theme 2's list.
        Assert.Equal(new[] { 16, 17, 18, 19, 20, 21, 22, 23, 102, 24 }, sea.Levels.Take(10).Select(l => l.Id));
        Assert.Equal(2, Levels.GetLevel(102).ThemeId);
        // Level 30 has Index 29.
        Assert.Equal(29, Levels.GetLevel(30).Index);
        Assert.Null(Levels.GetLevel(999));
        Assert.Contains(Levels.GetLevel(104), Levels.Hiddens);
    }

    [Fact]
    public void NextNormalIsTheFirstOpenedNormalLevelElseTheLastOfAnUnlockedTheme()
    {
        var info = Game.Fresh();
        Assert.Equal(1, Levels.NextNormal());
        // With levels 1 to 8 done, 9 is next and level 16 (first of theme 2) opens, while 17, 31
        // and hidden 101 stay closed.
        info.ArchLevels.AddRange(Enumerable.Range(1, 8));
        Assert.Equal(9, Levels.NextNormal());
        Assert.True(Levels.GetLevel(16).IsOpened);
        Assert.False(Levels.GetLevel(17).IsOpened);
        Assert.False(Levels.GetLevel(31).IsOpened);
        Assert.False(Levels.GetLevel(101).IsOpened);
        // A hidden level opens once it is in UnlockedLevels.
        info.UnlockedLevels.Add(101);
        Assert.True(Levels.GetLevel(101).IsOpened);
        // Range(9, 22) adds 9 to 30, so every level up to 30 is done and 30, the last reachable
        // one, is returned until "bigtheme1" is bought and 31 becomes next.
        info.ArchLevels.AddRange(Enumerable.Range(9, 22));
        Assert.Equal(30, Levels.NextNormal());
        info.IApPurchases.Add("bigtheme1");
        Assert.Equal(31, Levels.NextNormal());
    }

    [Fact]
    public void LocalizationFallsBackToEnglishAndKeepsWhatIsNoKey()
    {
        var label = new GameObject("label").AddComponent<LocalizationText>();
        label.text = "IDS_LV_1";
        try
        {
            // Localizes once in English before switching, so the French result shows the label is
            // refreshed.
            LocalizationManager.OnLocalize();
            Localization.SwitchLanguage("French");
            LocalizationManager.OnLocalize();
            Assert.Equal("Pomme", label.text);
            Assert.Equal("Pomme", Localization.Get("IDS_LV_1"));
            Localization.SwitchLanguage("English");
            var english = Localization.Get("IDS_Trophy_3");
            Localization.SwitchLanguage("French");
            // A key French lacks falls back to the English text.
            Assert.Equal(english, Localization.Get("IDS_Trophy_3"));
            // Unknown keys and plain text come back unchanged, and null gives "".
            Assert.Equal("IDS_Unknown", Localization.Get("IDS_Unknown"));
            Assert.Equal("plain words", Localization.Get("plain words"));
            Assert.Equal("", Localization.Get(null));
        }
        finally
        {
            // Restores English and destroys the label so later tests see neither.
            Localization.SwitchLanguage("English");
            Object.Destroy(label.gameObject);
        }
    }
}
