/*
 * Holds themes read from the "theme" config and attaches levels to them from the "sort" config, in
 * file order. Unlock state, progress count, lock text and price are worked out from the theme's
 * levels, its predecessor theme and the purchases in Caches.info. Levels that Levels.GetLevel
 * cannot find are skipped, so levels must be loaded first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Theme
{
    public int Id { get; set; }

    /// <summary>
    /// Position in the theme config, counted by Load.
    /// </summary>
    public int Index { get; set; }

    public string Name { get; set; }

    public Res Bg { get; set; }

    public Res Icon { get; set; }
    
    public Res SpIcon { get; set; }

    public Res SceneBg { get; set; }

    public Res ScenePart { get; set; }

    public Color PathColor { get; set; }

    /// <summary>
    /// Theme whose finished-level count gates this one; 0 means there is no predecessor.
    /// </summary>
    public int PreId { get; set; }

    public int UnlockNeedNum { get; set; }

    public bool IsNeedPay { get; set; }

    /// <summary>
    /// 是否已解锁
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            // A paid theme unlocks only by buying its first level's PayIapId. Other themes unlock
            // with no requirement, no predecessor, a NoAds purchase, or enough finished levels in
            // the PreId theme. For example, UnlockNeedNum 10 and 10 finished levels unlocks it.
            if (IsNeedPay)
            {
                return Caches.info.IApPurchases.Contains(PayIapId);
            }

            return UnlockNeedNum == 0 || PreId == 0 || Themes.GetTheme(PreId).Num >= UnlockNeedNum
                   || Caches.info.IApPurchases.Contains(IapIds.NoAds);
        }
    }

    /// <summary>
    /// 已开启的数量
    /// </summary>
    public int Num
    {
        get
        {
            var num = 0;
            foreach (var level in Levels)
            {
                if (level.IsFinished)
                {
                    num++;
                }
            }

            return num;
        }
    }

    /// <summary>
    /// 锁定提示文字
    /// </summary>
    public string LockDesc
    {
        get
        {
            // A paid theme returns its first level's pay text even after it has been bought.
            if (IsNeedPay)
            {
                return Levels[0].PayDesc;
            }
            else if (!IsUnlocked)
            {
                return string.Format(Localization.Get("IDS_unlocklevel"), UnlockNeedNum, Themes.GetTheme(PreId).Name.LocalString());
            }

            return "";
        }
    }

    public string PayIapId
    {
        get
        {
            // Needs at least one level in Levels; an empty list throws.
            return Levels[0].PayIapId;
        }
    }

    /// <summary>
    /// 付费主题解锁的商品价格
    /// </summary>
    public string PriceString
    {
        get
        {
            return Levels[0].PayIapId.Price;
        }
    }

    public List<Level> Levels = new List<Level>();
}

public static class Themes
{
    private static List<Theme> All = new List<Theme>();
    public static int Count
    {
        get
        {
            return All.Count;
        }
    }

    public static Theme GetTheme(int id)
    {
        // Returns null when no theme has this id.
        return All.Find(obj => obj.Id == id);
    }

    public static Theme GetThemeByIdx(int index)
    {
        // Returns null for an out-of-range index instead of throwing.
        if (index < 0 || index >= All.Count)
        {
            return null;
        }

        return All[index];
    }

    public static void Load()
    {
        var index = 0;
        foreach (var item in new ConfigReader("theme"))
        {
            // An empty spicon gives an empty Res, so SpIcon.IsEmpty is true. The other paths
            // always get the UI/ prefix, even when their column is empty.
            var theme = new Theme
            {
                Id = item["id"],
                PreId = item["preid"],
                Index = index++,
                Name = item["name"],
                Icon = "UI/" + item["icon"],
                SpIcon = item["spicon"].IsEmpty ? "" : "Spine/" + item["spicon"] + "_SkeletonData",
                Bg = "UI/" + item["background"],
                SceneBg = "UI/" + item["scene"],
                ScenePart = "UI/" + item["parts"],
                PathColor = item["pathcolour"],
                UnlockNeedNum = item["unlock"],
                IsNeedPay = item["pay"]
            };

            All.Add(theme);
        }

        foreach (var item in new ConfigReader("sort"))
        {
            int levelId = item["id"];
            int themeId = item["theme"];

            var level = Levels.GetLevel(levelId);
            var theme = GetTheme(themeId);

            // Rows naming an unknown level or theme are skipped. A level listed twice under a
            // theme is added twice.
            if (level != null && theme != null)
            {
                theme.Levels.Add(level);
            }
        }
    }
}
