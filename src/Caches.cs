/*
 * Persists the single CacheInfo in PlayerPrefs as JSON and keeps it consistent on load. Load
 * restores the info or creates it, then rebuilds fragment counts by replaying the saved pairs
 * through the fragment rules. It repairs the current level, syncs purchases and the daily box
 * times, then saves and grants theme fragments. Save needs info to be set, and every save also
 * reports the summed score of ArchLevels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public static class Caches
{
    public static CacheInfo info = null;
    public static string key = "Cache_1.2";
    public static bool autoMerge = true;

    public static void Save()
    {
        // The list is rebuilt from scratch so the flat pairs match Fragments exactly.
        info.SaveFragment.Clear();
        foreach(var kv in info.Fragments)
        {
            info.SaveFragment.Add(kv.Key);
            info.SaveFragment.Add(kv.Value);
        }
        var jsonStr = JsonUtility.ToJson(info,true);
        Debug.Log("Cache Save: "+jsonStr.Replace("\n","").Replace(" ",""));
        PlayerPrefs.SetString(key, jsonStr);
        int arch = 0;
        foreach(var archId in info.ArchLevels)
        {
            Level level = Levels.GetLevel(archId);
            if(level != null)
            {
                // Each level counts at least 1: scores 0 and 5 report 6.
                arch += Mathf.Max(1,level.Score);
            }
        }
        GameCenterManager.GetInstance().ReportScore("Score",arch);
    }

    public static void Load()
    {
        try
        {
            var jsonStr = PlayerPrefs.GetString(key);

            Debug.Log("Cache Load: "+jsonStr.Replace("\n","").Replace(" ",""));
            info = JsonUtility.FromJson<CacheInfo>(jsonStr);
        }
        catch(Exception e)
        {
            Debug.Log(e.Message); 
        }
        // A failed read or a null result falls back to empty progress.
        if(info == null)
        {
            info = new CacheInfo();
        }

        // Counts are replayed from SaveFragment through ClearTemps, which reapplies the
        // hidden-level checks and auto-merge. The copy into TempFragment happens before the first
        // save clears SaveFragment.
        info.Fragments.Clear();
        info.TempFragment.AddRange(info.SaveFragment);
        info.ClearTemps();

        Level level = Levels.GetLevel(info.CurrLevel);
        if(level == null || level.IsFinished)
        {
           // A missing or finished current level is replaced by the next normal level.
           info.CurrLevel = Levels.NextNormal();
        }

        info.IApPurchases.RemoveAll((s) => {
            // Drops purchases not in IapIds.All; the loop below then re-adds every product the
            // store reports as subscribed.
            return Array.IndexOf(IapIds.All,s) < 0;
        });
        foreach(IapId iapId in IapIds.All)
        {
            if(IAPManager.Instance.CheckIsSubscribed(iapId))
            {
                info.IApPurchases.AddOnly(iapId);
            }
        }

        if(info.LastBoxTime.Count > 0)
        {
            var boxDate = TimeUtils.FromTimeStamp(info.LastBoxTime.Back()).ToLocalTime();
            Debug.Log("Box Date: " + boxDate.Date + " -- "+System.DateTime.Now.ToLocalTime().Date);
            // Box times are kept only if the latest entry falls on today's local date; any other
            // day clears them all.
            if( !boxDate.Date.Equals(System.DateTime.Now.ToLocalTime().Date) )
            {
                info.LastBoxTime.Clear();
            }
        }

        Save();
        CheckThemeFragments(0);

        Debug.Log("Cache Load End");
    }

    public static void CheckThemeFragments(int themeId)
    {
        Debug.LogFormat("Cache CheckThemeFragments: {0}",themeId);
        // 0 means every theme. Queued fragments are applied once, after all themes are checked.
        if(themeId == 0)
        {
            for(int i = 0; i < Themes.Count; ++i)
            {
                CheckThemeFragments(Themes.GetThemeByIdx(i));
            }
        }
        else
        {
            CheckThemeFragments(Themes.GetTheme(themeId));
        }
        info.ClearTemps();
    }

    static void CheckThemeFragments(Theme theme)
    {
        if(theme == null || !theme.IsUnlocked) return;

        bool isFinishedNormal = true;
        foreach(Level level in theme.Levels)
        {
            if(level.IsNormal)
            {
                if(!level.IsFinished)
                {
                    isFinishedNormal = false;
                    break;
                }
            }
        }
        if(isFinishedNormal)
        {
            foreach(Level level in theme.Levels)
            {
                if(level.IsHidden)
                {
                    // Once every normal level of an unlocked theme is finished, each hidden level
                    // that is still locked, unfinished and without fragments gets one fragment
                    // queued.
                    if(!level.IsFinished && !level.IsUnlocked && level.Fragment.Num == 0)
                    {
                        info.AddTempFragment(level.FragmentId,1);
                        Debug.LogFormat("Cache CheckThemeFragments: {0} Add: {1}", theme.Id, level.FragmentId);
                    }
                }
            }
        }
    }
}
