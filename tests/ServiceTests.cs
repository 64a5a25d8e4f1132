/*
 * Covers ads, analytics, store purchases and restore. The tests set static switches
 * (RewardBasedVideoAd.hasVideo, Advertisement.result and ready,
 * UnityPurchasing.approveNextPurchaseForTest) to choose how each service answers, and
 * Analytics.events records what the game sent.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;
using static Session;

public class ServiceTests
{
    /// <summary>
    /// Reads whether the save-me video button can still be pressed.
    /// </summary>
    static bool VideoButton => GameObject.Find("SaveMeVideo").GetComponent<UnityEngine.UI.Button>().interactable;

    [Fact]
    public void SaveMeByVideoReturnsToTheCheckpointAndFreeCoinsAddTen()
    {
        var game = Play.Level(0);
        game.Do("swipe down");
        game.Do("click SaveMeVideo");
        Assert.Equal(GameState.playing, PlayerState.gameState);
        // Compared exactly rather than within a tolerance.
        Assert.Equal(new Vector3(0, 1, -1.5f), game.Cube());
        Assert.Contains(Analytics.events, e => e.StartsWith("WATCHADAdmob"));
        game.Do("click Back");
        game.Do("click Shop");
        // Free video coins add 10 to an empty balance.
        game.Do("click VideoCoin");
        Assert.Equal(10, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
    }

    [Fact]
    public void UnityAdsServesWhenAdMobHasNoVideoAndItsSkipOrFailureDisablesTheButton()
    {
        // With AdMob reporting no video, Unity Ads serves each save-me. The first use revives the
        // player. The second revives only when the result is Finished; a skip or a failure leaves
        // the run over and disables the button.
        foreach (var result in new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed })
        {
            var game = Play.Level(0);
            RewardBasedVideoAd.hasVideo = false;
            Advertisement.result = result;
            game.Do("swipe down");
            game.Do("click SaveMeVideo");
            game.Do("swipe down");
            Assert.True(VideoButton);
            game.Do("click SaveMeVideo");
            Assert.Equal(result == ShowResult.Finished, PlayerState.gameState == GameState.playing);
            if (result != ShowResult.Finished) Assert.False(VideoButton);
            else Assert.Contains(Analytics.events, e => e.StartsWith("WATCHADUnityAds"));
        }
    }

    [Fact]
    public void TheSpecialOfferShowsWhenAnAdIsReady()
    {
        var game = Start();
        // With feedback already sent, the main menu shows the bonus offer; once free coins are
        // taken with no AdMob video and Unity Ads not ready, the offer is hidden.
        PlayerPrefs.SetInt(MailFeedback.SEND_MAIL_KEY, 1);
        UIManager.instance.ActiveMain(true);
        Assert.True(Active("Bonus"));
        RewardBasedVideoAd.hasVideo = false;
        Advertisement.ready = false;
        game.Do("click FreeCoin");
        UIManager.instance.ActiveMain(true);
        Assert.False(Active("Bonus"));
    }

    [Fact]
    public void TheStoreAnswersUnpaidUnlessATestApproves()
    {
        var game = Start();
        game.Do("click Shop");
        game.Do("click Coin0250");
        // An unapproved purchase pays nothing; each approved pack adds its count from
        // Purchaser.coinPacks, so the balance is the running sum.
        Assert.Equal(0, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        int coins = 0;
        foreach (var pack in new[] { "0250", "0500", "1000A" })
        {
            UnityPurchasing.approveNextPurchaseForTest = true;
            game.Do("click Coin" + pack);
            coins += Purchaser.coinPacks[pack];
            Assert.Equal(coins, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        }
        // The analytics entry names the product id in lower case.
        Assert.Contains(Analytics.events, e => e == "PURCHASE {PRODUCT=consumable_coin_1000a}");
        game.Do("click BackPurchase");
        game.Do("swipe left");
        game.Do("swipe left");
        // The third character needs a purchase, which goes through only when approved.
        game.Do("click Unlock");
        Assert.True(Active("Unlock"));
        UnityPurchasing.approveNextPurchaseForTest = true;
        game.Do("click Unlock");
        Assert.False(Active("Unlock"));
        Assert.Contains(FileData.LoadFile<CharactersData>(ScrollRectSnap_CS.CHARACTERS_FILE).characterList, c => c.id == "2");
    }

    [Fact]
    public void RestoreRunsOnlyOnIPhone()
    {
        var game = Start();
        game.Do("click Shop");
        Assert.False(Active("Restore"));
        // Off iPhone the Restore button is hidden, and calling restore directly sends no event.
        One<Purchaser>().RestorePurchases();
        Assert.DoesNotContain(Analytics.events, e => e.Contains("RESTORE_PURCHASE"));
        // GAME_PLATFORM makes the restarted game act as an iPhone; the finally block clears it so
        // later tests run on the default platform.
        Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
        try
        {
            game = Start();
            game.Do("click Shop");
            game.Do("click Restore");
            Assert.Contains(Analytics.events, e => e.Contains("RESTORE_PURCHASE=done"));
            Assert.Contains("RestorePurchases continuing: False", Text("Debugger"));
        }
        finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
    }

    [Fact]
    public void APlayedLevelSendsItsEventsWithWholeSecondDurations()
    {
        var game = Play.Level(0);
        var snapshot = One<SnapshotShare>();
        snapshot.CaptureInGame();
        Engine.Frames(0.3f);
        // 0.3 seconds of play is reported as DURATION=1, in whole seconds; a second capture within
        // the same play sends no second event.
        Assert.Contains(Analytics.events, e => e.StartsWith("INGAME_CAPTURE {LEVEL=W1L1, REPLAYS=0, DURATION=1}"));
        snapshot.BackShareInGame();
        snapshot.CaptureInGame();
        Engine.Frames(0.5f);
        Assert.Single(Analytics.events, e => e.StartsWith("INGAME_CAPTURE"));
        game.Do("swipe down");
        // Losing counts one replay, which the victory after Retry also reports; the next level
        // starts again at zero replays.
        Assert.Contains(Analytics.events, e => e.StartsWith("GAMEOVER {LEVEL=W1L1, REPLAYS=1, DURATION="));
        game.Do("click Retry");
        for (int i = 0; i < 3; i++) game.Do("swipe up");
        Assert.Contains(Analytics.events, e => e.StartsWith("VICTORY {LEVEL=W1L1, COINS=2, REPLAYS=1, DURATION="));
        game.Do("click Next");
        game.Do("click Back");
        Assert.Contains(Analytics.events, e => e.StartsWith("INGAME_BACK {LEVEL=W1L2, REPLAYS=0, DURATION=1}"));
    }
}
