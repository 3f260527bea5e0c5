/*
 * Loads fragment items from the "item" config table into a static map keyed by id.
 */
using System.Collections.Generic;

public static class Items
{
    public static Dictionary<int,Item> All = new Dictionary<int, Item>();

    public static void Load()
    {
        foreach (SafeDictionary<string, string> it in new ConfigReader("item"))
        {
            Item item = new Item
            {
                Id = it["id"],
                Max = it["num"],
                Icon = "UI/" + it["icon"],
                LevelId = it["levelid"]
            };
            // A repeated id makes Dictionary.Add throw.
            All.Add(item.Id, item);
        }
    }

    public static Item GetItem(int id)
    {
        Item value;
        All.TryGetValue(id,out value);
        // An unknown id is logged as an error and returns null.
        if(value == null) UnityEngine.Debug.LogError(string.Format("Item No Found {0}",id));
        return value;
    }
}
