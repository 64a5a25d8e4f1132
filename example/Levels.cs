using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Worlds w1 and w2, drawn as maps: each row a line of cells, the first row the farthest (+z). Between
/// them the levels of w1 hold every kind of block.
/// </summary>
public static class Levels
{
    // # floor, P player point, c coin, W block one up, E end point, e end point one up, L elevator,
    // D elevator above that comes down each turn, M mover, w water, B bullet, I item "key",
    // T trigger "key", t trigger with no id, X gate opened by T, Y block moved by t, v floor two down,
    // . nothing
    public static readonly Dictionary<string, string[][]> worlds = new Dictionary<string, string[][]>
    {
        { "w1", new[] {
            new[] { "#E#", "#c#", "#cW", "#P#" },
            new[] { "vWe.", ".L..", "wPD.", ".#M.", "B###" },
            new[] { ".E..", ".X.Y", ".Tt.", ".I..", ".P.." } } },
        { "w2", new[] { new[] { "#E.", "#c#", "P##" } } },
    };

    /// <summary>The level prefabs of a world; the last level's end point leads to the other world.</summary>
    public static List<GameObject> World(string name)
    {
        var levels = new List<GameObject>();
        var maps = worlds[name];
        Engine.MakingTemplates = true;
        for (int i = 0; i < maps.Length; i++)
            levels.Add(_Level(i, maps[i], i + 1 < maps.Length ? new LevelData { worldName = name, levelName = (i + 1).ToString() }
                : new LevelData { worldName = name == "w1" ? "w2" : "w1", levelName = "0" }));
        Engine.MakingTemplates = false;
        return levels;
    }

    static GameObject _Block(string name, Transform parent, float x, float y, float z)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        g.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        g.AddComponent<BoxCollider>();
        return g;
    }

    static T _Mover<T>(GameObject g, Direction direction, int countMove, int speed) where T : Mover
    {
        var m = g.AddComponent<T>();
        m.direction = direction; m.countMove = countMove; m.boxSize = 3; m.speedMove = speed;
        return m;
    }

    static GameObject _Level(int index, string[] map, LevelData next)
    {
        var level = new GameObject("Level" + index);
        level.AddComponent<LevelState>();
        int rows = map.Length, cols = map[0].Length;
        var ground = new GameObject("Ground");
        ground.transform.SetParent(level.transform, false);
        ground.transform.localPosition = new Vector3(0, -0.6f, 0);
        ground.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(cols, 0, rows)) };
        ground.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        ground.AddComponent<ModifyMaterial>();
        GameObject triggerKey = null, triggerFree = null;
        Interactive gate = null, block = null;
        var t = level.transform;
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < cols; c++)
            {
                char k = map[r][c];
                float x = c - (cols - 1) / 2f, z = (rows - 1) / 2f - r;
                if ("#PcWeDBIX".IndexOf(k) >= 0) _Block("Floor", t, x, 0, z);
                if (k == 'P')
                {
                    var p = new GameObject("PlayerPoint") { tag = PlayerState.POINT_PLAYER_TAG };
                    p.transform.SetParent(t, false);
                    p.transform.localPosition = new Vector3(x, 1, z);
                }
                if (k == 'c')
                {
                    var coin = _Block("Coin", t, x, 1, z);
                    coin.tag = PlayerState.COIN_TAG;
                    coin.GetComponent<BoxCollider>().isTrigger = true;
                    coin.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    coin.AddComponent<Coin>();
                }
                if (k == 'W') _Block("Block", t, x, 1, z);
                if (k == 'v') _Block("Pit", t, x, -2, z);
                if (k == 'E' || k == 'e')
                {
                    var end = _Block("EndPoint", t, x, k == 'e' ? 1 : 0, z).AddComponent<EndPoint>();
                    end.nextLevel = next;
                }
                if (k == 'L') _Mover<Elevator>(_Block("Elevator", t, x, 0, z), Direction.Up, 1, 5);
                if (k == 'D') _Mover<Elevator>(_Block("Crusher", t, x, 2, z), Direction.Down, 1, 5).isTurnBase = true;
                if (k == 'M') _Mover<Mover>(_Block("Mover", t, x, 0, z), Direction.Left, 1, 5);
                if (k == 'w')
                {
                    var water = _Block("Water", t, x, -0.4f, z);
                    water.tag = PlayerState.WATER_TAG;
                    water.GetComponent<BoxCollider>().isTrigger = true;
                    water.transform.localScale = new Vector3(1, 0.2f, 1);
                }
                if (k == 'B')
                {
                    var bullet = _Block("Bullet", t, x, 1, z);
                    bullet.tag = PlayerState.ENEMY_TAG;
                    bullet.GetComponent<BoxCollider>().isTrigger = true;
                    bullet.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    var loop = bullet.AddComponent<LoopMover>();
                    loop.boxSize = 3;
                    loop.points = new[] { new GameObject("PointA").transform, new GameObject("PointB").transform };
                    loop.points[0].SetParent(t, false); loop.points[0].localPosition = new Vector3(x, 1, z);
                    loop.points[1].SetParent(t, false); loop.points[1].localPosition = new Vector3(x + cols - 1 - c, 1, z);
                }
                if (k == 'I')
                {
                    var item = _Block("Item", t, x, 1, z);
                    item.GetComponent<BoxCollider>().isTrigger = true;
                    item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    item.AddComponent<Item>().id = "key";
                }
                if (k == 'T' || k == 't')
                {
                    var trigger = _Block("Trigger", t, x, 0, z);
                    trigger.AddComponent<ITrigger>().id = k == 'T' ? "key" : string.Empty;
                    if (k == 'T') triggerKey = trigger; else triggerFree = trigger;
                }
                if (k == 'X') gate = _Mover<Interactive>(_Block("Gate", t, x, 1, z), Direction.Up, 3, 10);
                if (k == 'Y') block = _Mover<Interactive>(_Block("Lift", t, x, 1, z), Direction.Up, 3, 10);
            }
        if (gate != null) gate.iTrigger = triggerKey;
        if (block != null) block.iTrigger = triggerFree;
        return level;
    }
}
