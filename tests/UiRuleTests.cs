/*
 * Checks in process the panel stack, the lists that the handbook and achievements panels build,
 * and the ad callbacks behind buttons. Each test starts with Game.Fresh. Most tests end by hiding
 * what they showed and running a short Game.Run, so the next test in the "game" collection does
 * not inherit open panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The panel stack, the lists the screens build, and the ad plumbing under the buttons.</summary>
[Collection("game")]
public class UiRuleTests
{
    /// <summary>
    /// Reads a non-public instance field of the object's runtime type. If no field has that name,
    /// GetValue is called on null and throws.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    [Fact]
    public void APanelPushedOverAnotherPausesItADialogPausesNothingAndPoppingResumes()
    {
        Game.Fresh();
        // A shown panel pauses the one beneath it. A TipsPanel dialog over home neither pauses
        // home nor sits below it, and hiding the top panel resumes the next one.
        GameControl.Instance.ChooseLevel(2, false);
        var game = GamePanel.Instance;
        Assert.True(game.IsRunning);
        HomePanel.Instance.Show(1);
        var home = HomePanel.Instance;
        Assert.False(game.IsRunning);
        Assert.True(home.IsRunning);
        PanelBase<TipsPanel>.Instance.Show("IDS_NoBoxTips", home.gameObject);
        Assert.True(home.IsRunning);
        Assert.True(TipsPanel.Instance.transform.GetSiblingIndex() > home.transform.GetSiblingIndex());
        TipsPanel.Instance.OnClicked();
        HandBookPanel.Instance.Show(1, 0);
        Assert.False(home.IsRunning);
        HandBookPanel.Instance.Hide();
        Assert.True(home.IsRunning);
        // Showing the game panel while home is on top places it under home, still paused.
        game.Show();
        Assert.False(game.IsRunning);
        Assert.True(game.transform.GetSiblingIndex() < home.transform.GetSiblingIndex());
        home.Hide();
        Assert.True(game.IsRunning);
        Game.Run(0.1f);
    }

    [Fact]
    public void TheHandbookShowsAnUnboughtPayGroupAsOneCardOverThreeCellsAndABoughtOneLevelByLevel()
    {
        var info = Game.Fresh();
        var book = HandBookPanel.Instance;
        book.Show(1, 0);
        // Empty slots are null and map to 0.
        var ids = Field<List<Level>>(book, "themeLevels").Select(l => l?.Id ?? 0).ToList();
        // At positions 10 to 14 the pay group sits between levels 10 and 11 and takes three cells
        // whether or not it is bought. The unbought group shows 201 and two empty slots, and the
        // list holds 20 entries.
        Assert.Equal(new[] { 10, 201, 0, 0, 11 }, ids.Skip(10).Take(5));
        Assert.Equal(20, ids.Count);
        info.IApPurchases.Add("theme1");
        book.UpdateUI();
        ids = Field<List<Level>>(book, "themeLevels").Select(l => l?.Id ?? 0).ToList();
        Assert.Equal(new[] { 10, 201, 202, 203, 11 }, ids.Skip(10).Take(5));
        book.Hide();
        Game.Run(0.1f);
    }

    [Fact]
    public void ALockedThemesTabKeepsTheThemeAndAHiddenLevelsRowShowsItsTipAWhile()
    {
        Game.Fresh();
        var book = HandBookPanel.Instance;
        book.Show(1, 0);
        Game.Run(0.1f);
        // Clicking tab 1 leaves the title on theme 1.
        book.tabContent.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Themes.GetTheme(1).Name.LocalString(), book.title.text);
        // Row 5's level button shows the IDS_Tip_101 tip, which is gone within 2.4 s.
        book.table.content.GetChild(5).Find("lvInfo").GetComponent<Button>().onClick.Invoke();
        var tips = TipsPanel.Instance;
        Assert.True(tips.IsVisible);
        Assert.Equal(Localization.Get("IDS_Tip_101"), tips.content.text);
        Game.Run(2.4f);
        Assert.False(tips.IsVisible);
        book.Hide();
        Game.Run(0.1f);
    }

    [Fact]
    public void AchievementsPickTheNextTrophyMeasureProgressAndListClaimableFirst()
    {
        var info = Game.Fresh();
        // Six levels archived and achievements 1 and 3 recorded give 40 of 60 points and a fill of
        // one third. The list shows 2 and 4 ahead of 1 and 3.
        info.ArchLevels.AddRange(new[] { 1, 2, 3, 4, 5, 6 });
        info.Achievements.AddRange(new[] { 1, 3 });
        var panel = PanelBase<AchievePanel>.Instance;
        panel.Show();
        Assert.Equal("40/60", panel.ptsTxt.text);
        Assert.Equal(1f / 3, panel.progress.fillAmount, 3);
        Assert.Equal(new[] { 2, 4, 1, 3 }, Field<List<Achievement>>(panel, "showingAchs").Select(a => a.Id));
        panel.Hide();
        Game.Run(0.1f);
    }

    [Fact]
    public void AnAdCallbackReachesTheListenerOfItsSiteInAnyCaseOnlyOnce()
    {
        Game.Fresh();
        var results = new List<AdsResult>();
        // The callback matches its site ignoring case, so "HELP" reaches "help". The close that
        // follows completion is not delivered again.
        AdsManager.DisplayAtPosition("help", r => results.Add(r));
        AdsManager.Instance.onAdPlayCompleted("{\"adSite\":\"HELP\"}");
        AdsManager.Instance.onAdClosed("{\"adSite\":\"help\"}");
        Assert.Equal(new[] { AdsResult.Completed }, results);

        AdsManager.DisplayAtPosition("box1", r => results.Add(r));
        // A failure for another site is ignored, and the one for box1 adds Failed.
        AdsManager.Instance.onAdShowFailed("{\"adSite\":\"box2\"}");
        Assert.Single(results);
        AdsManager.Instance.onAdShowFailed("{\"adSite\":\"box1\"}");
        Assert.Equal(AdsResult.Failed, results.Last());
        Game.Run(0.1f);
        PanelBase<AdsPanel>.Instance.Hide();
    }

    [Fact]
    public void AnInterstitialIsSkippedWithNoAdsOrWhenUnavailable()
    {
        var info = Game.Fresh();
        GameControl.Instance.ChooseLevel(2, false);
        var closed = 0;
        var settle = SettlePanel.Instance;
        settle.Show(Levels.GetLevel(2), new Settle(), () => closed++);
        // With UNITY_OFFLINE set in this process the interstitial is skipped and the close
        // callback runs at once. The finally clears the variable for later tests.
        Environment.SetEnvironmentVariable("UNITY_OFFLINE", "1");
        try
        {
            settle.finishedBtn.OnPlayAds();
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
        }
        Assert.Equal(1, closed);

        settle = SettlePanel.Instance;
        settle.Show(Levels.GetLevel(2), new Settle(), () => closed++);
        // Online without NoAds the callback has not run after the call, while with NoAds it runs
        // immediately.
        settle.finishedBtn.OnPlayAds();
        Assert.Equal(1, closed);
        info.IApPurchases.Add(IapIds.NoAds);
        settle.finishedBtn.OnPlayAds();
        Assert.Equal(2, closed);
        Game.Run(0.1f);
        // Hides AdsPanel and LoadingPanel in case the interstitial call left them shown.
        PanelBase<AdsPanel>.Instance.Hide();
        PanelBase<LoadingPanel>.Instance.Hide();
        Game.Run(0.1f);
    }
}
