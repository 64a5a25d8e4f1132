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
    public static string Text(string name) =>
        GameObject.Find(name).GetComponent<Text>()?.text ?? GameObject.Find(name).GetComponent<InputField>().text;
    public static bool Active(string name) => GameObject.Find(name) != null;
    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    /// <summary>The errors the game logged (an exception in a message among them) while the action ran.</summary>
    public static string[] Errors(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString().Split('\n').Where(l => l.StartsWith("Error")).ToArray();
    }
}

public static class Play
{
    /// <summary>Starts the game with the given level of w1 saved as the one being played, and plays it.</summary>
    public static Game Level(int level)
    {
        var game = Session.Start();
        FileData.SaveFile(new LevelData { worldName = "w1", levelName = level.ToString() }, LevelManager.FILE_DATA_LEVEL_NAME);
        game.Do("click Play");
        return game;
    }

    public static Vector3 Cube(this Game game) => game.player.transform.position;
    public static T[] InLevel<T>() => LevelManager.Instance.data.GetComponentsInChildren<T>(true);
    public static Transform PlainMover => InLevel<Mover>().First(m => m.GetType() == typeof(Mover)).transform;
    public static Interactive Gate(string id) => InLevel<Interactive>().First(i => i.iTrigger.GetComponent<ITrigger>().id == id);
    public static bool Played(string clip) => SoundManager.instance.audioSource.played.Contains(clip);
}
