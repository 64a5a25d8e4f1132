/*
 * Builds the whole play scene in code and starts it: the constructor opens an engine session, has
 * Load run _Build, then runs one frame. _Build makes the camera rig, the managers, the player cube
 * and the level templates from Levels, then every UI panel, wiring each button's listener to the
 * manager method it drives. _BuildWorldMap then lays out the 3D level-select grid. The helpers Go,
 * Ui, Btn, Txt and Block make single objects, and anything built inside Prefab is built while
 * Engine.MakingTemplates is on. Show and _Find later locate objects by the names given here, so
 * renaming one changes what they find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It loads the main scene as the editor would have saved it (every
/// object the scripts look up or take in inspector fields, UI events wired), with worlds w1 and w2 of
/// small levels, then runs frames. Art is a blank placeholder.
/// </summary>
public partial class Game
{
    /// <summary>
    /// The root of the player cube, set in _Build; Show later reads its child 1 for the skin's name
    /// and its Inventory component.
    /// </summary>
    public GameObject player;
    /// <summary>
    /// The world-map camera, kept so OnScreen can project level buttons through it into screen
    /// pixels.
    /// </summary>
    public Camera listCamera;
    /// <summary>
    /// One mesh shared by every block, the player's skin and each carousel character; only its name
    /// and unit bounds are set, so it has a size but no vertices.
    /// </summary>
    static readonly Mesh cube = new Mesh { name = "Cube", bounds = new Bounds(Vector3.zero, Vector3.one) };
    /// <summary>
    /// A single shared material, so a change to its properties shows on every block, the background
    /// and the characters at once.
    /// </summary>
    static readonly Material blank = new Material(Shader.Find("Standard"));

    /// <summary>A new play session: the scene loaded, its Awake and OnEnable run, one frame done.</summary>
    public Game(bool testLocal = true)
    {
        Engine.NewSession(typeof(Swarm).Assembly);
        Engine.Load(() => _Build(testLocal));
        Engine.Frame();
    }

    /// <summary>
    /// Parenting uses worldPositionStays false, so positions set afterwards are local to the
    /// parent; a null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Go(string name, Transform parent, params Type[] types)
    {
        var g = new GameObject(name, types);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>
    /// UI objects get a RectTransform; passing active false makes a panel start hidden.
    /// </summary>
    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var g = Go(name, parent, typeof(RectTransform));
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// The listener is attached at build time, so invoking onClick from code runs the same method a
    /// press on the button would.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var b = Ui(name, parent).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Internal so Levels can place its grid blocks with it; collider false is used for the
    /// player's skin, whose parent carries the player's own trigger box.
    /// </summary>
    internal static GameObject Block(string name, Transform parent, Vector3 position, bool collider = true)
    {
        var g = Go(name, parent);
        g.transform.localPosition = position;
        g.AddComponent<MeshFilter>().mesh = cube;
        g.AddComponent<MeshRenderer>().sharedMaterial = blank;
        if (collider) g.AddComponent<BoxCollider>();
        return g;
    }

    /// <summary>
    /// The flag is on only while build runs; the finally turns it off even when build throws, so
    /// later objects are not made while it is still set.
    /// </summary>
    static GameObject Prefab(Func<GameObject> build)
    {
        Engine.MakingTemplates = true;
        try { return build(); } finally { Engine.MakingTemplates = false; }
    }

    /// <summary>
    /// Used with time 2 for the three death effects and 1 for the ground hit and the unlock effect.
    /// </summary>
    static GameObject Effect(string name, float time)
    {
        return Prefab(() => { var g = Go(name, null); g.AddComponent<DestroyWithTime>().time = time; return g; });
    }

    void _Build(bool testLocal)
    {
        var canvas = Go("Canvas", null, typeof(RectTransform), typeof(CanvasScaler), typeof(CustomScaleUI)).transform;

        // Camera: the rig follows the cube; the pivot turns and pans; the camera looks at the pivot.
        var rig = Go("CameraFollow", null).AddComponent<CameraFollow>();
        var pivot = Go("CameraPivot", null);
        pivot.AddComponent<CameraRotation>();
        pivot.transform.eulerAngles = new Vector3(0, 180, 0);
        var cam = Go("Main Camera", pivot.transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().nearClipPlane = 1;
        cam.transform.localPosition = new Vector3(0, 10, 10);
        // With the pivot at the origin turned 180 degrees, the camera's local (0, 10, 10) sits at
        // world (0, 10, -10), so LookRotation of its negation, (0, -10, 10), aims it down and
        // forward at the pivot.
        cam.transform.rotation = Quaternion.LookRotation(-cam.transform.position);
        rig.cameraRotation = pivot.transform;
        Go("Directional Light", null).AddComponent<Light>();
        var weather = Go("Weather", null);
        weather.AddComponent<Weather>();
        // Each weather kind is a named child of Weather and starts inactive.
        foreach (var w in new[] { "Rain", "Snow", "Fog" }) Go(w, weather.transform).SetActive(false);
        Go("GameManager", null).AddComponent<GameManager>();
        var swarm = Go("Swarm", null).AddComponent<Swarm>();
        var background = Go("Background", null);
        background.AddComponent<BackgroundMesh>();
        background.AddComponent<ColorBackground>().material = blank;

        var sound = Go("SoundManager", null);
        var sm = sound.AddComponent<SoundManager>();
        sm.audioSource = sound.GetComponent<AudioSource>();
        sm.backGroundSound = sound.AddComponent<AudioSource>();
        // Each clip is created from its name alone.
        sm.buttonClick = new AudioClip("buttonClick"); sm.step = new AudioClip("step"); sm.eatCoin = new AudioClip("eatCoin");
        sm.fallGround = new AudioClip("fallGround"); sm.fallWater = new AudioClip("fallWater"); sm.fallDown = new AudioClip("fallDown");
        sm.gameOver = new AudioClip("gameOver"); sm.unlock = new AudioClip("unlock"); sm.hitTrap = new AudioClip("hitTrap");
        sm.capture = new AudioClip("capture");
        sm.volMusic = 1; sm.volSFX = 1;

        Go("Analytic", null).AddComponent<Analytic>();
        Go("CoinTable", null).AddComponent<CoinTable>();
        Go("UnityAds", null).AddComponent<UnityAds>();
        Go("FPS", null).AddComponent<FPSDisplay>();
        Txt("Debugger", canvas).gameObject.AddComponent<Debugger>();

        // Player: the cube, child 0 its base, child 1 the skin; the save-me marker beside it.
        player = Go("Player", null);
        player.transform.position = new Vector3(0, 1, -50);
        var box = player.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A trigger 0.8 wide, so its half-size of 0.4 stays inside the 1-unit cell the cube stands
        // on.
        box.size = new Vector3(0.8f, 0.8f, 0.8f);
        var control = player.AddComponent<PlayerControl>();
        control.fallSpeed = 10;
        control.startDrag = 0.01f;
        var state = player.AddComponent<PlayerState>();
        // Base must be made before Skin: Base becomes child 0 and Skin child 1, and Show reads the
        // skin by that index.
        Go("Base", player.transform);
        Block("Skin", player.transform, Vector3.zero, false);
        // SaveMePoint is a separate root object rather than a child, so moving the cube does not
        // move it.
        state.debug = Go("SaveMePoint", null);
        state.dieEffect = Effect("DieEffect", 2); state.dieByWater = Effect("DieByWater", 2);
        state.dieByBullet = Effect("DieByBullet", 2); state.fallGround = Effect("FallGround", 1);
        rig.targetFollow = player.transform;

        var lm = Go("LevelManager", null).AddComponent<LevelManager>();
        lm.testLocal = testLocal;
        // A template that moves up 0.5 at speed 1 while turning at speed 90.
        lm.pointEndEffect = Prefab(() =>
        {
            var g = Go("PointEndEffect", null);
            var move = g.AddComponent<ObjectMove>();
            move.moveDirection = MoveDirection.up; move.distance = 0.5f; move.moveSpeed = 1;
            g.AddComponent<ObjectRotation>().speed = 90;
            return g;
        });
        lm.worlds = new List<World>();
        // Every world's level templates are built either way; with testLocal they go straight into
        // the manager's list, otherwise they are registered as a bundle under the world's name,
        // which is what Main's --bundles option selects.
        foreach (var world in Levels.worlds.Keys)
        {
            var levels = Levels.World(world);
            if (testLocal) lm.worlds.Add(new World { name = world, levels = levels });
            else AssetBundle.Register(world, levels.ToArray());
        }

        var guides = Go("Guides", canvas).AddComponent<Guides>();
        guides.isActive = true;
        guides.events = new List<GuideEvent>();
        // One guide template per gesture, in this order, so event i belongs to the i-th mode.
        foreach (var mode in new[] { Guideline.OffWhen.Swipe, Guideline.OffWhen.Rotate, Guideline.OffWhen.Pan, Guideline.OffWhen.Pinch })
        {
            // Read before Add, so it is the new event's position, 0 for Swipe up to 3 for Pinch,
            // and the GotIt button reports exactly that index to EventComplete.
            int index = guides.events.Count;
            guides.events.Add(new GuideEvent { nameEvent = "Guide" + mode, uiEvent = Prefab(() =>
            {
                var g = Go("Guide" + mode, null, typeof(RectTransform), typeof(SpriteRenderer));
                g.AddComponent<Guideline>().Mode = mode;
                Btn("GotIt", g.transform, () => Guides.instance.EventComplete(index));
                return g;
            }) });
        }

        swarm.NewLevel = guides.Init;
        var ui = Go("UIManager", null).AddComponent<UIManager>();
        var admob = Go("AdMob", null).AddComponent<AdMob>();
        var snapshot = Go("SnapshotShare", null).AddComponent<SnapshotShare>();

        // Main menu
        var main = Ui("Main", canvas);
        ui.main = main;
        var coinMain = Ui("CoinUImain", canvas);
        var coinText = Txt("CoinText", coinMain.transform);
        Btn("CoinCheat", coinMain.transform, () => CoinTable.instance.Change());
        Btn("WorldMap", main.transform, ui.OpenWorldLevel);
        Btn("About", main.transform, ui.About);
        Btn("Option", main.transform, ui.OptionButton);
        Btn("Shop", main.transform, ui.PurchaseButton);
        Btn("Worlds", main.transform, () => LevelManager.Instance.InitWorldDownLoad());
        Ui("DebugButton", main.transform).AddComponent<Button>();
        admob.bonus = Ui("Bonus", main.transform, false);
        Btn("FreeCoin", admob.bonus.transform, admob.BuyCoin);
        var quotes = Go("Quote", main.transform, typeof(RectTransform), typeof(Text)).AddComponent<Quotes>();
        quotes.quote = quotes.GetComponent<Text>();
        quotes.quotes = new string[0];

        // Character carousel, with the store beside it
        var list = Ui("PlayerList", canvas);
        ui.playerList = list;
        var scroll = list.AddComponent<ScrollRectSnap_CS>();
        var purchaser = list.AddComponent<Purchaser>();
        scroll.panel = (RectTransform)Ui("CharacterPanel", list.transform).transform;
        scroll.center = (RectTransform)Ui("Center", list.transform).transform;
        scroll.itemDistance = 300; scroll.speed = 30;
        scroll.effectUnlock = Effect("UnlockEffect", 1);
        scroll.playButton = Btn("Play", list.transform, ui.Play).gameObject;
        scroll.unlockButton = Btn("Unlock", list.transform, scroll.UnlockCharacterButton).gameObject;
        Txt("Price", scroll.unlockButton.transform);
        scroll.nameCharacter = Txt("CharacterName", list.transform);
        // Three characters: Cube with the default cost, Dice costing 50, and Gold costing 2 with
        // isBuyMoney set and its own store key.
        var characters = new[] { new Character { name = "Cube", keyStore = "" }, new Character { name = "Dice", cost = 50, keyStore = "" },
            new Character { name = "Gold", cost = 2, isBuyMoney = true, keyStore = "Gold" } };
        foreach (var ch in characters)
        {
            // The character's scene object is created here, inside the carousel panel, so the
            // array later given to scroll.bttn already refers to live objects.
            ch.character = Ui(ch.name, scroll.panel);
            ch.character.AddComponent<MeshFilter>().mesh = cube;
            ch.character.AddComponent<MeshRenderer>().sharedMaterial = blank;
            // Scale 40 blows the unit cube up to a visible size inside the UI panel.
            ch.character.transform.localScale = new Vector3(40, 40, 40);
            Ui("Lock", ch.character.transform);
        }
        scroll.bttn = characters;
        var bottom = Ui("ButtonsBottom", canvas);
        ui.buttonsBottom = bottom;

        // In game
        ui.inGame = Ui("InGame", canvas, false);
        // Back saves the level's state before leaving it, then removes the current guide event.
        Btn("Back", ui.inGame.transform, () => { LevelManager.Instance.SaveState(); ui.BackButtonLevel(); guides.DeleteEvent(); });
        Btn("Exit", ui.inGame.transform, ui.Exit);
        Btn("Capture", ui.inGame.transform, snapshot.CaptureInGame);
        var coinGame = Txt("CoinInGame", ui.inGame.transform);
        ui.contentInventory = Ui("Inventory", ui.inGame.transform).transform;
        ui.itemInventory = Prefab(() => Go("InventoryItem", null, typeof(RectTransform), typeof(Image)));
        // The main-menu coin label and the in-game one are handed over together, in that order.
        ui.coinTexts = new[] { coinText, coinGame };
        ui.rotationCamera = Ui("RotationCamera", canvas, false);
        // The pointer sits inside Compass inside RotationCamera, and RotateDrag passes it to
        // StartRotation.
        var pointer = Ui("Pointer", Ui("Compass", ui.rotationCamera.transform).transform);
        // The pivot's CameraRotation is fetched each time the button is clicked, not captured at
        // build time.
        Btn("RotateLeft", ui.rotationCamera.transform, () => pivot.GetComponent<CameraRotation>().ButtonClick(-1));
        Btn("RotateRight", ui.rotationCamera.transform, () => pivot.GetComponent<CameraRotation>().ButtonClick(1));
        Btn("RotateDrag", ui.rotationCamera.transform, () => pivot.GetComponent<CameraRotation>().StartRotation(pointer));

        // Game over and win
        ui.gameOverTable = Ui("GameOver", canvas, false);
        Btn("Retry", ui.gameOverTable.transform, state.Reset);
        Btn("SaveMeCoin", ui.gameOverTable.transform, state.SaveMeOfCoin);
        admob.buttonVideo = Btn("SaveMeVideo", ui.gameOverTable.transform, admob.SaveMe);
        Btn("Home", ui.gameOverTable.transform, ui.BackButtonLevel);
        Btn("ShareGameOver", ui.gameOverTable.transform, snapshot.Share);
        ui.winTable = Ui("Win", canvas, false);
        Btn("Next", ui.winTable.transform, swarm.NextLevel);
        Btn("ShareWin", ui.winTable.transform, snapshot.Share);
        ui.reviewText = Txt("Review", ui.winTable.transform);
        ui.totalCoinSlider = Ui("TotalCoin", ui.winTable.transform).AddComponent<Slider>();
        snapshot.captureMain = Ui("CaptureMain", canvas, false);
        snapshot.captureInGame = Ui("CaptureInGame", canvas, false);
        var frame = Ui("CaptureFrame", snapshot.captureInGame.transform);
        Btn("ShareCapture", frame.transform, snapshot.Share);
        Btn("BackCapture", frame.transform, snapshot.BackShareInGame);
        // Index 0 is the picture on the main capture panel, index 1 the frame on the in-game
        // capture panel.
        snapshot.images = new[] { Ui("Picture", snapshot.captureMain.transform).AddComponent<Image>(), frame.AddComponent<Image>() };

        // About and feedback
        ui.aboutTable = Ui("AboutTable", canvas, false);
        var mail = ui.aboutTable.AddComponent<MailFeedback>();
        mail.bonus = Ui("MailBonus", ui.aboutTable.transform);
        mail.sendButton = Btn("Send", ui.aboutTable.transform, mail.Send);
        // Lives on the main menu but opens the About table, where the mail form is.
        mail.coinFree = Btn("CoinFree", main.transform, ui.About);
        mail.message = Ui("Message", ui.aboutTable.transform).AddComponent<InputField>();
        Btn("Facebook", ui.aboutTable.transform, ui.LinkFaceBook);
        Btn("Twitter", ui.aboutTable.transform, ui.LinkTweet);
        Btn("BackAbout", ui.aboutTable.transform, ui.BackAbout);

        // Options
        ui.optionTable = Ui("OptionTable", canvas, false);
        var option = ui.optionTable.AddComponent<OptionUI>();
        // Makes a toggle on the options table whose listener drops the new bool and calls the
        // setter with no argument.
        Func<string, UnityAction, Toggle> toggle = (name, set) =>
        {
            var t = Ui(name, ui.optionTable.transform).AddComponent<Toggle>();
            t.onValueChanged.AddListener(on => set());
            return t;
        };
        option.toggleSound = toggle("Sound", option.SetMusicVolume);
        option.toggleAudio = toggle("Audio", option.SetEffectVolume);
        option.toggleWeather = toggle("WeatherToggle", option.SetWeather);
        option.toggleShadow = toggle("Shadow", option.SetShadow);
        option.swipe = Ui("Swipe", ui.optionTable.transform).AddComponent<Slider>();
        // The swipe setting ranges from 0.05 to 0.3.
        option.swipe.minValue = 0.05f; option.swipe.maxValue = 0.3f;
        option.swipe.onValueChanged.AddListener(v => option.SetSwipe());
        Btn("BackOption", ui.optionTable.transform, ui.OptionBack);

        // Shop
        ui.purchaseTable = Ui("PurchaseTable", canvas, false);
        foreach (var pack in Purchaser.coinPacks.Keys)
        {
            // A fresh local per pack, so each button's lambda buys its own pack id instead of the
            // last one.
            string id = pack;
            Btn("Coin" + id, ui.purchaseTable.transform, () => purchaser.BuyCoin(id));
        }
        admob.buttonBuyCoin = Btn("VideoCoin", ui.purchaseTable.transform, admob.BuyCoin);
        Btn("Restore", ui.purchaseTable.transform, purchaser.RestorePurchases).gameObject.AddComponent<HideButton>();
        Btn("BackPurchase", ui.purchaseTable.transform, ui.PurchaseBack);

        // World downloads
        ui.worldTable = Ui("WorldTable", canvas, false);
        ui.contentWorld = Ui("WorldContent", ui.worldTable.transform).transform;
        Btn("BackWorlds", ui.worldTable.transform, () => { ui.worldTable.SetActive(false); ui.ActiveMain(true); });
        // The world-item template wires its own button to its ItemWorldDownLoad and gets a
        // WorldName text child.
        ui.itemWorldDownLoad = Prefab(() =>
        {
            var g = Go("WorldItem", null, typeof(RectTransform));
            var item = g.AddComponent<ItemWorldDownLoad>();
            g.AddComponent<Button>().onClick.AddListener(item.OnClick);
            Go("WorldName", g.transform, typeof(RectTransform), typeof(Text));
            return g;
        });
        ui.notification = Ui("Notification", canvas, false);
        ui.fade = Ui("Fade", canvas, false).AddComponent<Image>();

        // Built last, because _BuildWorldMap looks the Canvas up by name.
        _BuildWorldMap(ui);
    }

    /// <summary>The world map: level buttons in 3D far below the game, a group a world, seen by their own
    /// camera.</summary>
    void _BuildWorldMap(UIManager ui)
    {
        var camRig = Go("ListCameraRig", null);
        // The map sits at y = -200, far below the levels; the rig stands 15 units in front of it,
        // and its camera, with no rotation, looks along +z toward it.
        camRig.transform.position = new Vector3(3, -200, -15);
        listCamera = Go("ListCamera", camRig.transform).AddComponent<Camera>();
        listCamera.gameObject.AddComponent<CameraUI>();
        ui.listLevel = Go("ListLevel", null);
        ui.listLevel.transform.position = new Vector3(0, -200, 0);
        // Scale 0.01 turns the 200-unit button spacing into 2 world units and each 100-unit
        // collider into 1.
        ui.listLevel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        var view = ui.listLevel.AddComponent<Scrollview3D>();
        view.panel = (RectTransform)Ui("LevelPanel", ui.listLevel.transform).transform;
        view.center = (RectTransform)Ui("LevelCenter", ui.listLevel.transform).transform;
        view.speed = 30;
        var create = ui.listLevel.AddComponent<CreateLevelButton>();
        create.numberList = new List<GameObject>();
        // Nine templates named Number1 to Number9, built from n = 0 to 8; n is copied so each
        // lambda keeps its own value.
        for (int i = 0; i < 9; i++)
        {
            int n = i;
            create.numberList.Add(Prefab(() => Go("Number" + (n + 1), null)));
        }
        var buttons = new List<GameObject>();
        // x runs across all worlds: a three-level world placed first gets its group at 0 and
        // buttons at 0, 200 and 400, the inner loop leaves x at 600, and the extra 200 puts the
        // next group at 800, one empty slot apart.
        float x = 0;
        foreach (var world in Levels.worlds)
        {
            // Drops the key's first letter, so w1 gives World1.
            var group = Ui("World" + world.Key.Substring(1), view.panel);
            group.transform.localPosition = new Vector3(x, 0, 0);
            for (int i = 0; i < world.Value.Length; i++, x += 200)
            {
                // w1's buttons are Level0, Level1 and so on; other worlds carry their key as a
                // prefix, such as w2Level0.
                var b = Ui((world.Key == "w1" ? "Level" : world.Key + "Level") + i, group.transform);
                b.transform.localPosition = new Vector3(i * 200, 0, 0);
                var lb = b.AddComponent<LevelButton>();
                // The level index as text, the same form Levels.World uses when it links one level
                // to the next.
                lb.worldName = world.Key; lb.levelName = i.ToString();
                b.AddComponent<BoxCollider>().size = new Vector3(100, 100, 10);
                // Number becomes child 0; Show reports a level as unlocked when this child is
                // active.
                Ui("Number", b.transform);
                buttons.Add(b);
            }
            x += 200;
        }
        view.bttn = buttons.ToArray();
        var pulse = ui.listLevel.AddComponent<AnimationButtonLevel>();
        pulse.speed = 0.01f; pulse.offset = 0.2f; pulse.timeDelay = 0.2f;
        // Hidden only after all its components are added.
        ui.listLevel.SetActive(false);
        // GameObject.Find sees only active objects, and the Canvas is active here.
        ui.backListLevel = Ui("BackListLevel", GameObject.Find("Canvas").transform, false);
        ui.backListLevel.AddComponent<Button>().onClick.AddListener(ui.BackButtonLevel);
    }
}
