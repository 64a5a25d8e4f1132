using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class Game
{
    /// <summary>Runs the scene, taking typed lines: click NAME, toggle NAME, slide NAME V, type NAME TEXT,
    /// swipe up|down|left|right, pan up|down|left|right, pinch in|out, rotate PIXELS (a drag on the compass),
    /// hold NAME SECONDS, tap X Y, wait SECONDS, show. Start with --bundles for worlds from
    /// downloaded bundles (the product's default) instead of the editor's local levels.</summary>
    public static void Main(string[] args)
    {
        var game = new Game(!args.Contains("--bundles"));
        Engine.Frames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Console.Write(game.Do(line)); }
            catch (Exception e) { Console.WriteLine("cannot: " + e.Message); }
        }
    }

    /// <summary>An active object by its name, or a button by its label.</summary>
    static GameObject _Find(string name)
    {
        var g = GameObject.Find(name) ?? UnityEngine.Object.FindObjectsOfType<Button>()
            .FirstOrDefault(b => b.GetComponentsInChildren<Text>().Any(t => t.text == name))?.gameObject;
        if (g == null) throw new ArgumentException("no active object named " + name);
        return g;
    }

    /// <summary>Does one typed line as a player would, then lets the game run; returns what show prints.</summary>
    public string Do(string line)
    {
        var w = line.Trim().Split(new[] { ' ' }, 3);
        string arg = w.Length > 1 ? w[1] : "";
        Func<string, float> number = x => float.Parse(x, CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "click":
                var b = _Find(arg).GetComponent<Button>();
                if (b.interactable) b.onClick.Invoke();
                break;
            case "toggle": var t = _Find(arg).GetComponent<Toggle>(); t.isOn = !t.isOn; break;
            case "slide": _Find(arg).GetComponent<Slider>().value = number(w[2]); break;
            case "type": _Find(arg).GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
            case "swipe": Swipe(arg); break;
            case "pan": case "pinch": TwoFingers(w[0], arg); break;
            case "rotate": Rotate(number(arg)); break;
            case "hold": Hold(_Find(arg).GetComponent<Button>(), number(w[2])); break;
            case "tap": Tap(number(arg), number(w[2])); break;
            case "wait": Engine.Frames(number(arg)); return "";
            case "show": return Show();
            default: throw new ArgumentException("unknown command " + w[0]);
        }
        Engine.Frames(1.5f);
        return "";
    }

    static void _Touch(TouchPhase phase, Vector2 position, Vector2 delta)
    {
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta });
        Engine.Frame();
    }

    /// <summary>A finger's swipe across the middle of the screen: 50 pixels a frame, ten frames.</summary>
    public void Swipe(string direction, int frames = 10)
    {
        var d = direction == "up" ? new Vector2(0, 50) : direction == "down" ? new Vector2(0, -50)
            : direction == "left" ? new Vector2(-50, 0) : direction == "right" ? new Vector2(50, 0) : throw new ArgumentException(direction);
        var p = new Vector2(540, 960) - d * 5;
        _Touch(TouchPhase.Began, p, Vector2.zero);
        for (int i = 0; i < frames; i++) { p = p + d; _Touch(TouchPhase.Moved, p, d); }
        _Touch(TouchPhase.Ended, p, Vector2.zero);
    }

    static void _Touches(TouchPhase phase, Vector2 a, Vector2 b, Vector2 da, Vector2 db)
    {
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = a, deltaPosition = da },
            new Touch { fingerId = 1, phase = phase, position = b, deltaPosition = db });
        Engine.Frame();
    }

    /// <summary>Two fingers, 300 pixels each: pan up|down|left|right moves them together, pinch in moves
    /// them apart (zooms in), pinch out moves them together.</summary>
    public void TwoFingers(string gesture, string direction)
    {
        bool apart = gesture == "pinch" && direction == "in";
        Vector2 a = new Vector2(apart ? 440 : 140, 960), b = new Vector2(apart ? 640 : 940, 960), da, db;
        if (gesture == "pinch") { da = new Vector2(apart ? -6 : 6, 0); db = da * -1; }
        else da = db = direction == "up" ? new Vector2(0, 6) : direction == "down" ? new Vector2(0, -6)
            : direction == "left" ? new Vector2(-6, 0) : new Vector2(6, 0);
        _Touches(TouchPhase.Began, a, b, Vector2.zero, Vector2.zero);
        for (int i = 0; i < 50; i++) { a = a + da; b = b + db; _Touches(TouchPhase.Moved, a, b, da, db); }
        _Touches(TouchPhase.Ended, a, b, Vector2.zero, Vector2.zero);
    }

    /// <summary>A finger pressed on the compass drags the given pixels sideways and is held there.</summary>
    public void Rotate(float pixels)
    {
        var p = new Vector2(540, 150);
        _Touch(TouchPhase.Began, p, Vector2.zero);
        _Find("RotateDrag").GetComponent<Button>().onClick.Invoke();
        for (int i = 1; i <= 10; i++) _Touch(TouchPhase.Moved, p + new Vector2(pixels * i / 10, 0), new Vector2(pixels / 10, 0));
        Engine.Frames(20);
        _Touch(TouchPhase.Ended, p + new Vector2(pixels, 0), Vector2.zero);
    }

    /// <summary>A finger holds a button down for the given seconds.</summary>
    public void Hold(Button button, float seconds)
    {
        _Touch(TouchPhase.Began, new Vector2(100, 150), Vector2.zero);
        button.onClick.Invoke();
        Engine.Frames(seconds);
        _Touch(TouchPhase.Ended, new Vector2(100, 150), Vector2.zero);
    }

    public void Tap(float x, float y)
    {
        _Touch(TouchPhase.Began, new Vector2(x, y), Vector2.zero);
        _Touch(TouchPhase.Ended, new Vector2(x, y), Vector2.zero);
    }

    /// <summary>What the screen would show: the active panels and their texts, the coins, the level and
    /// the cube's cell, the camera.</summary>
    public string Show()
    {
        var s = new StringWriter();
        var canvas = GameObject.Find("Canvas").transform;
        var panels = canvas.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => c.name).ToList();
        if (UIManager.instance.listLevel.activeSelf) panels.Add("ListLevel");
        s.WriteLine("panels: " + string.Join(", ", panels));
        foreach (var text in canvas.GetComponentsInChildren<Text>().Where(x => x.text != ""))
            s.WriteLine("  " + text.name + ": " + text.text.Replace(Environment.NewLine, " | ").Trim(' ', '|'));
        foreach (var field in canvas.GetComponentsInChildren<InputField>())
            s.WriteLine("  " + field.name + ": " + field.text);
        foreach (var button in canvas.GetComponentsInChildren<Button>().Where(x => !x.interactable))
            s.WriteLine("  " + button.name + ": off");
        s.WriteLine("coins: " + PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        var lm = LevelManager.Instance;
        var pos = player.transform.position;
        s.WriteLine("level: " + (lm.data == null ? "none" : lm.worldName + "/" + lm.levelName) + "  state: " + PlayerState.gameState
            + "  cube: " + pos + " " + player.transform.GetChild(1).name + "  inventory: " + string.Join(",", player.GetComponent<Inventory>().item ?? new System.Collections.Generic.List<string>()));
        var cam = Camera.main;
        var pivot = GameObject.Find("CameraPivot").transform;
        s.WriteLine("camera: turned " + pivot.eulerAngles.y.ToString("F0") + "  field of view " + cam.fieldOfView.ToString("F1")
            + "  pivot " + pivot.position);
        var guide = GameObject.Find("Guides").transform.Cast<Transform>().FirstOrDefault(g => g.gameObject.activeSelf);
        if (guide != null) s.WriteLine("tutorial: " + guide.name);
        if (GUI.labels.Count > 0) s.WriteLine("label: " + GUI.labels[0]);
        foreach (var level in UnityEngine.Object.FindObjectsOfType<LevelButton>())
            s.WriteLine("  " + level.name + (level.transform.GetChild(0).gameObject.activeSelf ? " unlocked" : " locked")
                + " at " + OnScreen(level.transform).x.ToString("F0") + " " + OnScreen(level.transform).y.ToString("F0"));
        return s.ToString();
    }

    /// <summary>Where the world map's camera shows an object on the screen.</summary>
    public Vector2 OnScreen(Transform t)
    {
        Vector3 p = listCamera.transform.InverseTransformPoint(t.position);
        float scale = Screen.height / 2f / p.z / (float)Math.Tan(listCamera.fieldOfView * Mathf.Deg2Rad / 2f);
        return new Vector2(Screen.width / 2f + p.x * scale, Screen.height / 2f + p.y * scale);
    }
}
