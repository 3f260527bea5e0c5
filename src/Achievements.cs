/*
 * Builds the static achievement list from the "achievement" config table, one entry per row, each
 * with up to five level ids.
 */
using System.Collections.Generic;

public static class Achievements 
{
    public static List<Achievement> All = new List<Achievement>();

    public static void Load()
    {
        foreach (SafeDictionary<string, string> it in new ConfigReader("achievement"))
        {
            Achievement achievement = new Achievement
            {
                Id = it["id"],
                Name = it["name"],
                Score = it["score"]
            };
            achievement.parts.Add(it["parts1"]);
            achievement.parts.Add(it["parts2"]);
            achievement.parts.Add(it["parts3"]);
            achievement.parts.Add(it["parts4"]);
            achievement.parts.Add(it["parts5"]);
            // Missing or "0" cells convert to 0, so unused slots drop out: parts 4, 9, 0, 0, 0
            // leave [4, 9].
            achievement.parts.RemoveAll((part) => part == 0);
            All.Add(achievement);
        }
    }
}
