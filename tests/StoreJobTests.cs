using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Issue 5: prices, purchases the stand-in store leaves unpaid, settings.</summary>
public class StoreJobTests
{
    const string Progress = "{\"CurrLevel\":2,\"ArchLevels\":[1]}";
    const string Set = "click HomePanel/setBtn/SettingPanel/";

    [Fact]
    public void PricesAreTheLocalizedTextsAndEveryBuyIsAnsweredUnpaidUnlockingNothing()
    {
        var host = new HostRun(Progress);
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#2;click HomePanel/vipBtn;click NoAdsPanel/payBtn;screen;"
            + "click NoAdsPanel/closeBtn;click HomePanel/payBtn;click PayLevelPanel/tableView/content/#0/payInfo/payBtn;screen");
        var s = output.Split("> screen");
        Assert.Contains("== NoAdsPanel\n", s[1]);
        Assert.Contains("  payBtn/price: \"Remove ads for only $1.99\"", s[1]);
        Assert.Contains("#2/card/payInfo/payPrice: \"$2.99\"", s[1]);
        Assert.Contains("== PayLevelPanel", s[2]);
        Assert.Contains("cellTemplate(Clone)/payInfo/payBtn/payPrice: \"$0.99\"", s[2]);
        foreach (var id in new[] { "bigtheme1", "noad", "theme1" }) Assert.Contains("Store: purchase " + id + " not paid", output);
        Assert.Empty(host.Cache.GetProperty("IApPurchases").EnumerateArray());
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void SettingsOpenAndCloseKeepTheSoundHideWhenIdleAndOpenPrivacyAndNoAds()
    {
        var host = new HostRun(Progress);
        var output = host.Run("click GamePanel/homeBtn;wait 0.1;" + Set + "settingBtn;screen;" + Set + "root/sound;screen;" + Set + "settingBtn;screen;"
            + Set + "settingBtn;wait 4.8;screen;wait 0.4;screen;" + Set + "settingBtn;" + Set + "root/privacyBtn;" + Set + "root/noAdsBtn;screen");
        var s = output.Split("> screen");
        const string root = "SettingPanel(Clone)/root/", sound = root + "sound: [UI/btn_music";
        Assert.Contains(sound + "1]", s[1]);
        Assert.Contains(sound + "2]", s[2]);
        Assert.DoesNotContain(root, s[3]);
        Assert.Contains(root, s[4]);
        Assert.DoesNotContain(root, s[5]);
        Assert.Contains("OpenURL: https://privacy.example/privacy", output);
        Assert.Contains("== NoAdsPanel", s[6]);
        Assert.DoesNotContain("not clickable", output);
        Assert.Contains("\"Sound\":0", File.ReadAllText(host.PrefsFile));
        Assert.Contains(sound + "2]", HostRun.LastScreen(host.Run("click GamePanel/homeBtn;wait 0.1;" + Set + "settingBtn;screen")));
    }
}

/// <summary>Issue 5 in process: restoring, a purchase that succeeds (test only), volume, leaderboard.</summary>
[Collection("game")]
public class PurchaseTests
{
    static string Printed(Action action)
    {
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    static void Buy(string id) => IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(IAPManager.Instance.GetProduct(id)));

    [Fact]
    public void RestoringFindsNothingWithTheStandIn()
    {
        var info = Game.Fresh();
        int bought = 0;
        Action<IapId> count = id => bought++;
        IAPManager.Instance.OnIapPurchased += count;
        IAPManager.Instance.RestorePurchases();
        IAPManager.Instance.OnIapPurchased -= count;
        Assert.Equal(0, bought);
        Assert.Empty(info.IApPurchases);
    }

    [Fact]
    public void APurchaseIsSavedAndUnlocksNoAdsHidesTheBannerAPayGroupJumpsToItsLevel()
    {
        var info = Game.Fresh();
        var bannerWas = BannerPanel.Instance.IsVisible;
        var banner = BannerPanel.Instance;
        banner.Show();
        var noAds = NoAdsPanel.Instance;
        noAds.Show();
        Game.Run(0.1f);
        Buy("noad");
        Game.Run(0.1f);
        Assert.Equal(new[] { "noad" }, info.IApPurchases);
        Assert.Contains("noad", PlayerPrefs.GetString(Caches.key));
        Assert.False(banner.IsVisible);
        Assert.False(noAds.IsVisible);
        Assert.True(Themes.GetTheme(2).IsUnlocked);
        Assert.False(Themes.GetTheme(3).IsUnlocked);

        var pay = PayLevelPanel.Instance;
        pay.Show();
        Game.Run(0.1f);
        var printed = Printed(() =>
        {
            pay.tableView.content.GetChild(0).GetComponent<HandBookCell>().OnPayClicked();
            Buy("theme1");
        });
        Assert.Contains("Store: purchase theme1 not paid", printed);
        Assert.Contains("GGame: logPurchase theme1 ", printed);
        Assert.All(new[] { 201, 202, 203 }, id => Assert.True(Levels.GetLevel(id).IsUnlocked));
        Assert.False(pay.IsVisible);
        var book = HandBookPanel.Instance;
        Assert.True(book.IsVisible);
        Assert.Equal(Themes.GetTheme(1).Name.LocalString(), book.title.text);
        book.Hide();
        Game.Fresh();
        Caches.Save();
        if (bannerWas) BannerPanel.Instance.Show();
    }

    [Fact]
    public void SoundSetsTheVolumeAndTheLeaderboardGetsTheFinishedLevelsScore()
    {
        var info = Game.Fresh();
        var settings = UnityEngine.Object.Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"));
        var audio = GameObject.Find("GameControl").GetComponent<AudioSource>();
        Game.Run(0.1f);
        settings.OnSoundClicked();
        Assert.Equal(0, audio.volume);
        settings.OnSoundClicked();
        Assert.Equal(1, audio.volume);

        info.ArchLevels.AddRange(new[] { 1, 101, 104 });
        var score = info.ArchLevels.Sum(id => Math.Max(1, Levels.GetLevel(id).Score));
        var printed = Printed(() =>
        {
            Caches.Save();
            settings.OnGameCenterClicked();
        });
        Assert.Contains("GameCenter: ReportScore Score " + score + " ", printed);
        Assert.Contains("GameCenter: ShowAchievements", printed);
        UnityEngine.Object.Destroy(settings.gameObject);
        Game.Fresh();
        Caches.Save();
    }
}
