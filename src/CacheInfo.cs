/*
 * Holds the player's saved progress and the rules for gaining the fragments that unlock levels.
 * Fragments arrive directly through AddFragment, or as flat (id, count) pairs queued in
 * TempFragment and applied by ClearTemps. Each accepted addition saves through Caches and may
 * merge, which drops the count and unlocks the item's level. Item.Num reads counts through
 * Caches.info, so Caches.info must be this instance.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CacheInfo
{
    public int CurrLevel;
    public List<int> ArchLevels = new List<int>();
    public List<int> UnlockedLevels = new List<int>();
    public List<int> NewLevels = new List<int>();
    public List<int> RepeatLevels = new List<int>();
    public List<string> IApPurchases = new List<string>();

    public Dictionary<int,int> Fragments = new Dictionary<int, int>();
    /// <summary>
    /// Caches.Save mirrors Fragments here as alternating id, count values, because JsonUtility does
    /// not serialize dictionaries.
    /// </summary>
    public List<int> SaveFragment = new List<int>();
    public List<int> TempFragment = new List<int>();

    public List<int> Achievements = new List<int>();
    public List<int> AchRedTip = new List<int>();

    public List<long> LastBoxTime = new List<long>();

    public bool IsFreeHelped;
    public bool IsFreeDoubled;
    public bool IsFreeReceived;
    
    public bool IsVipRedTip;

    public int GetItemNum(int id)
    {
        int num;
        // A missing id leaves num at 0.
        Fragments.TryGetValue(id,out num);
        return num;
    }

    public void AddFragment(int fragId, int fragNum)
    {
        Item item = Items.GetItem(fragId);
        if(item == null) return;

        Level level = item.Level;
        // Only hidden levels that are neither unlocked nor finished collect fragments; anything
        // else returns without saving.
        if(level == null || !level.IsHidden || level.IsUnlocked || level.IsFinished)
        {
            return;
        }
        if(!Fragments.ContainsKey(fragId))
        {
            Fragments.Add(fragId,0);
        }
        Fragments[fragId] += fragNum;
        Caches.Save();
        if(Caches.autoMerge && IsCanMerge(fragId))
        {
            Merge(fragId);
        }
    }

    public void AddTempFragment(int fragId,int fragNum)
    {
        TempFragment.Add(fragId);
        TempFragment.Add(fragNum);

        Caches.Save();
    }

    public void AddTempFragment(List<int> drops)
    {
        TempFragment.AddRange(drops);
        Caches.Save();
    }

    public void ClearTemps()
    {
        if(TempFragment.Count == 0) return;

        var tempFrags = TempFragment;
        // The queue is swapped out first. Saves made inside AddFragment therefore store an empty
        // queue, and the same pairs are not applied again later.
        TempFragment = new List<int>();
        for (int i = 0; i < tempFrags.Count; i+=2)
        {
            AddFragment(tempFrags[i],tempFrags[i+1]);
        }
    }

    public bool IsCanMerge(int fragId)
    {
        Item item = Items.GetItem(fragId);
        return item != null && item.Num >= item.Max;
    }

    public void Merge(int fragId)
    {
        if(IsCanMerge(fragId))
        {
            Fragments.Remove(fragId);
            UnlockedLevels.AddOnly(Items.GetItem(fragId).LevelId);
            Caches.Save();
        }
    }

}
