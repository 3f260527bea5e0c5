/*
 * List and array helpers. AddOnly appends only values not already present, and Push, Peek and Pop
 * use the end of a List as a stack.
 */
using System.Collections.Generic;

public static class ListHelper
{
    public static void AddOnly<T>(this List<T> ts,T value)
    {
        if (ts.Contains(value)) return;

        ts.Add(value);
    }

    public static T Peek<T>(this List<T> ts)
    {
        // Peek and Pop return default(T) on an empty list, while Front and Back throw there.
        if (ts.Count == 0)
            return default(T);
        return ts[ts.Count - 1];
    }

    public static void Push<T>(this List<T> ts, T value)
    {
        ts.Add(value);
    }

    public static T Pop<T>(this List<T> ts)
    {
        if(ts.Count > 0)
        {
            T rtn = ts.Peek<T>();
            ts.RemoveAt(ts.Count - 1);
            return rtn;
        }
        return default(T);
    }

    public static T Front<T>(this List<T> ts)
    {
        return ts[0];
    }

    public static T Back<T>(this List<T> ts)
    {
        return ts[ts.Count - 1];
    }

    public static T Front<T>(this T[] ts)
    {
        return ts[0];
    }

    public static T Back<T>(this T[] ts)
    {
        return ts[ts.Length - 1];
    }


}
