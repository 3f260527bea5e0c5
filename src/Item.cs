/// <summary>
/// A fragment item tied to one level. Num is the saved fragment count until the level unlocks, then
/// equals Max; Progress and ProgressString both derive from Num.
/// </summary>
public class Item
{
    public int Id { get; set; }
    public int Max { get; set; }
    public Res Icon { get; set; }
    public int LevelId { get; set; }

    Level _level;
    public Level Level
    {
        get
        {
            // A null lookup is not cached, so it is retried on the next read.
            if(_level == null) _level = Levels.GetLevel(LevelId);
            return _level;
        }
    }
    public string Name {
        get
        {
            return Level.Title;
        }
    }

    public int Num {
        get
        {
            if (!Level.IsUnlocked)
            {
                return Caches.info.GetItemNum(Id);
            }
            return Max;
        }
    }

    public string ProgressString
    {
        get
        {
            return string.Format("{0}/{1}",Num, Max);
        }
    }

    public float Progress
    {
        get
        {
            return Num * 1.0f / Max;
        }
    }
}
