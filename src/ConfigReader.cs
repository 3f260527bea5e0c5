/*
 * Reads a comma- or tab-separated text asset from Resources/Config and yields each data row as a
 * dictionary keyed by the header row.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigReader : IEnumerable<SafeDictionary<string, string>>
{
    string[] allline;
    string[] title;

    //resPath begin from Config folder,don't need extename
    public ConfigReader(string resPath)
    {
        string content = Resources.Load<TextAsset>("Config/" + resPath).text;
        // Carriage returns are stripped so CRLF files split into the same lines as LF files.
        allline = content.Replace("\r", "").Split('\n');
        title = allline[0].Split(new char[] { ',', '\t' });
    }

    public IEnumerator<SafeDictionary<string, string>> GetEnumerator()
    {
        for(int i = 1; i < allline.Length; i++)
        {
            var line = allline[i];
            var content = line.Split(new char[] { ',', '\t' });

            // Rows whose first cell is blank, including a trailing empty line, are skipped.
            if (string.IsNullOrWhiteSpace(content[0])) continue;

            yield return ToDictionary(title, content);
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public static SafeDictionary<string,string> ToDictionary(string[] title,string[] content)
    {
        SafeDictionary<string, string> dic = new SafeDictionary<string, string>();
        // Pairing stops at the shorter of header and row, and ends at the first blank header.
        // Headers starting with '#' are skipped, and a repeated header makes Add throw.
        for (int i = 0; i < title.Length && i < content.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(title[i]))
            {
                break;
            }

            if (title[i].StartsWith("#",System.StringComparison.Ordinal))
                continue;

            dic.Add(title[i], content[i]);
        }
        return dic;
    }
}
