using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Saves the game's [Serializable] data as binary files in Application.persistentDataPath, under the
/// names the callers give.
/// </summary>
public static class FileData
{
    static string _Path(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    /// <summary>
    /// Returns null when there is no file of that name.
    /// </summary>
    public static T LoadFile<T>(string name) where T : class
    {
        if (!File.Exists(_Path(name)))
            return null;
        using (FileStream file = File.OpenRead(_Path(name)))
        {
            return new BinaryFormatter().Deserialize(file) as T;
        }
    }

    public static void SaveFile<T>(T data, string name)
    {
        using (FileStream file = File.Create(_Path(name)))
        {
            new BinaryFormatter().Serialize(file, data);
        }
    }

    /// <summary>
    /// Deletes the saves; downloaded worlds (.cr) stay.
    /// </summary>
    public static void ClearSaveFile()
    {
        foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        {
            if (Path.GetExtension(file) != ".cr")
                File.Delete(file);
        }
    }
}
