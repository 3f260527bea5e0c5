/*
 * Works out level-end and mail rewards as Settle records. Settles.Settle(Level) picks a drop id
 * and rate from the level and its play history. Drop rolls the rate and then either gives a fixed
 * item or asks RandomDrop for a fragment of an unfinished hidden level, preferring a given theme.
 * The multi-roll Settle overload feeds earlier results back in, so later rolls count fragments
 * already given. An offline box is limited to three a day, spaced by LastBoxTime stamps at least
 * 1800 seconds apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum DropType
{
    None,
    Fixed,
    Random,
}

public class Settle
{
    public bool isFirstPlay;
    public bool isFirstDrop;
    public DropType type;
    /// <summary>
    /// Alternating item id and count, for example [fragmentA, 1, fragmentB, 1].
    /// </summary>
    public List<int> drops = new List<int>();
}

public static class Settles
{
    public static Settle Settle(Level level)
    {
        var rate = level.DropRate;
        var dropId = level.DropId;
        // At least 1, so a configured count of 0 or less still drops one item.
        var dropNum = Mathf.Max(1, level.DropNum);

        var isFirstPlay = !level.IsFinished;
        if (!isFirstPlay)
        {
            // A replayed level that is not in RepeatLevels gets a guaranteed random drop, with its
            // theme encoded in a negative id. For example, ThemeId 3 gives -1003, and RandomDrop
            // decodes that back to theme 3.
            if (!Caches.info.RepeatLevels.Contains(level.Id))
            {
                dropId = -level.ThemeId - 1000;
                rate = 100;
            }
            else
            {
                // A rate of 0 never hits, so these replays drop nothing.
                dropId = 0;
                rate = 0;
            }
        }
        else
        {
            // The first finish records the level in ArchLevels and saves the cache.
            Caches.info.ArchLevels.AddOnly(level.Id);
            Caches.Save();
        }

        var settle = Drop(rate, dropId, dropNum);
        settle.isFirstPlay = isFirstPlay;
        // isFirstDrop means the player held none of the first dropped item. The drops then go
        // through AddTempFragment and ClearTemps.
        if (settle.drops.Count > 0 && Caches.info.GetItemNum(settle.drops.Front()) == 0)
        {
            settle.isFirstDrop = true;
            Caches.info.AddTempFragment(settle.drops);
            Caches.info.ClearTemps();
        }
        Debug.Log("Settle: "+level.Id+" :" + JsonUtility.ToJson(settle).Replace("\n", "").Replace(" ", ""));
        return settle;
    }


    #region Random drop

    public static bool IsHit(this int rate)
    {
        // Rate is a percentage: 100 or more always hits. Otherwise it must exceed Range(0,100),
        // which gives 0 to 99. For example, rate 30 hits on 0 to 29, so 30% of the time.
        return rate >= 100 || rate.IsHit(UnityEngine.Random.Range(0, 100));
    }

    public static bool IsHit(this int rate, int value)
    {
        return rate > value;
    }

    public static Settle SettleMail(Level level)
    {
        if (!level.MailRate.IsHit()) return null;

        var value = UnityEngine.Random.Range(0, 100);

        var dropNum = 0;
        // MailDropNum holds pairs of chance and count, and each chance that misses is taken off
        // the roll. For example, [50,1,30,2] with a roll of 65: 50 misses and the roll drops to
        // 15, then 30 hits, so the count is 2. If no pair hits, the count stays 0 and the result
        // is empty.
        for (var i = 0; i < level.MailDropNum.Length; i += 2)
        {
            if (level.MailDropNum[i].IsHit(value))
            {
                dropNum = level.MailDropNum[i + 1];
                break;
            }

            value -= level.MailDropNum[i];
        }

        return Settle(dropNum, 100, level.MailDropId);
    }

    private static Settle Drop(int rate, int dropId, int dropNum, Settle hasDroped = null)
    {
        var settle = new Settle();

        if (!rate.IsHit()) return settle;

        // Positive ids are fixed rewards, given only while the item's level is neither finished
        // nor unlocked. Otherwise the settle stays empty with DropType.None.
        if (dropId > 0)
        {
            var item = Items.GetItem(dropId);
            var drop = item.Level;
            if (drop != null && !drop.IsFinished && !drop.IsUnlocked)
            {
                settle.type = DropType.Fixed;
                settle.drops.Add(dropId);
                settle.drops.Add(dropNum);
            }
        }
        else
        {
            var random = RandomDrop(hasDroped, dropId);
            if (random > 0)
            {
                settle.type = DropType.Random;
                settle.drops.Add(random);
                settle.drops.Add(dropNum);
            }
        }

        return settle;
    }

    private static int RandomDrop(Settle hasDroped, int dropId)
    {
        var drops = new List<int>();
        var themeDrops = new List<int>();
        var themeId = 0;
        // Decodes a theme code; for example, -1003 becomes theme 3 with dropId 0. Without a code,
        // themeId stays 0.
        if (dropId <= -1000)
        {
            themeId = -(dropId + 1000);
            dropId = 0;
        }

        // Adds counts from earlier rolls to each fragment's held Num. For example, Num 4, Max 5
        // and one already dropped gives 5, so that fragment is no longer offered.
        var dropCaches = new Dictionary<int, int>();
        if (hasDroped != null)
        {
            for (int i = 0; i < hasDroped.drops.Count; i += 2)
            {
                if (!dropCaches.ContainsKey(hasDroped.drops[i]))
                    dropCaches.Add(hasDroped.drops[i], 0);
                dropCaches[hasDroped.drops[i]] += hasDroped.drops[i + 1];
            }
        }

        foreach (var hidden in Levels.Hiddens)
        {
            // A negative id from -999 to -1 limits candidates to SubHidden levels.
            if (dropId >= 0 || hidden.Type == LevelType.SubHidden)
            {
                var num = hidden.Fragment.Num;
                if (dropCaches.ContainsKey(hidden.FragmentId))
                {
                    num += dropCaches[hidden.FragmentId];
                }

                // num > 0 means fragments the player has never held are not eligible.
                if (num > 0 && num < hidden.Fragment.Max && !hidden.IsUnlocked && !hidden.IsFinished)
                {
                    drops.Add(hidden.FragmentId);
                    if (hidden.ThemeId == themeId)
                    {
                        themeDrops.Add(hidden.FragmentId);
                    }
                }
            }
        }

        // Fragments from the preferred theme win. With no theme code, that is the hidden levels
        // whose ThemeId is 0.
        if (themeDrops.Count > 0)
        {
            return themeDrops[UnityEngine.Random.Range(0, themeDrops.Count)];
        }

        if (drops.Count > 0)
        {
            return drops[UnityEngine.Random.Range(0, drops.Count)];
        }

        return 0;
    }
    #endregion
    #region OffLine Drop

    public static bool HasOffLineBox()
    {
        if (Caches.info.LastBoxTime.Count > 0)
        {
            // Clears the stamps when the latest one is from another local day, which resets the
            // three-per-day limit.
            var date = TimeUtils.FromTimeStamp(Caches.info.LastBoxTime.Back()).ToLocalTime();
            Debug.Log("Box Date: "+date.Date+" -- "+ DateTime.Now.ToLocalTime().Date);
            if(!date.Date.Equals(DateTime.Now.ToLocalTime().Date)) {
                Caches.info.LastBoxTime.Clear();
            }
        }
        
        if (Caches.info.LastBoxTime.Count >= 3)
        {
            return false;
        }

        if (RandomDrop(null, 0) == 0)
        {
            return false;
        }

        var lastTime = 0L;
        if (Caches.info.LastBoxTime.Count > 0)
        {
            lastTime = Caches.info.LastBoxTime.Back();
        }

        var current = TimeUtils.ToTimeStamp(DateTime.Now);

        // More than 1800 seconds must have passed since the last stamp; with no stamps, lastTime
        // is 0.
        return current - lastTime > 1800;
    }

    public static long NextOffLineBox()
    {
        // Does not do the day reset, so it reads LastBoxTime as HasOffLineBox left it.
        if (Caches.info.LastBoxTime.Count >= 3)
        {
            return 0;
        }

        if (RandomDrop(null, 0) == 0)
        {
            return 0;
        }

        var lastTime = 0L;
        if (Caches.info.LastBoxTime.Count > 0)
        {
            lastTime = Caches.info.LastBoxTime.Back();
        }

        // Timestamp when the next box is due; 0 means no box is possible. With no stamps it
        // returns 1800.
        return lastTime + 1800;
    }

    #endregion
    public static Settle Settle(int times, int rate = 100, int dropId = 0)
    {
        var settle = new Settle();
        // Stops at the first miss. For example, times 3 with a single fragment one short of Max:
        // the first roll gives it, the second finds no candidate and ends the loop.
        for (var i = 0; i < times; i++)
        {
            var single = Drop(rate, dropId, 1, settle);
            if (single.type == DropType.None)
            {
                break;
            }

            settle.type = single.type;
            settle.drops.AddRange(single.drops);
        }

        return settle;
    }
}
