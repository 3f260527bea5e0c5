/*
 * Loads translated strings from text resources and answers key lookups. The static constructor
 * reads the language list and loads the first listed language as the fallback dictionary. It then
 * tries to switch to the device language. Get looks a key up in the current dictionary, then in
 * the fallback, and otherwise returns the key itself. SwitchLanguage replaces the current
 * dictionary and stores the choice in player prefs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
    static readonly List<string> mLanguages = new List<string>();
    static readonly Dictionary<string, string> mDefaultDictionary = new Dictionary<string, string>();
    /// <summary>
    /// This stays null until SwitchLanguage accepts a language, and until then Get relies on the
    /// fallback alone.
    /// </summary>
    static Dictionary<string, string> mDictionary = null;

    static readonly string ResPath = "Language/";
    static string mDefaultLanguage = "English";
    static string mCurrLanguage = "English";
    static readonly string mPrefsKey = "Language";

    static Localization()
    {
        // This must run before the fallback loads, because it replaces mDefaultLanguage with the
        // first listed language.
        LoadLanguages("Localization", mLanguages);
        LoadDictionary(mDefaultLanguage, mDefaultDictionary);

        // A device language that is not in the list is ignored, which leaves only the fallback.
        SwitchLanguage(Application.systemLanguage.ToString());
    }

    static void LoadLanguages(string file, List<string> vs)
    {
        using (StringReader sr = new StringReader(Resources.Load<TextAsset>(ResPath + file).text))
        {
            while (sr.Peek() > 0)
            {
                vs.Add(sr.ReadLine());
            }
            if (vs.Count == 0)
            {
                vs.Add(mDefaultLanguage);
            }
            mCurrLanguage = mDefaultLanguage = vs[0];
        }
    }

    static void LoadDictionary(string file, Dictionary<string, string> keyValues)
    {
        char[] splitWord = new char[] { '=' };
        using (StringReader sr = new StringReader(Resources.Load<TextAsset>(ResPath + file).text))
        {
            while (sr.Peek() > 0)
            {
                string line = sr.ReadLine();
                if (line == null) return;

                if (line.StartsWith("//")) continue;

                // Splits at the first '=' only, so "IDS_A = x=y" gives key IDS_A and value "x=y".
                // A line with an empty side yields one part and is skipped.
                string[] strArray = line.Split(splitWord, 2, StringSplitOptions.RemoveEmptyEntries);
                if (strArray.Length == 2)
                {
                    string key = strArray[0].Trim();
                    string value = strArray[1].Trim().Replace("\\n", "\n");
                    // If a key repeats, its last value wins.
                    keyValues[key] = value;
                }
            }
        }
    }

    public static void SwitchLanguage(string lang)
    {
        if (!mLanguages.Contains(lang)) return;

        // The fallback dictionary is reused here rather than loaded again.
        if (lang == mDefaultLanguage)
        {
            mCurrLanguage = mDefaultLanguage;
            mDictionary = mDefaultDictionary;
        }
        else if (mCurrLanguage != lang)
        {
            mCurrLanguage = lang;
            mDictionary = new Dictionary<string, string>();
            LoadDictionary(lang, mDictionary);
        }

        PlayerPrefs.SetString(mPrefsKey, mCurrLanguage);
    }

    public static string Get(string key)
    {
        if (key == null) return "";

        if (string.IsNullOrEmpty(key)
            || !key.StartsWith("IDS_"))
        {
            return key;
        }

        string value;
        if (null != mDictionary)
        {
            if (mDictionary.TryGetValue(key, out value))
            {
                return value;
            }
        }
        if (null != mDefaultDictionary)
        {
            if (mDefaultDictionary.TryGetValue(key, out value))
            {
                return value;
            }
        }

        return key;
    }
};
