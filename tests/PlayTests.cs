/*
 * Plays the built-in levels 0 to 2 through Play.Level and scripted swipes. It checks rolling, what
 * each landing moves, coins, items and gates, deaths, retries, save-me, checkpoints, winning and
 * saved level state. Positions are compared with Near, game state through PlayerState's static
 * fields, and saved data through FileData.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using static Session;

public class PlayTests
{
    /// <summary>
    /// Two positions match when they are less than 0.01 apart; the failure message prints both.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

    [Fact]
    public void PlayLoadsTheFirstLevelWithTheCubeOnItsStartPoint()
    {
        var game = Start();
        game.Do("click Play");
        Assert.Equal("0", LevelManager.Instance.levelName);
        Assert.True(Active("InGame"));
        Near(GameObject.FindGameObjectWithTag(PlayerState.POINT_PLAYER_TAG).transform.position, game.Cube());
        Assert.Equal("Cube(Clone)", game.player.transform.GetChild(1).name);
        Assert.Equal(One<EndPoint>().transform, GameObject.Find("PointEndEffect(Clone)").transform.parent);
    }

    [Fact]
    public void ASwipeRollsTheCubeOneCellAndASideBlockedStopsIt()
    {
        var game = Level(0);
        var start = game.Cube();
        game.Do("swipe up");
        Near(start + Vector3.forward, game.Cube());
        Assert.True(Played("step"));
        game.Do("swipe right");
        Near(start + Vector3.forward, game.Cube());
        // Swiping left with 2, then running a second of frames, must also leave the cube in place
        // with its rotation at identity.
        game.Swipe("left", 2);
        Engine.Frames(1);
        Near(start + Vector3.forward, game.Cube());
        Assert.Equal(Quaternion.identity, game.player.transform.rotation);
    }

    [Fact]
    public void EachLandingTurnsTheMachineryWhileInputIsLocked()
    {
        var game = Level(1);
        var mover = PlainMover.position;
        var bullet = One<LoopMover>().transform.position;
        // Right after the swipe, input is locked and at least one mover thread runs. After 1.5
        // seconds the lock is off, and both the plain mover and the looping bullet have moved one
        // unit right.
        game.Swipe("down");
        Assert.True(PlayerState.isLockController);
        Assert.True(Swarm.Instance.countThread > 0);
        Engine.Frames(1.5f);
        Assert.False(PlayerState.isLockController);
        Near(mover + Vector3.right, PlainMover.position);
        Near(bullet + Vector3.right, One<LoopMover>().transform.position);
        // The next landing brings the plain mover back to where it began.
        game.Do("swipe up");
        Near(mover, PlainMover.position);
        game.Do("swipe up");
        Near(new Vector3(-0.5f, 2, 1), game.Cube());
        game = Level(1);
        game.Do("swipe down");
        game.Do("swipe down");
        // Retrying after two downward swipes must leave the thread count at zero.
        game.Do("click Retry");
        Assert.Equal(0, Swarm.Instance.countThread);
    }

    [Fact]
    public void ACoinIsTakenAndComesBackOnRetry()
    {
        var game = Level(0);
        game.Do("swipe up");
        Assert.Equal("1", Text("CoinInGame"));
        // The coin taken is the one closest to where the cube now stands; resetting the player
        // state brings it back and sets the counter to zero.
        var coin = InLevel<Coin>().OrderBy(c => (c.transform.position - game.Cube()).magnitude).First();
        Assert.False(coin.gameObject.activeSelf);
        game.player.GetComponent<PlayerState>().Reset();
        Assert.True(coin.gameObject.activeSelf);
        Assert.Equal("0", Text("CoinInGame"));
    }

    [Fact]
    public void AnItemIsPickedUpAndUsedOnItsTrigger()
    {
        var game = Level(2);
        var gate = Gate("key").transform.position;
        var camera = Camera.main.transform.position;
        game.Do("swipe up");
        // The first step picks up the key and hides the item's mesh.
        Assert.Equal(new[] { "key" }, game.player.GetComponent<Inventory>().item);
        Assert.False(One<Item>().GetComponent<MeshRenderer>().enabled);
        // The next swipe uses the key: the camera moves and the gate's line renderer lights. 1.5
        // seconds later the key is spent and the gate has risen three units.
        game.Swipe("up");
        Engine.Frames(0.3f);
        Assert.NotEqual(camera, Camera.main.transform.position);
        Assert.True(Gate("key").GetComponent<LineRenderer>().enabled);
        Engine.Frames(1.5f);
        Assert.Empty(game.player.GetComponent<Inventory>().item);
        Near(gate + 3 * Vector3.up, Gate("key").transform.position);
        var lift = Gate("").transform.position;
        game.Swipe("right");
        game.Do("hold RotateRight 1");
        // The keyless gate rises three units too, and the camera's local position ends at (0, 10,
        // 10).
        Near(lift + 3 * Vector3.up, Gate("").transform.position);
        Near(new Vector3(0, 10, 10), Camera.main.transform.localPosition);
    }

    [Fact]
    public void FallingAnEnemyWaterOrACrusherEndTheRun()
    {
        // Each run names a level, then the swipes that end it; only the run swiping left on level
        // 1 should play the water sound.
        foreach (var run in new[] { new[] { "0", "down" }, new[] { "1", "left" }, new[] { "1", "right" }, new[] { "1", "down", "down" } })
        {
            var game = Level(int.Parse(run[0]));
            foreach (var swipe in run.Skip(1)) game.Do("swipe " + swipe);
            Assert.Equal(GameState.end, PlayerState.gameState);
            Assert.True(Active("GameOver"));
            Assert.True(Played("gameOver"));
            Assert.Equal(run[1] == "left", Played("fallWater"));
            Assert.True(File.Exists(SnapshotShare.FilePath));
        }
    }

    [Fact]
    public void WinningSavesTheInventoryLeftAfterTheItemIsUsed()
    {
        var game = Level(2);
        game.Do("swipe up");
        game.Do("swipe left");
        game.Do("click Retry");
        // After Retry the save file still holds the key. Four swipes up then win, and the saved
        // inventory is empty because the key was used.
        Assert.Equal(new[] { "key" }, FileData.LoadFile<Data>(Inventory.SAVE_FILENAME).item);
        for (int i = 0; i < 4; i++) game.Do("swipe up");
        Assert.True(Active("Win"));
        Assert.Empty(FileData.LoadFile<Data>(Inventory.SAVE_FILENAME).item);
    }

    [Fact]
    public void RetryPutsTheLevelBackAndReloadsTheSavedInventory()
    {
        var game = Level(2);
        game.Do("swipe up");
        game.Do("swipe left");
        game.Do("click Retry");
        Assert.Equal(GameState.playing, PlayerState.gameState);
        Near(GameObject.FindGameObjectWithTag(PlayerState.POINT_PLAYER_TAG).transform.position, game.Cube());
        Assert.Equal(new[] { "key" }, game.player.GetComponent<Inventory>().item);
        Assert.False(One<Item>().GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void SaveMeWithCoinsGoesBackToTheCheckpointAndWithoutShakesTheCoins()
    {
        var game = Level(1);
        game.Do("swipe down");
        game.Do("swipe down");
        game.Do("click SaveMeCoin");
        Assert.True(Played("hitTrap"));
        Assert.Equal(GameState.end, PlayerState.gameState);
        // Save-me fails while the player is short of coins. With exactly SaveMeCost coins it
        // returns the cube to the checkpoint and spends them all.
        CoinTable.instance.SaveCoin(CoinTable.SaveMeCost);
        game.Do("click SaveMeCoin");
        Assert.Equal(GameState.playing, PlayerState.gameState);
        Assert.Equal(0, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        Near(new Vector3(-0.5f, 1, -1), game.Cube());
    }

    [Fact]
    public void TheCheckpointMovesEveryRevertLastMoveTurns()
    {
        var game = Level(0);
        var state = game.player.GetComponent<PlayerState>();
        var start = game.Cube();
        game.Do("swipe up");
        // The checkpoint lags one move. After the first step it is still the start, after the
        // second it is one cell forward, and stepping back does not move it.
        Near(start, state._pointSaveMe);
        game.Do("swipe up");
        Near(start + Vector3.forward, state._pointSaveMe);
        game.Do("swipe down");
        Near(start + Vector3.forward, state._pointSaveMe);
    }

    [Fact]
    public void WinningAfterALostRunUnlocksTheNextLevelSavesOnlyItsCoinsAndNextPlaysIt()
    {
        var game = Level(0);
        foreach (var swipe in new[] { "up", "left", "left" }) game.Do("swipe " + swipe);
        game.Do("click Retry");
        for (int i = 0; i < 3; i++) game.Do("swipe up");
        // Winning level 0 unlocks level 1 in its saved file. Only the two coins of the winning run
        // count, and the review shows 2/2.
        Assert.True(FileData.LoadFile<DataState>("w1.1").unLock);
        Assert.Equal(2, PlayerPrefs.GetInt(CoinTable.COIN_KEY));
        Assert.Equal("2/2", Text("Review"));
        game.Do("click Next");
        Assert.Equal("1", LevelManager.Instance.levelName);
        Assert.Equal(GameState.playing, PlayerState.gameState);
    }

    [Fact]
    public void ASavedLevelStateIsRestoredAndResetStateClearsIt()
    {
        var game = Level(1);
        game.Do("swipe down");
        game.Do("swipe up");
        game.Do("click Back");
        // Going back saves the state of three movers; playing again resumes level 1 with the cube
        // and the plain mover where they were left.
        Assert.Equal(3, FileData.LoadFile<DataState>("w1.1").data.Count(d => d.id.EndsWith("_Mover")));
        game.Do("click Play");
        Assert.Equal("1", LevelManager.Instance.levelName);
        Near(new Vector3(-0.5f, 1, -1), game.Cube());
        Near(new Vector3(1.5f, 0, -1), PlainMover.position);
        LevelManager.Instance.ResetState();
        Assert.Null(FileData.LoadFile<DataState>("w1.1").data);
    }
}
