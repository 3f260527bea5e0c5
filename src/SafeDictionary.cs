/*
 * Lets config cells be read leniently. A missing key yields a null value instead of throwing,
 * wrapped in a Safe that converts the text to strings, numbers, arrays, colors or vectors. Blank
 * text and a lone "0" both count as empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SafeDictionary<K,V> : Dictionary<K,V> where V : class
{
    new public Safe<V> this[K k]
    {
        get
        {
            V v;
            TryGetValue(k, out v);
            // Set reuses one static wrapper per V, so each lookup overwrites the previous result.
            // Convert it before the next lookup, or Clone it to keep it.
            return Safe<V>.Set(v);
        }
    }
}

public class Safe<V> where V : class 
{
    public Safe(V v)
    {
        this.value = v;
    }

    private V value;
    
    static private Safe<V> safeV = new Safe<V>(default(V));
    static public Safe<V> Set(V v)
    {
        safeV.value = v;
        return safeV;
    }

    public bool IsEmpty
    {
        get { return string.IsNullOrWhiteSpace(ToString()); }
    }

    #region Override
    public override string ToString()
    {
        if (value == null) return "";
        string rtn = value.ToString().Trim();
        // Whitespace and "0" both become "", so IsEmpty is true for them and for a missing key.
        if (string.IsNullOrWhiteSpace(rtn) || rtn == "0") return "";
        return rtn;
    }

    public string ToString(string defaultValue)
    {
        string rtn = ToString();
        if (!string.IsNullOrWhiteSpace(rtn)) return rtn;
        return defaultValue;
    }

    public Safe<V> Clone()
    {
        return new Safe<V>(value);
    }

    #region ImplicitConvert
    public static implicit operator string(Safe<V> v)
    {
        return v.ToString();
    }

    public static implicit operator IapId(Safe<V> v)
    {
        return v.ToString();
    }

    public static implicit operator Res(Safe<V> v)
    {
        return v.ToString();
    }

    public static implicit operator bool(Safe<V> v)
    {
        // Goes through the int conversion: "1" gives true, while "0", blank or missing give false.
        return Convert.ToBoolean((int)v);
    }

    public static implicit operator int(Safe<V> v)
    {
        // Empty text falls back to "0", so missing cells read as 0; non-numeric text makes Convert
        // throw.
        return Convert.ToInt32(v.ToString("0"));
    }

    public static implicit operator float(Safe<V> v)
    {
        return Convert.ToSingle(v.ToString("0"), CultureInfo.InvariantCulture);
    }

    static public implicit operator string[](Safe<V> v)
    {
        return v.ToString().Split(';');
    }

    static public implicit operator int[](Safe<V> v)
    {
        // Each ';'-separated piece follows the int rule, so "3;;5" gives [3, 0, 5].
        return Array.ConvertAll<string, int>(v.ToString().Split(';'),(s) => Safe<string>.Set(s));
    }

    static public implicit operator float[](Safe<V> v)
    {
        return Array.ConvertAll<string, float>(v.ToString().Split(';'),(s) => Safe<string>.Set(s));
    }

    static public implicit operator Color(Safe<V> v)
    {
        Color color;
        if (!ColorUtility.TryParseHtmlString(v.ToString(),out color))
        {
            // Text that the HTML color parser rejects becomes red.
            color = Color.red;
        }
        return color;
    }

    static public implicit operator Vector3(Safe<V> v)
    {
        Vector3 vector3 = new Vector3();
        if (v != null)
        {
            var xyz = v.ToString().Split(new char[]{',',';'});
            // Only exactly three parts, separated by ',' or ';' as in "1;0;2.5", set the vector;
            // any other count leaves it zero.
            if(xyz.Length == 3)
            {
                vector3.x = float.Parse(xyz[0], CultureInfo.InvariantCulture);
                vector3.y = float.Parse(xyz[1], CultureInfo.InvariantCulture);
                vector3.z = float.Parse(xyz[2], CultureInfo.InvariantCulture);
            }
        }
        return vector3;
    }
    #endregion
    #endregion


}
