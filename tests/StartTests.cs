/*
 * Tests that start the game in a fresh temporary data folder and check what the start shows and
 * writes: saved coins, the first-run settings and a level unlocked after a win.
 */
using UnityEngine;
using Xunit;
using static Session;

public class StartTests
{
    [Fact]
    public void SavedCoinsShowInTheCoinTexts()
    {
        Start();
        PlayerPrefs.SetInt(CoinTable.COIN_KEY, 120);
        // Starts again in the running game's data folder, so the coin value set above is read at
        // start.
        Start(DataFolder);
        Assert.Equal("120", Text("CoinText"));
        Assert.Contains("Debugger ready.", Text("Debugger"));
    }

    [Fact]
    public void FirstRunWritesTheSettingsAndAppliesThem()
    {
        var game = Start();
        foreach (var key in new[] { OptionUI.KEY_MUSIC, OptionUI.KEY_EFFECT, OptionUI.KEY_WEATHER, OptionUI.KEY_SHADOW })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(0.15f, PlayerPrefs.GetFloat(OptionUI.KEY_SWIPE));
        Assert.Equal(1f, SoundManager.instance.backGroundSound.volume);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(0.15f, game.player.GetComponent<PlayerControl>().limitDrag);
    }

    [Fact]
    public void ALevelUnlockedByAWinShowsItsNumberOnTheWorldMap()
    {
        var game = Play.Level(0);
        // Three upward swipes win level 0 before the test leaves for the world map.
        for (int i = 0; i < 3; i++) game.Do("swipe up");
        game.Do("click Next");
        game.Do("click Exit");
        Assert.True(MenuTests.Unlocked("Level1"));
    }
}
