using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does, in a data folder of the test's own.</summary>
public static class Session
{
    public static Game Start(string data = null)
    {
        data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        return new Game();
    }

    public static string DataFolder => Application.persistentDataPath;
    public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    public static bool Active(string name) => GameObject.Find(name) != null;
    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
