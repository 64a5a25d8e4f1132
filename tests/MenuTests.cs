/*
 * Exercises the menus through scripted clicks, swipes, toggles, sliders and typed text: the world
 * map and its locks, buying and wearing a character, options kept in PlayerPrefs, and the feedback
 * form with its coin reward and social links. Persistence is checked by starting a second game on
 * the same DataFolder or by reading saved files through FileData.
 */
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;
using static Session;

public class MenuTests
{
    /// <summary>
    /// A level counts as unlocked when the first child of its map button is active.
    /// </summary>
    internal static bool Unlocked(string level) => GameObject.Find(level).transform.GetChild(0).gameObject.activeSelf;
    static void TapLevel(Game game, string level)
    {
        // The button's world position is turned into screen coordinates and tapped, then 1.5
        // seconds of frames run before the caller checks the result.
        var p = game.OnScreen(GameObject.Find(level).transform);
        game.Tap(p.x, p.y);
        Engine.Frames(1.5f);
    }

    [Fact]
    public void TheWorldMapPlaysAnUnlockedLevelAndGoesBack()
    {
        var game = Start();
        game.Do("click WorldMap");
        Assert.True(Unlocked("Level0"));
        TapLevel(game, "Level0");
        Assert.Equal("0", LevelManager.Instance.levelName);
        Assert.True(Active("InGame"));
        game.Do("click Exit");
        Assert.True(Active("ListLevel"));
        Assert.Null(LevelManager.Instance.data);
        game.Do("click BackListLevel");
        Assert.True(Active("Main"));
        Assert.False(Active("ListLevel"));
        // Saving a last-played entry that names world w9 must not make opening the world map log
        // any error.
        FileData.SaveFile(new LevelData { worldName = "w9", levelName = "0" }, LevelManager.FILE_DATA_LEVEL_NAME);
        Assert.Empty(Errors(() => game.Do("click WorldMap")));
    }

    [Fact]
    public void ALockedLevelDoesNothingAndDebugModeUnlocksAll()
    {
        var game = Start();
        game.Do("click WorldMap");
        Assert.False(Unlocked("Level2"));
        TapLevel(game, "Level2");
        Assert.Null(LevelManager.Instance.data);
        game.Do("click BackListLevel");
        game.Do("click DebugButton");
        game.Do("click WorldMap");
        Assert.True(Unlocked("Level2"));
    }

    [Fact]
    public void ACharacterIsUnlockedWithCoinsChosenAndWorn()
    {
        var game = Start();
        game.Do("swipe left");
        Assert.Equal("as Dice", Text("CharacterName"));
        Assert.Equal("50 c", Text("Price"));
        game.Do("click Unlock");
        Assert.True(Active("Unlock"));
        Assert.True(Play.Played("hitTrap"));
        // With 60 coins the 50-coin unlock succeeds and 60 − 50 = 10 are left; the earlier try,
        // with no coins, failed with the hitTrap sound.
        CoinTable.instance.SaveCoin(60);
        game.Do("click Unlock");
        Assert.False(Active("Unlock"));
        Assert.Equal(10, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        game.Do("swipe left");
        Assert.Equal("1.99 $", Text("Price"));
        game.Do("swipe right");
        game.Do("click Play");
        // Swiping back to the unlocked character and pressing Play saves its index, 1, as the
        // selection and puts its model under the player.
        Assert.Equal(1, FileData.LoadFile<CharactersData>(ScrollRectSnap_CS.CHARACTERS_FILE).characterSelected);
        Assert.Equal("Dice(Clone)", game.player.transform.GetChild(1).name);
    }

    [Fact]
    public void OptionsAreSavedAppliedAndKeptOverARestart()
    {
        var game = Start();
        game.Do("click Option");
        game.Do("toggle Sound");
        game.Do("toggle Audio");
        game.Do("toggle Shadow");
        game.Do("slide Swipe 0.2");
        Assert.Equal(0f, SoundManager.instance.backGroundSound.volume);
        Assert.Equal(0f, SoundManager.instance.volSFX);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        Assert.Equal(0.2f, game.player.GetComponent<PlayerControl>().limitDrag);
        game.Do("toggle WeatherToggle");
        // Starting again on the same DataFolder must bring back the sound and shadow settings, and
        // the weather toggled off above keeps every weather child inactive in play.
        game = Start(DataFolder);
        Assert.Equal(0f, SoundManager.instance.backGroundSound.volume);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        game.Do("click Play");
        Assert.All(GameObject.Find("Weather").transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        game.Do("click Back");
        game.Do("click Option");
        Assert.False(GameObject.Find("Sound").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Equal(0.2f, GameObject.Find("Swipe").GetComponent<UnityEngine.UI.Slider>().value);
    }

    [Fact]
    public void FeedbackIsPostedOncePaysCoinsAndLinksOpen()
    {
        var game = Start();
        Assert.StartsWith("\"", Text("Quote"));
        game.Do("click About");
        game.Do("type Message too short");
        // A message under the minimum is refused on each try and pays nothing.
        game.Do("click Send");
        Assert.Equal("Please enter more than 20 characters!", Text("Message"));
        game.Do("click Send");
        Assert.Equal("Please enter more than 20 characters!", Text("Message"));
        Assert.Equal(0, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        // A fresh GUID makes the text unique, so the last logged post containing it belongs to
        // this run.
        string text = "Rolling the cube is fun " + System.Guid.NewGuid();
        game.Do("type Message " + text);
        game.Do("click Send");
        Assert.Equal("Thank you very much! ^^", Text("Message"));
        Assert.Equal(25, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        Assert.False(Active("MailBonus"));
        Assert.False(GameObject.Find("Send").GetComponent<UnityEngine.UI.Button>().interactable);
        // Posts are read from the JSON-lines log named by FORM_LOG, or from the default path when
        // that variable is unset.
        string posted = File.ReadAllLines(System.Environment.GetEnvironmentVariable("FORM_LOG") ?? "/tmp/game-form.jsonl").Last(l => l.Contains(text));
        foreach (var field in new[] { "entry.1480679793", "entry.798276066", "entry.162420544", "entry.506032035" }) Assert.Contains(field, posted);
        // Sending the same message again after the reward must not pay a second time.
        game.Do("type Message " + text);
        game.Do("click Send");
        Assert.Equal(25, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        game.Do("click Facebook");
        game.Do("click Twitter");
        Assert.Equal(new[] { "https://web.facebook.com/examplestudio", "https://twitter.com/ExampleGame" }, Stand.opened);
    }

    [Fact]
    public void AFailedSendShowsItsError()
    {
        var game = Start();
        game.Do("click About");
        var proxy = WebRequest.DefaultWebProxy;
        // Web requests go through a local proxy only for the send. The finally block restores the
        // previous proxy even if a step throws, so later tests are unaffected.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
        try
        {
            game.Do("type Message This message cannot be sent now");
            game.Do("click Send");
        }
        finally { WebRequest.DefaultWebProxy = proxy; }
        Assert.NotEqual("Thank you very much! ^^", Text("Message"));
        Assert.NotEqual("This message cannot be sent now", Text("Message"));
        // A failed send shows neither the thanks nor the typed text, and pays nothing, even when
        // sent again.
        Assert.Equal(0, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        game.Do("click Send");
        Assert.Equal(0, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
    }
}
