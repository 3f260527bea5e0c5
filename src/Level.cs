using System.Collections.Generic;
using UnityEngine;

public enum LevelType
{
    Normal = 1,
    Hidden = 2,
    SubHidden = 3,
    Pay = 4,
}

public class Level
{
    public int Id { get; set; }

    /// <summary>
    /// 普通关卡的序号
    /// </summary>
    public int Index { get; set; }
    public LevelType Type { get; set; }
    public int Group { get; set; }
    public string Title { get; set; }
    public string TipString { get; set; }
    public Res Icon { get; set; }
    public int Score { get; set; }
    public string File { get; set; }
    public float Angle { get; set; }
    public float BrushWidth { get; set; }
    public Vector3 Position { get; set; }
    public Color Color { get; set; }
    public bool IsShowAd { get; set; }
    public bool IsShowDouble { get; set; }
    public int FragmentId { get; set; }
    public int HelpBallNum { get; set; }
    public int HelpTime { get; set; }
    public int DropRate { get; set; }
    public int DropId { get; set; }
    public int DropNum { get; set; }
    public int MailRate { get; set; }
    public int[] MailDropNum { get; set; }
    public int MailDropId { get; set; }
    public IapId PayIapId { get; set; }
    public Res PayBg { get; set; }
    public string PayTitle { get; set; }
    public Color PayColor { get; set; }
    public bool PayOff { get; set; }
    public string PayDesc { get; set; }

    Theme _theme;
    public Theme Theme
    {
        get
        {
            for (int i = 0; _theme == null && i < Themes.Count; i++)
            {
                if (Themes.GetThemeByIdx(i).Levels.Contains(this)) _theme = Themes.GetThemeByIdx(i);
            }
            return _theme;
        }
    }

    public int ThemeId { get { return Theme != null ? Theme.Id : 0; } }
    public Item Fragment { get { return Items.GetItem(FragmentId); } }
    public bool IsNormal { get { return Type == LevelType.Normal; } }
    public bool IsHidden { get { return Type == LevelType.Hidden || Type == LevelType.SubHidden; } }
    public bool IsPay { get { return Type == LevelType.Pay; } }
    public bool IsFinished { get { return Caches.info.ArchLevels.Contains(Id); } }
    public bool IsRepeatOver { get { return Caches.info.RepeatLevels.Contains(Id); } }

    /// <summary>
    /// 隐藏关卡：碎片已合成；付费关卡：已购买
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (IsHidden) return Caches.info.UnlockedLevels.Contains(Id);
            if (IsPay) return Caches.info.IApPurchases.Contains(PayIapId);
            return true;
        }
    }

    /// <summary>
    /// 可以开始玩（未完成，已解锁，同类的前一关已完成）
    /// </summary>
    public bool IsOpened
    {
        get
        {
            if (IsFinished || !IsUnlocked || Theme == null || !Theme.IsUnlocked) return false;
            if (IsHidden) return true;
            for (int i = Theme.Levels.IndexOf(this) - 1; i >= 0; i--)
            {
                var pre = Theme.Levels[i];
                if (pre.Type == Type && pre.Group == Group) return pre.IsFinished;
            }
            return true;
        }
    }
}

public static class Levels
{
    public static int NewbieLevel = 1;
    public static int RateusLevel = 3;

    static readonly Dictionary<int, Level> All = new Dictionary<int, Level>();
    static readonly List<Level> Normals = new List<Level>();
    public static List<Level> Hiddens = new List<Level>();

    public static Level GetLevel(int id)
    {
        Level level;
        All.TryGetValue(id, out level);
        return level;
    }

    /// <summary>
    /// 第一个可以玩的普通关卡，都已完成时为主题已解锁的最后一关
    /// </summary>
    public static int NextNormal()
    {
        foreach (var level in Normals)
        {
            if (level.IsOpened) return level.Id;
        }
        for (int i = Normals.Count - 1; i >= 0; i--)
        {
            if (Normals[i].Theme != null && Normals[i].Theme.IsUnlocked) return Normals[i].Id;
        }
        return 0;
    }

    public static void Load()
    {
        foreach (var it in new ConfigReader(R.LevelConfig.Path))
        {
            var level = new Level
            {
                Id = it["id"],
                Type = (LevelType)(int)it["type"],
                Group = it["group"],
                Title = it["title"],
                TipString = it["tip"],
                Icon = "UI/" + it["icon"],
                Score = it["score"],
                File = it["file"],
                Angle = it["angle"],
                BrushWidth = it["brush"],
                Position = it["position"],
                Color = it["color"],
                IsShowAd = it["showad"],
                IsShowDouble = it["double"],
                FragmentId = it["fragment"],
                HelpBallNum = it["helpball"],
                HelpTime = it["helptime"],
                DropRate = it["droprate"],
                DropId = it["dropid"],
                DropNum = it["dropnum"],
                MailRate = it["mailrate"],
                MailDropNum = it["maildropnum"],
                MailDropId = it["maildropid"],
                PayIapId = it["payid"],
                PayBg = "UI/" + it["paybg"],
                PayTitle = it["paytitle"],
                PayColor = it["paycolor"],
                PayOff = it["payoff"],
                PayDesc = it["paydesc"],
            };
            if (level.IsNormal)
            {
                level.Index = Normals.Count;
                Normals.Add(level);
            }
            if (level.IsHidden)
            {
                Hiddens.Add(level);
            }
            All.Add(level.Id, level);
        }
    }
}
