/*
 * Loads trophy definitions from the "trophy" config into the static All list in file order, with
 * icon paths under UI/.
 */
using System.Collections.Generic;

public class Trophy
{
    public int Id { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 图片(未点亮/点亮)
    /// </summary>
    public Res Icon { get; set; }

    /// <summary>
    /// 需求分数
    /// </summary>
    public int Score { get; set; }
}

public static class Trophys
{
    /// <summary>
    /// Shared list filled by Load; entries keep config order, each with a name, a UI icon path and
    /// a required score.
    /// </summary>
    public static List<Trophy> All = new List<Trophy>();

    public static void Load()
    {
        foreach (var item in new ConfigReader("trophy"))
        {
            var trophy = new Trophy
            {
                Id = item["id"],
                Name = item["name"],
                Icon = "UI/" + item["icon"],
                Score = item["socre"]
            };
            
            All.Add(trophy);
        }
    }
}
