/*
 * Checks prices and purchases through the host process, then runs purchases, restoring and the
 * settings panel in process. The process tests click through the home, no-ads and pay-level
 * panels, and expect every purchase to be answered unpaid with nothing saved. PurchaseTests, in
 * the "game" collection, calls IAPManager directly. Where the store must hold a receipt, it sets a
 * Product's receipt by reflection. Its purchase tests end with Game.Fresh and Caches.Save so that
 * the stored prefs no longer hold what they bought.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Prices, purchases the stand-in store leaves unpaid, settings.</summary>
public class StoreJobTests
{
    /// <summary>
    /// With level 1 archived and level 2 current, the game opens on GamePanel with a home button.
    /// </summary>
    const string Progress = "{\"CurrLevel\":2,\"ArchLevels\":[1]}";
    /// <summary>
    /// Prefix for clicks inside the settings panel reached through the home screen's setBtn.
    /// </summary>
    const string Set = "click HomePanel/setBtn/SettingPanel/";

    [Fact]
    public void PricesAreTheLocalizedTextsAndEveryBuyIsAnsweredUnpaidUnlockingNothing()
    {
        var host = new HostRun(Progress);
        // The script tries three purchases, and the output must log each of bigtheme1, noad and
        // theme1 as not paid.
        var output = host.Run("click GamePanel/homeBtn;click HomePanel/pageView/content/#2;click HomePanel/vipBtn;click NoAdsPanel/payBtn;screen;"
            + "click NoAdsPanel/closeBtn;click HomePanel/payBtn;click PayLevelPanel/tableView/content/#0/payInfo/payBtn;screen");
        var s = output.Split("> screen");
        Assert.Contains("== NoAdsPanel\n", s[1]);
        Assert.Contains("  payBtn/price: \"Remove ads for only $1.99\"", s[1]);
        Assert.Contains("#2/card/payInfo/payPrice: \"$2.99\"", s[1]);
        Assert.Contains("== PayLevelPanel", s[2]);
        Assert.Contains("cellTemplate(Clone)/payInfo/payBtn/payPrice: \"$0.99\"", s[2]);
        foreach (var id in new[] { "bigtheme1", "noad", "theme1" }) Assert.Contains("Store: purchase " + id + " not paid", output);
        // Unpaid purchases leave IApPurchases empty in the save.
        Assert.Empty(host.Cache.GetProperty("IApPurchases").EnumerateArray());
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void SettingsOpenAndCloseAndKeepTheSoundSwitchedOff()
    {
        var host = new HostRun(Progress);
        // The 0.1 s wait lets the home screen come up before the settings clicks. The second
        // settings click toggles sound and the third closes the panel.
        var output = host.Run("click GamePanel/homeBtn;wait 0.1;" + Set + "settingBtn;screen;" + Set + "root/sound;screen;" + Set + "settingBtn;screen");
        var s = output.Split("> screen");
        // The sound sprite changes from btn_music1 to btn_music2 after one click, while "Sound":0
        // is saved.
        const string root = "SettingPanel(Clone)/root/", sound = root + "sound: [UI/btn_music";
        Assert.Contains(sound + "1]", s[1]);
        Assert.Contains(sound + "2]", s[2]);
        Assert.DoesNotContain(root, s[3]);
        Assert.Contains("\"Sound\":0", File.ReadAllText(host.PrefsFile));
        // A second run from the same folder still shows btn_music2, so the setting is read back
        // from the prefs.
        Assert.Contains(sound + "2]", HostRun.LastScreen(host.Run("click GamePanel/homeBtn;wait 0.1;" + Set + "settingBtn;screen")));
    }
}

/// <summary>In process: restoring and a purchase that succeed (test only), the settings' buttons.</summary>
[Collection("game")]
public class PurchaseTests
{
    /// <summary>
    /// Captures what the action writes to Console.Out and puts the previous writer back even if the
    /// action throws.
    /// </summary>
    static string Printed(Action action)
    {
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    /// <summary>
    /// Hands a purchase event straight to the manager, with no store payment step.
    /// </summary>
    static void Buy(string id) => IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(IAPManager.Instance.GetProduct(id)));

    [Fact]
    public void RestoringRecordsWhatTheStoreHoldsAReceiptForAndRaisesItsPurchase()
    {
        var info = Game.Fresh();
        var product = IAPManager.Instance.GetProduct("theme2");
        // The receipt is set by reflection so the store holds one for theme2, and is reset in
        // finally so that other tests see none.
        var receipt = typeof(Product).GetProperty("receipt");
        var raised = new List<IapId>();
        Action<IapId> record = raised.Add;
        // The handler is kept in a variable so that the same delegate can be removed in finally.
        IAPManager.Instance.OnIapPurchased += record;
        try
        {
            receipt.SetValue(product, "a receipt (test only)");
            IAPManager.Instance.RestorePurchases();
        }
        finally
        {
            receipt.SetValue(product, null);
            IAPManager.Instance.OnIapPurchased -= record;
        }
        // The event is raised once for theme2, and the purchase is recorded and saved to prefs.
        Assert.Equal(new IapId[] { "theme2" }, raised);
        Assert.Equal(new[] { "theme2" }, info.IApPurchases);
        Assert.Contains("theme2", PlayerPrefs.GetString(Caches.key));
        // Resets the state and saves it, so the stored prefs no longer hold theme2.
        Game.Fresh();
        Caches.Save();
    }

    [Fact]
    public void APurchaseIsSavedAndUnlocksNoAdsHidesTheBannerAPayGroupJumpsToItsLevel()
    {
        var info = Game.Fresh();
        // The banner's visibility is noted so it can be restored at the end.
        var bannerWas = BannerPanel.Instance.IsVisible;
        var banner = BannerPanel.Instance;
        banner.Show();
        var noAds = NoAdsPanel.Instance;
        noAds.Show();
        // Running 0.1 s lets the shown panels update before the purchase, and again before the
        // checks.
        Game.Run(0.1f);
        Buy("noad");
        Game.Run(0.1f);
        Assert.Equal(new[] { "noad" }, info.IApPurchases);
        Assert.Contains("noad", PlayerPrefs.GetString(Caches.key));
        Assert.False(banner.IsVisible);
        Assert.False(noAds.IsVisible);

        var pay = PayLevelPanel.Instance;
        pay.Show();
        Game.Run(0.1f);
        var printed = Printed(() =>
        {
            // The cell's click starts a purchase that the store answers unpaid. Buy then delivers
            // theme1 directly, which unlocks 201 to 203 and moves from PayLevelPanel to the
            // handbook on theme 1.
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
    public void TheSettingsSetTheVolumeOpenTheLeaderboardPrivacyAndNoAdsAndHideAfterFiveIdleSeconds()
    {
        Game.Fresh();
        // The panel is instantiated from its prefab and destroyed at the end of the test.
        var settings = UnityEngine.Object.Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"));
        var audio = GameObject.Find("GameControl").GetComponent<AudioSource>();
        Game.Run(0.1f);
        // Each sound click flips the AudioSource volume between 0 and 1.
        settings.OnSoundClicked();
        Assert.Equal(0, audio.volume);
        settings.OnSoundClicked();
        Assert.Equal(1, audio.volume);
        var printed = Printed(() =>
        {
            settings.OnGameCenterClicked();
            settings.OnGdrpClicked();
        });
        Assert.Contains("GameCenter: ShowAchievements", printed);
        Assert.Contains("OpenURL: https://privacy.example/privacy", printed);
        settings.OnNoadsClicked();
        Assert.True(NoAdsPanel.Instance.IsVisible);
        NoAdsPanel.Instance.Hide();

        // Left idle after Show, the root is still active at 4.8 s and is hidden by 5.2 s.
        settings.Show();
        Game.Run(4.8f);
        Assert.True(settings.root.activeSelf);
        Game.Run(0.4f);
        Assert.False(settings.root.activeSelf);
        UnityEngine.Object.Destroy(settings.gameObject);
        Game.Run(0.1f);
    }
}
