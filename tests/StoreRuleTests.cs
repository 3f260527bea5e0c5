/*
 * Checks in process how Caches.Load filters the saved purchases and how themes unlock, sharing
 * game state through the "game" collection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Product ids, what Caches.Load keeps of the purchases, and how themes unlock.</summary>
[Collection("game")]
public class StoreRuleTests
{
    [Fact]
    public void LoadingDropsUnknownPurchasesAndAddsWhatTheStoreHoldsReceiptsFor()
    {
        var product = IAPManager.Instance.GetProduct("theme2");
        var receipt = typeof(Product).GetProperty("receipt");
        // The saved list holds a known id and an unknown one. Load keeps noad, drops bogus and
        // appends theme2, whose receipt is set for the call.
        PlayerPrefs.SetString(Caches.key, "{\"IApPurchases\":[\"noad\",\"bogus\"]}");
        try
        {
            receipt.SetValue(product, "a receipt (test only)");
            Caches.Load();
        }
        finally
        {
            receipt.SetValue(product, null);
        }
        Assert.Equal(new[] { "noad", "theme2" }, Caches.info.IApPurchases);
        Game.Fresh();
    }

    [Fact]
    public void AFreeThemeUnlocksByItsPredecessorOrNoAdsAndAPayThemeOnlyByItsPurchase()
    {
        var info = Game.Fresh();
        var sea = Themes.GetTheme(2);
        var pay = Themes.GetTheme(3);
        Assert.True(Themes.GetTheme(1).IsUnlocked);
        Assert.False(sea.IsUnlocked);
        // The locked theme's text names theme 1 and the count of 8 levels. Archiving levels 1 to 8
        // unlocks the theme and empties the text.
        Assert.Equal(string.Format(Localization.Get("IDS_unlocklevel"), 8, Localization.Get("IDS_Theme_1")), sea.LockDesc);
        for (int id = 1; id <= 8; id++) info.ArchLevels.Add(id);
        Assert.True(sea.IsUnlocked);
        Assert.Equal("", sea.LockDesc);

        info = Game.Fresh();
        // NoAds unlocks the free theme but not theme 3, whose lock text is its first level's
        // PayDesc. Only the bigtheme1 purchase unlocks theme 3.
        info.IApPurchases.Add(IapIds.NoAds);
        Assert.True(sea.IsUnlocked);
        Assert.False(pay.IsUnlocked);
        Assert.Equal(pay.Levels[0].PayDesc, pay.LockDesc);
        info.IApPurchases.Add("bigtheme1");
        Assert.True(pay.IsUnlocked);
    }
}
