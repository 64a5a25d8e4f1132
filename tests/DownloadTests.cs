/*
 * Checks in-game screenshots and downloadable worlds. A capture is written to
 * SnapshotShare.FilePath as a PNG and handed to NativeShare. World files with the .cr extension in
 * DataFolder are listed, fetched, loaded after a restart and deleted.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Session;

public class DownloadTests
{
    [Fact]
    public void ACaptureInGameIsShownSavedAsAPngAndShared()
    {
        var game = Play.Level(0);
        game.Do("click Capture");
        Assert.True(Active("CaptureInGame"));
        Assert.NotNull(GameObject.Find("CaptureFrame").GetComponent<UnityEngine.UI.Image>().sprite);
        // The saved PNG is read back with System.Drawing; it must be as wide as the screen and its
        // corner pixel must have no green.
        using (var png = new System.Drawing.Bitmap(SnapshotShare.FilePath))
        {
            Assert.Equal(Screen.width, png.Width);
            Assert.Equal(0, png.GetPixel(0, 0).G);
        }
        game.Do("click ShareCapture");
        Assert.Equal(SnapshotShare.FilePath, NativeShare.shared.Last());
        Assert.False(Active("CaptureInGame"));
        game.Do("click Capture");
        game.Do("click BackCapture");
        Assert.False(Active("CaptureInGame"));
    }

    [Fact]
    public void AWorldIsListedDownloadedAndPlayedAfterARestart()
    {
        var game = Start();
        // world1 already has a file written here, so only world2 should be offered for download.
        File.WriteAllText(Path.Combine(DataFolder, "world1.cr"), "w1");
        game.Do("click Worlds");
        Assert.Equal(new[] { "world2" }, Object.FindObjectsOfType<ItemWorldDownLoad>().Select(i => i.name));
        game.Do("click world2");
        Assert.Equal("w2", File.ReadAllText(Path.Combine(DataFolder, "world2.cr")));
        Assert.False(Active("Notification"));
        // GAME_DATA is set to the test folder before the restart, so the new game reads the files
        // written here.
        System.Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
        game = new Game(false);
        Assert.Equal(new[] { "w1", "w2" }, LevelManager.Instance.worlds.Select(w => w.name).OrderBy(n => n));
        LevelManager.Instance.LoadLevel("w2", "0");
        Engine.Frames(1);
        Assert.Equal("w2", LevelManager.Instance.worldName);
        Assert.NotNull(LevelManager.Instance.data);
        LevelManager.Instance.DeleteData();
        Assert.Empty(Directory.GetFiles(DataFolder, "*.cr"));
    }

    [Fact]
    public void AFailedDownloadSavesNothingAndABadBundleGivesNoWorld()
    {
        var game = Start();
        // A failed download shows the notification for a moment and writes no file.
        LevelManager.Instance.DownLoadAsset(LevelManager.Instance.pathServer, "world9");
        Assert.True(Active("Notification"));
        Engine.Frames(1);
        Assert.False(Active("Notification"));
        Assert.False(File.Exists(Path.Combine(DataFolder, "world9.cr")));
        // A .cr file whose content is not an asset bundle must be skipped on load, leaving no
        // world.
        File.WriteAllText(Path.Combine(DataFolder, "broken.cr"), "not a bundle");
        System.Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
        game = new Game(false);
        Assert.Empty(LevelManager.Instance.worlds);
    }
}
