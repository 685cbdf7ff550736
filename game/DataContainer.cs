using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the current data set. The set is named by its postfix ("A" or "B") and read through
/// DataBuilder from GameData_&lt;postfix&gt;.bytes beside the program on first use; the player's
/// record kept in PlayerPrefs is attached to it.
/// </summary>
public static class DataContainer<T> where T : global::Data.Root
{
    static T data;
    static string postfix = "A";

    public static T Data
    {
        get
        {
            if (data == null)
            {
                Load();
            }
            return data;
        }
    }

    public static string GetPostfix()
    {
        return postfix;
    }

    public static void SetPostfix(string _postfix)
    {
        postfix = _postfix;
    }

    public static void Reload()
    {
        data = null;
        Load();
    }

    static void Load()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "GameData_" + postfix + ".bytes");
        using (FileStream stream = File.OpenRead(path))
        {
            data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
        }
        if (data.gameData == null)
        {
            data.gameData = new global::Data.GameData();
        }
        data.gameData.LoadContext();
    }
}
