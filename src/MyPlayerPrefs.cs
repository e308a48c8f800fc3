/*
 * Wraps PlayerPrefs and keeps an index of every key it reads or writes, tagged with I, F or S,
 * stored as one string under KeysList. The index lets callers list stored keys through GetKeyList,
 * which PlayerPrefs alone cannot do. Init loads the index on first use, and every typed accessor
 * registers its key first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyPlayerPrefs
{
    /// <summary>
    /// Maps each key to its type tag. Stays null until Init parses KeysList.
    /// </summary>
    private static Dictionary<string, string> idx;

    //make record to all key
    private static void reg(string key, string typ)
    {
        Init();
        // Known keys return early, so KeysList is rewritten only when a new key appears.
        if (idx.ContainsKey(key))
            return;
        idx.Add(key, typ);
        SaveKeyList();
    }

    private static void SaveKeyList()
    {
        // The whole index is rewritten on each new or deleted key, as "key;type|key;type". A key
        // containing ';' or '|' breaks parsing in Init.
        string keyList = string.Empty;

        foreach (var item in idx)
        {
            if (keyList != string.Empty)
                keyList += "|";
            keyList += item.Key + ";" + item.Value;
        }

        PlayerPrefs.SetString("KeysList", keyList);

    }
    //init
    internal static void Init()
    {
        if (idx == null)
        {
            idx = new Dictionary<string, string>();
            var keyList = PlayerPrefs.GetString("KeysList", string.Empty);
            if (keyList != string.Empty)
            {
                var keys = keyList.Split('|');
                foreach (var str in keys)
                {
                    var arrStr = str.Split(';');
                    idx.Add(arrStr[0], arrStr[1]);
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy, so callers may delete keys while looping over the result.
    /// </summary>
    internal static KeyValuePair<string, string>[] GetKeyList()
    {
        Init();
        List<KeyValuePair<string, string>> rv = new List<KeyValuePair<string, string>>();
        foreach (var item in idx)
        {
            rv.Add(item);
        }
        return rv.ToArray();

    }

    internal static void SetInt(string key, int val)
    {
        reg(key, "I");
        PlayerPrefs.SetInt(key, val);
    }

    /// <summary>
    /// Reads also register the key, so a key can be in the index without ever having been stored.
    /// </summary>
    internal static int GetInt(string key)
    {
        return GetInt(key, 0);
    }
    internal static int GetInt(string key, int val)
    {
        reg(key, "I");
        return PlayerPrefs.GetInt(key, val);
    }

    internal static void SetFloat(string key, float val)
    {
        reg(key, "F");
        PlayerPrefs.SetFloat(key, val);
    }

    internal static float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }
    internal static float GetFloat(string key, float val)
    {
        reg(key, "F");
        return PlayerPrefs.GetFloat(key, val);
    }
    internal static void SetString(string key, string val)
    {
        reg(key, "S");
        PlayerPrefs.SetString(key, val);
    }
    internal static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }
    internal static string GetString(string key, string val)
    {
        reg(key, "S");
        return PlayerPrefs.GetString(key, val);
    }

    /// <summary>
    /// Neither reads nor changes the index.
    /// </summary>
    internal static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll also removes KeysList, so clearing the in-memory index leaves both
    /// empty.
    /// </summary>
    internal static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
        if(idx != null)
        idx.Clear();
    }
    internal static void DeleteKey(string Key)
    {
        PlayerPrefs.DeleteKey(Key);
        // Init loads the index if it has not been loaded yet.
        Init();
        idx.Remove(Key);
        SaveKeyList();

    }

    internal static void Save()
    {
        PlayerPrefs.Save();
    }
}
