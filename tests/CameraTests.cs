/*
 * Drives whole play sessions and checks the camera rig, first-play guide prompts, debug mode,
 * weather and level effects. Each test starts a game with Start or Play.Level, sends scripted
 * inputs with game.Do and advances time with Engine.Frames. It then asserts on scene objects found
 * by name, on PlayerPrefs and on files in DataFolder.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

public class CameraTests
{
    /// <summary>
    /// The pivot is found by name on every read, so after a level reload the asserts see the pivot
    /// the scene now holds rather than a stale reference.
    /// </summary>
    static Transform Pivot => GameObject.Find("CameraPivot").transform;

    [Fact]
    public void TheCameraTurnsFollowsPansZoomsAndResetsOnLevelLoad()
    {
        var game = Play.Level(0);
        var level = LevelManager.Instance.data.transform;
        float ground = level.GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z;
        // The expected field of view is twice the angle, in degrees, whose tangent is the ground's
        // depth over the camera-to-level distance, plus 10. A depth of 10 at a distance of 10
        // gives 2 × 45 + 10 = 100. The assert compares to one decimal place.
        float fitted = 2 * Mathf.Atan(ground / Vector3.Distance(Camera.main.transform.position, level.position)) * Mathf.Rad2Deg + 10;
        Assert.Equal(fitted, One<CameraFollow>().fieldOfView, 1);
        game.Do("rotate -1080");
        // eulerAngles.y is reported within 0 to 360, so the yaw is checked after wrapping, rounded
        // to whole degrees.
        Assert.Equal(270f, Pivot.eulerAngles.y, 0);
        Assert.InRange(GameObject.Find("Pointer").GetComponent<RectTransform>().anchoredPosition.x, -276, -272);
        game.Do("hold RotateRight 1");
        Assert.True(Pivot.eulerAngles.y > 271);
        game.Do("swipe up");
        Assert.Equal(game.player.transform.position, One<CameraFollow>().transform.position);
        game.Do("pan left");
        Assert.NotEqual(Vector3.zero, Pivot.position);
        game.Do("click Back");
        game.Do("click Play");
        // Leaving through Back and playing again must put the panned pivot back at the origin and
        // its yaw at 180.
        Assert.Equal(Vector3.zero, Pivot.position);
        Assert.Equal(180f, Pivot.eulerAngles.y, 0);
    }

    [Fact]
    public void APinchZoomsWithinTwentyAndSeventy()
    {
        var game = Play.Level(0);
        float fov = Camera.main.fieldOfView;
        game.Do("pinch in");
        Assert.True(Camera.main.fieldOfView < fov - 4);
        // The test counts on eight more pinches in and twelve out overshooting each limit, so
        // exact values of 20 and 70 show that the field of view is clamped.
        for (int i = 0; i < 8; i++) game.Do("pinch in");
        Assert.Equal(20f, One<CameraFollow>().fieldOfView);
        for (int i = 0; i < 12; i++) game.Do("pinch out");
        Assert.Equal(70f, One<CameraFollow>().fieldOfView);
    }

    [Fact]
    public void TheFirstUnseenPromptShowsHidesTheWeatherAndGoesAfterItsGesture()
    {
        var game = Start();
        game.Do("click Play");
        Assert.True(Active("GuideSwipe(Clone)"));
        Assert.All(GameObject.Find("Weather").transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        game.Do("swipe up");
        game.Do("wait 4");
        Assert.False(Active("GuideSwipe(Clone)"));
        // Completing event 1 by hand must leave the GuideRotate flag at 0, so that event does not
        // mark the rotate prompt as seen.
        Guides.instance.EventComplete(1);
        Assert.Equal(0, PlayerPrefs.GetInt("GuideRotate"));
        game.Do("click Back");
        game.Do("click Play");
        game.Do("click GotIt");
        Assert.Equal(1, PlayerPrefs.GetInt("GuideSwipe"));
        game.Do("click Back");
        game.Do("click Play");
        Assert.True(Active("GuideRotate(Clone)"));
        Assert.False(Active("GuideSwipe(Clone)"));
        game.Do("rotate 300");
        game.Do("wait 5");
        Assert.False(Active("GuideRotate(Clone)"));
    }

    [Fact]
    public void DebugModeClearsSavesTheLogKeepsFiveLinesAndChangeAddsCoins()
    {
        var game = Start();
        game.Do("click CoinCheat");
        Assert.Equal(1000, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        game.Do("click DebugButton");
        Assert.True(Swarm.Instance.debugTest);
        Assert.False(PlayerPrefs.HasKey(CoinTable.COIN_KEY));
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(DataFolder, Inventory.SAVE_FILENAME)));
        for (int i = 1; i <= 6; i++) Debugger.Instance.ShowLog("line " + i);
        // Six lines go in and only the last five remain, each after a newline; carriage returns
        // are stripped so the check holds under either line ending.
        Assert.Equal("\nline 2\nline 3\nline 4\nline 5\nline 6", Text("Debugger").Replace("\r", ""));
        // With its object destroyed, logging through Debugger.Instance and running a frame must
        // still raise no errors.
        Object.DestroyImmediate(One<Debugger>().gameObject);
        Assert.Empty(Errors(() => { Debugger.Instance.ShowLog("line 7"); Engine.Frame(); }));
        Assert.Matches(@"ms \(\d+ fps\)", GUI.labels.Single());
    }

    [Fact]
    public void WeatherPicksOneChildOrNoneAndNoneWhenOff()
    {
        Start();
        var weather = One<Weather>();
        var seen = Enumerable.Range(0, 60).Select(i =>
        {
            weather.Init();
            return weather.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        }).ToList();
        // Sixty random draws are expected to hit both zero and one active child, and there must
        // never be more than one.
        Assert.Contains(0, seen);
        Assert.Contains(1, seen);
        Assert.DoesNotContain(seen, n => n > 1);
        PlayerPrefs.SetInt(OptionUI.KEY_WEATHER, 0);
        weather.ActiveWeather();
        weather.DeactiveWeather();
        for (int i = 0; i < 10; i++) weather.Init();
        Assert.All(weather.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void TheLevelsEffectsRunAndGoAfterTheirTime()
    {
        var game = Play.Level(1);
        var end = GameObject.Find("PointEndEffect(Clone)").transform;
        var bob = end.position.y;
        var spin = end.eulerAngles.y;
        Engine.Frames(0.3f);
        Assert.NotEqual(bob, end.position.y);
        Assert.NotEqual(spin, end.eulerAngles.y);
        var far = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.farClipPlane - 100));
        // The background mesh must hold, exactly, the world point at the bottom-left of the view,
        // 100 units short of the far clip plane.
        Assert.Contains(far, GameObject.Find("Background").GetComponent<MeshFilter>().mesh.vertices);
        Assert.Equal(Color.black, LevelManager.Instance.data.transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
        Assert.Equal(0.1f, One<CanvasScaler>().matchWidthOrHeight);
        game.Do("swipe up");
        game.Do("swipe up");
        game.Swipe("left");
        Engine.Frames(0.5f);
        Assert.True(Active("FallGround(Clone)"));
        game.Do("wait 1");
        Assert.False(Active("FallGround(Clone)"));
        game.Do("click Back");
        game.Do("click WorldMap");
        var button = GameObject.Find("Level0").transform;
        var scales = Enumerable.Range(0, 30).Select(i => { Engine.Frame(); return button.localScale.y; }).Distinct().Count();
        Assert.True(scales > 1);
    }
}
