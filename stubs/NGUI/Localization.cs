// Stand-in for NGUI's Localization: the text of each key per language, read as NGUI does from the Resources text asset
// "Localization" (Localization.txt in the Resources folder; CSV: a "KEY,<Language1>,<Language2>,..." header, then a row per key).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string[]> rows;
    static string[] languages;
    static string current;
    static int column;
    static string loadedFrom;

    /// <summary>The selected language; NGUI remembers it in PlayerPrefs "Language". Setting it relabels every UILocalize.</summary>
    public static string language
    {
        get
        {
            Ensure();
            return current;
        }
        set
        {
            Ensure();
            if (current == value) return;
            Select(value);
            PlayerPrefs.SetString("Language", value);
            foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>()) loc.OnLocalize();
        }
    }

    /// <summary>The key's text in the selected language; the key itself when it has no row.</summary>
    public static string Get(string key)
    {
        Ensure();
        string[] row;
        if (key != null && rows.TryGetValue(key, out row) && column < row.Length) return row[column];
        return key;
    }

    public static string Format(string key, params object[] parameters) { return string.Format(Get(key), parameters); }

    /// <summary>(Re)reads the table when the Resources folder is not the one read last, and selects the remembered language.</summary>
    static void Ensure()
    {
        if (loadedFrom != Resources.folder) Load();
        if (current == null) Select(PlayerPrefs.GetString("Language", "English"));
    }

    /// <summary>Selects the named column; an unknown name selects the first language.</summary>
    static void Select(string name)
    {
        column = System.Array.IndexOf(languages, name);
        if (column < 0) column = 0;
        current = column < languages.Length ? languages[column] : name;
    }

    static void Load()
    {
        rows = new Dictionary<string, string[]>();
        languages = new string[0];
        current = null;
        loadedFrom = Resources.folder;
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null) return;
        List<List<string>> table = ReadCsv(asset.text);
        if (table.Count == 0) return;
        languages = table[0].GetRange(1, table[0].Count - 1).ToArray();
        for (int i = 1; i < table.Count; i++)
            if (table[i].Count > 0 && table[i][0].Length > 0)
                rows[table[i][0]] = table[i].GetRange(1, table[i].Count - 1).ToArray();
    }

    /// <summary>CSV: fields split by commas; a quoted field may hold commas, line breaks and doubled quotes; "\n" in a field is a line break.</summary>
    static List<List<string>> ReadCsv(string text)
    {
        var table = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0; }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0;
                if (row.Count > 1 || row[0].Length > 0) table.Add(row);
                row = new List<string>();
            }
            else field.Append(c);
        }
        row.Add(field.ToString().Replace("\\n", "\n"));
        if (row.Count > 1 || row[0].Length > 0) table.Add(row);
        return table;
    }
}
