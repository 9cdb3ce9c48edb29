/*
 * Reads the table once, on first use of the class, and answers lookups by key from the column that
 * matches the current language. Unknown keys come back unchanged, and their extras come back
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Strings of Resources/Localization.txt: tab-separated, a first row KEY, Extra, then one column per language.
/// </summary>
public static class Localization
{
    static readonly string[][] rows = (Resources.Load("Localization") as TextAsset).text
        .Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('\t')).ToArray();

    static readonly Dictionary<string, string[]> byKey = rows.Skip(1).ToDictionary(row => row[0]);

    public static readonly string[] knownLanguages = rows[0].Skip(2).ToArray();

    public static string language = "English";

    public static string Get(string key)
    {
        string[] row;
        // The column is found in the header row, so with KEY, Extra, English, Russian, English
        // reads column 2.
        return byKey.TryGetValue(key, out row) ? row[System.Array.IndexOf(rows[0], language)] : key;
    }

    public static string GetExtra(string key)
    {
        string[] row;
        return byKey.TryGetValue(key, out row) ? row[1] : "";
    }
}
