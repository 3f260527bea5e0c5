/*
 * An achievement is a set of level ids. It is finished once its id is saved in Caches.info, and it
 * can be received when every listed level is finished.
 */
using System.Collections.Generic;

public class Achievement
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int Score { get; set; }
    public bool IsFinished { get { return Caches.info.Achievements.Contains(Id); } }
    /// <summary>
    /// An empty parts list gives 0 == 0, so such an achievement can always be received.
    /// </summary>
    public bool IsCanReceived { get { return CurrParts == parts.Count; } }
    public int CurrParts
    {
        get
        {
            int nums = 0;
            foreach (var item in parts)
            {
                Level level = Levels.GetLevel(item);
                if (level != null && level.IsFinished)
                {
                    ++nums;
                }
            }
            return nums;
        }
    }
    public List<int> parts = new List<int>();
}
