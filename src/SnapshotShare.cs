/*
 * Takes a square screenshot of the top of the screen, shows it in the images, saves it as a PNG
 * under the persistent data path and hands that file to the native share sheet. Snapshot starts a
 * background thread whose only job is to dispatch CaptureScreen back to the main thread, where
 * pixels are read at the end of the frame. ShowCapture later applies them, saves the file and
 * aborts the thread. _isCaptured blocks a new capture until the current one has been shown or the
 * in-game panel closed.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System.IO;
using Battlehub.Dispatcher;
using UnityEngine.UI;

public class SnapshotShare : MonoBehaviour
{
    public static string FilePath
    {
        get { return Application.persistentDataPath + "/ScreenShot.png"; }
    }

    private Camera mainCamera;
    private Texture2D screenshot;
    private bool _isCaptured = false;
    [SerializeField]
    public Image[] images;
    public GameObject captureMain;
    public GameObject captureInGame;

    private Thread _background;
    private int width;
    private int height;
    void Start()
    {
        // The screen's size can only be read once the component is built, not in a field initializer.
        width = Screen.width;
        height = Screen.height;
        mainCamera = Camera.main.GetComponent<Camera>();
        // The texture is width by width because only a square is captured.
        screenshot = new Texture2D(width, width, TextureFormat.RGB24, false);
    }

    public void CaptureInGame()
    {
        if (!_isCaptured)
        {
            Snapshot();
            StartCoroutine(_DelayShowCaptureInGame());
        }
    }
    public void BackShareInGame()
    {
        SoundManager.instance.PlayButtonClick();
        StartCoroutine(AnimationScript.Scale(captureInGame.transform.GetChild(0), Vector3.zero, 0.1f, delegate ()
        {
            captureInGame.gameObject.SetActive(false);
        }));
        // _isCaptured is cleared straight away, without waiting for the 0.1 s shrink.
        _isCaptured = false;
    }
    IEnumerator _DelayShowCaptureInGame()
    {
        // The 0.15 s wait gives the dispatched capture time to read its pixels before ShowCapture
        // applies them.
        yield return new WaitForSeconds(0.15f);
        ShowCapture(true);
        captureInGame.SetActive(true);
        StartCoroutine(AnimationScript.Scale(captureInGame.transform.GetChild(0), captureInGame.transform.GetChild(0).localScale / 2f, 0.2f, delegate ()
        {
        }));
    }

    public void Snapshot()
    {
        if (!_isCaptured)
        {
            _background = new Thread(ThreadFunc);
            _background.Start();
            _isCaptured = true;
        }
    }

    void ThreadFunc()
    {
        Dispatcher.Current.BeginInvoke(() =>
        {
            StartCoroutine(CaptureScreen());
        });
    }

    private IEnumerator CaptureScreen()
    {
        yield return new WaitForEndOfFrame();
        // The top square of the screen, as wide as it is tall, fills the square texture.
        screenshot.ReadPixels(new Rect(0, (height - width), width, width), 0, 0);
        StopCoroutine(CaptureScreen());
    }

    public Sprite LoadSprite(float PixelsPerUnit, Texture2D texture2d)
    {
        // The pivot is the sprite's bottom-left corner.
        return Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), Vector2.zero, PixelsPerUnit);
    }

    public void ShowCapture(bool isInGame = false)
    {
        StartCoroutine(_ShowCapture(isInGame));
    }

    IEnumerator _ShowCapture(bool isInGame)
    {
        while (screenshot == null)
        {
            yield return null;
            Debug.Log("BUGGGGGGGGGGGGGGGGGGGGGGGGGGG");
        }
        SoundManager.instance.PlayCapture();
        // Apply uploads the pixels read by ReadPixels to the GPU. Without it, the sprites would
        // show the texture's previous contents.
        screenshot.Apply();
        ShowImage(1f, screenshot);
        if (!isInGame)
        {
            StartCoroutine(AnimationScript.ScaleInOut(captureMain.transform, new Vector3(0.9F, 0.9F, 0.9F)));
        }
        _Save();
        _isCaptured = false;
        Analytic.instance.CaptureScreenLog();
        _background.Abort();
    }

    private void _Save()
    {
        byte[] bytes = screenshot.EncodeToPNG();
        File.WriteAllBytes(FilePath, bytes);
    }
    private void ShowImage(float PixelsPerUnit, Texture2D texture2d)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].sprite = LoadSprite(PixelsPerUnit, texture2d);
        }
    }

    public void Share()
    {
        // Nothing is shared until a capture has saved the PNG at FilePath.
        if (System.IO.File.Exists(FilePath))
        {
            NativeShare.Share("", FilePath, "", "", "image/png", true, "");
            captureInGame.SetActive(false);
        }
    }
}
