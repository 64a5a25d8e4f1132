/*
 * Turns character maps into level templates. World walks one world's maps, building each through
 * _Level while Engine.MakingTemplates is on and giving each level a LevelData for where its end
 * point leads. _Level centres the grid on the level origin, places blocks through Game.Block by
 * the legend, and sets up movers through _Mover. Gates and lifts are linked to their triggers only
 * after the whole map has been read.
 */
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
        // Level i leads to level i + 1 of the same world; the last leads to level 0 of the other,
        // any name but w1 going to w1. So w1's level 2 leads to w2/0, and w2's only level leads to
        // w1/0.
        for (int i = 0; i < maps.Length; i++)
            levels.Add(_Level(i, maps[i], i + 1 < maps.Length ? new LevelData { worldName = name, levelName = (i + 1).ToString() }
                : new LevelData { worldName = name == "w1" ? "w2" : "w1", levelName = "0" }));
        Engine.MakingTemplates = false;
        return levels;
    }

    /// <summary>
    /// Every mover gets boxSize 3; direction, move count and speed come from the caller.
    /// </summary>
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
        // The column count comes from the first row, so every row must be at least that long or
        // map[r][c] throws.
        int rows = map.Length, cols = map[0].Length;
        var ground = new GameObject("Ground");
        ground.transform.SetParent(level.transform, false);
        // The ground mesh has only bounds, cols wide and rows deep, and sits 0.6 below the cells'
        // floor blocks.
        ground.transform.localPosition = new Vector3(0, -0.6f, 0);
        ground.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(cols, 0, rows)) };
        ground.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        ground.AddComponent<ModifyMaterial>();
        // The last T and t cells seen, and the last X and Y; when a map holds several of one kind,
        // only the last is kept.
        GameObject triggerKey = null, triggerFree = null;
        Interactive gate = null, block = null;
        var t = level.transform;
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < cols; c++)
            {
                char k = map[r][c];
                // Centres the grid: in w1's first map (4 rows, 3 columns) cell r = 0, c = 0 lands
                // at x = -1, z = 1.5, and its P at r = 3, c = 1 lands at x = 0, z = -1.5.
                float x = c - (cols - 1) / 2f, z = (rows - 1) / 2f - r;
                // These local helpers capture the current cell's x and z.
                GameObject _Block(string name, float y) => Game.Block(name, t, new Vector3(x, y, z));
                GameObject _Trigger(string name, string tag, float y, Vector3 scale)
                {
                    var g = _Block(name, y);
                    g.tag = tag;
                    g.GetComponent<BoxCollider>().isTrigger = true;
                    g.transform.localScale = scale;
                    return g;
                }
                // These kinds stand on a floor block; E, L, M, T and t are themselves the block at
                // height 0, Y sits at height 1 with nothing under it, and w and v lie lower.
                if ("#PcWeDBIX".IndexOf(k) >= 0) _Block("Floor", 0);
                if (k == 'P')
                {
                    var p = new GameObject("PlayerPoint") { tag = PlayerState.POINT_PLAYER_TAG };
                    p.transform.SetParent(t, false);
                    // One up, the height at which the player cube stands.
                    p.transform.localPosition = new Vector3(x, 1, z);
                }
                if (k == 'c')
                {
                    _Trigger("Coin", PlayerState.COIN_TAG, 1, new Vector3(0.5f, 0.5f, 0.5f)).AddComponent<Coin>();
                }
                if (k == 'W') _Block("Block", 1);
                if (k == 'v') _Block("Pit", -2);
                if (k == 'E' || k == 'e')
                {
                    var end = _Block("EndPoint", k == 'e' ? 1 : 0).AddComponent<EndPoint>();
                    end.nextLevel = next;
                }
                if (k == 'L') _Mover<Elevator>(_Block("Elevator", 0), Direction.Up, 1, 5);
                // Starts two up, above its floor block, and is the only mover with isTurnBase set.
                if (k == 'D') _Mover<Elevator>(_Block("Crusher", 2), Direction.Down, 1, 5).isTurnBase = true;
                if (k == 'M') _Mover<Mover>(_Block("Mover", 0), Direction.Left, 1, 5);
                if (k == 'w')
                {
                    _Trigger("Water", PlayerState.WATER_TAG, -0.4f, new Vector3(1, 0.2f, 1));
                }
                if (k == 'B')
                {
                    // Point B is at the row's last column: w1's second map has B at c = 0 of 4
                    // columns, so A is at x = -1.5 and B at -1.5 + 3 = 1.5. Both points are
                    // children of the level, not of the bullet.
                    var loop = _Trigger("Bullet", PlayerState.ENEMY_TAG, 1, new Vector3(0.5f, 0.5f, 0.5f)).AddComponent<LoopMover>();
                    loop.boxSize = 3;
                    loop.points = new[] { new GameObject("PointA").transform, new GameObject("PointB").transform };
                    loop.points[0].SetParent(t, false); loop.points[0].localPosition = new Vector3(x, 1, z);
                    loop.points[1].SetParent(t, false); loop.points[1].localPosition = new Vector3(x + cols - 1 - c, 1, z);
                }
                if (k == 'I')
                {
                    _Trigger("Item", "Untagged", 1, new Vector3(0.5f, 0.5f, 0.5f)).AddComponent<Item>().id = "key";
                }
                if (k == 'T' || k == 't')
                {
                    var trigger = _Block("Trigger", 0);
                    trigger.AddComponent<ITrigger>().id = k == 'T' ? "key" : string.Empty;
                    if (k == 'T') triggerKey = trigger; else triggerFree = trigger;
                }
                // Gate and lift both move up 3 at speed 10; linking waits for the loop's end
                // because in w1's third map the X row comes before the T row.
                if (k == 'X') gate = _Mover<Interactive>(_Block("Gate", 1), Direction.Up, 3, 10);
                if (k == 'Y') block = _Mover<Interactive>(_Block("Lift", 1), Direction.Up, 3, 10);
            }
        // A gate or lift in a map without its matching trigger gets null.
        if (gate != null) gate.iTrigger = triggerKey;
        if (block != null) block.iTrigger = triggerFree;
        return level;
    }
}
