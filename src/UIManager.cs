/*
 * Drives the menu and in-game screens by toggling panels, mostly behind a fade to black. Most
 * public actions add a private handler to the _showUI delegate and call Fade, whose coroutine
 * darkens the fade image, runs the handlers while the screen is fully black, brightens again and
 * clears _showUI. A fading flag lets only one fade run at a time. The win and game-over paths wait
 * on timers instead, and the coin, review, world and inventory methods refresh their panels
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public GameObject inGame, rotationCamera;
    public GameObject main;
    public GameObject gameOverTable;
    public GameObject winTable;
    public GameObject aboutTable;
    public GameObject worldTable;
    public GameObject notification;
    public GameObject playerList;
    public GameObject optionTable;
    public GameObject purchaseTable;

    public GameObject buttonsBottom;

    public GameObject listLevel;
    public GameObject backListLevel;
    public Transform contentWorld;
    public GameObject itemWorldDownLoad;
    public Transform contentInventory;
    public GameObject itemInventory;
    public Text[] coinTexts;
    public Text reviewText;
    public Slider totalCoinSlider;
    public Image fade;

    private delegate void ShowUI();

    private ShowUI _showUI;

    private bool fading;

    void Awake()
    {
        // Each Awake overwrites instance, so the last one to wake is the shared one.
        instance = this;
    }

    void Start()
    {
        // Any failure hooking the debug button, such as no object named DebugButton, is ignored so
        // Init still runs.
        try
        {
            GameObject.Find("DebugButton").GetComponent<Button>().onClick.AddListener(Swarm.Instance.EnableDebugMode);
        }
        catch { }
        Init();
    }

    void Init()
    {
        aboutTable.GetComponent<MailFeedback>().ReLoad();
    }

    #region gameover
    public void GameOver()
    {
        StartCoroutine(DelayGameOver());
    }

    /// <summary>
    /// Hides the in-game UI, waits 0.15 s, calls ShowCapture(false), then after another 0.7 s shows
    /// the result table, about 0.85 s in all.
    /// </summary>
    IEnumerator DelayGameOver()
    {
        SetUIInGame(false);
        yield return new WaitForSeconds(0.15f);
        FindObjectOfType<SnapshotShare>().ShowCapture(false);
        yield return new WaitForSeconds(0.7f);
        gameOverTable.SetActive(true);
    }
    #endregion gameover

    #region win
    public void Win()
    {
        StartCoroutine(DelayWin());
    }

    IEnumerator DelayWin()
    {
        SetUIInGame(false);
        yield return new WaitForSeconds(0.15f);
        FindObjectOfType<SnapshotShare>().ShowCapture(false);
        yield return new WaitForSeconds(0.7f);
        winTable.SetActive(true);
    }
    #endregion win

    public void Play()
    {
        _showUI += this._Play;
        Fade();
    }

    /// <summary>
    /// Runs at full black; when LoadLevelPlaying returns false, level "0" of world "w1" is loaded
    /// instead, and either way the in-game UI is shown.
    /// </summary>
    void _Play()
    {
        FindObjectOfType<ScrollRectSnap_CS>().SaveCharacterSelected();

        // tat active main
        ActiveMain(false);

        // show player list on main
        playerList.SetActive(false);

        //start new game
        if (!LevelManager.Instance.LoadLevelPlaying())
        {
            LevelManager.Instance.LoadLevel("w1", "0");

            // show ingame panel
            SetUIInGame(true);
        }
        else
        {
            // show game continue
            SetUIInGame(true);
        }
    }

    public void Exit()
    {
        _showUI += this._Exit;
        Fade();
    }

    /// <summary>
    /// Runs at full black and ends on the level list; _BackButtonLevel does the same clean-up but
    /// ends on the main menu.
    /// </summary>
    void _Exit()
    {
        // reset data level
        LevelManager.Instance.ClearData();
        PlayerState.gameState = GameState.none;

        // hide current character
        FindObjectOfType<PlayerState>().SetActive(false);

        // hide table win if playing to end
        SetUIInGame(false);
        gameOverTable.SetActive(false);
        winTable.SetActive(false);

        // show list level
        _ActiveListLevel(true);
    }

    public void SelectLevel()
    {
        _showUI += _SelectLevel;
        Fade();
    }

    void _SelectLevel()
    {
        // show ingame panel
        SetUIInGame(true);

        // tat man hinh win, man hinh thua
        gameOverTable.SetActive(false);
        winTable.SetActive(false);
    }

    /// <summary>
    /// The level list is hidden at once, before the fade starts; the rest happens at full black.
    /// </summary>
    public void GamePlay()
    {
        // active table in in-game
        _ActiveListLevel(false);

        _showUI += this._GamePlay;
        Fade();
    }

    void _GamePlay()
    {
        // show ingame panel
        SetUIInGame(true);

        // tat man hinh table choi lai hoacni tiep
        gameOverTable.SetActive(false);
        worldTable.SetActive(false);

        ActiveMain(false);

        // tat man hinh win, man hinh thua
        winTable.SetActive(false);
    }

    public void UpdateCoin(int coin)
    {
        foreach (var t in coinTexts)
        {
            t.text = coin.ToString();
            StartCoroutine(AnimationTextScale(t));
        }
    }

    /// <summary>
    /// Turns on best fit for five times the current frame's deltaTime, e.g. 5 × 0.016 ≈ 0.08 s,
    /// then turns it off.
    /// </summary>
    public IEnumerator AnimationTextScale(Text obj)
    {
        obj.resizeTextForBestFit = true;
        yield return new WaitForSeconds(Time.deltaTime * 5);
        obj.resizeTextForBestFit = false;
    }

    // show total review on Win screen
    public void Review(int collectedCoin, int total)
    {
        // Min and max are set before value because the slider clamps value to its range, so 15 of
        // 20 would otherwise clamp to an older max of 10; errors here are swallowed so the text
        // below still updates.
        try{
            totalCoinSlider.minValue = 0;
            totalCoinSlider.maxValue = total;
            totalCoinSlider.value = collectedCoin;
        }catch{
        }

        reviewText.text = string.Format("{0}/{1}", collectedCoin, total);
    }

    public void InitWorldDownLoad(List<string> namesWorld)
    {
        main.SetActive(false);
        // remove Items
        for (int i = 0; i < contentWorld.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed and indexing
            // by i reaches every old child.
            Destroy(contentWorld.GetChild(i).gameObject);
        }

        worldTable.SetActive(true);
        // add
        for (int i = 0; i < namesWorld.Count; i++)
        {
            GameObject go = Instantiate(itemWorldDownLoad);
            go.GetComponent<ItemWorldDownLoad>().SetWorld(namesWorld[i]);
            // Reparenting keeps the world scale, so the local scale is reset to one afterwards.
            go.transform.parent = contentWorld;
            go.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Only items.Count is used: each entry gets a fresh itemInventory copy with nothing set from
    /// the string.
    /// </summary>
    public void ShowInventory(List<string> items)
    {
        // remove Items
        for (int i = 0; i < contentInventory.childCount; i++)
        {
            Destroy(contentInventory.GetChild(i).gameObject);
        }

        // add
        for (int i = 0; i < items.Count; i++)
        {
            GameObject go = Instantiate(itemInventory);
            go.transform.parent = contentInventory;
            go.transform.localScale = Vector3.one;
        }
    }

    public void BackButtonLevel()
    {
		Analytic.instance.BackActionLog ();
        _showUI += this._BackButtonLevel;
        Fade();
    }

    void _BackButtonLevel()
    {
        // show main list play
        _ActiveListLevel(false);

        // show main menu
        ActiveMain(true);

        // reset level
        LevelManager.Instance.ClearData();
        PlayerState.gameState = GameState.none;

        // hide current character
        FindObjectOfType<PlayerState>().SetActive(false);

        // hide table win if playing to end
        SetUIInGame(false);
        gameOverTable.SetActive(false);
        winTable.SetActive(false);
    }

    public void About()
    {
        _showUI += this._About;
        Fade();
    }

    void _About()
    {
        ActiveMain(false);

        purchaseTable.SetActive(false);
        aboutTable.SetActive(true);
    }

    public void BackAbout()
    {
        _showUI += this._BackAbout;
        Fade();
    }

    void _BackAbout()
    {
        ActiveMain(true);
        aboutTable.SetActive(false);
    }

    public void SetNotification(bool active)
    {
        notification.SetActive(active);
    }

    public void SetUIInGame(bool active)
    {
        inGame.SetActive(active);
        rotationCamera.SetActive(active);
        _ActiveListLevel(false);
    }

    private void Fade()
    {
        StartCoroutine(_DoFade(fade, _showUI, 0.5f, 0.5f));
    }

    /// <summary>
    /// The action is the delegate value at call time; a call made while another fade runs does
    /// nothing, and its handler stays in _showUI until the running fade clears it.
    /// </summary>
    private IEnumerator _DoFade(Image image, ShowUI action, float timeIn, float timeOut)
    {
        // Logs the first queued handler's name before the fading check, so every request is
        // logged.
        Debugger.Instance.ShowLog(action.GetInvocationList()[0].Method.ToString());
        if (!fading)
        {
            // Activation and the click sound are guarded so a failure there, such as no
            // SoundManager, does not stop the fade.
            try
            {
                image.gameObject.SetActive(true);
                _SoundPick();
            }
            catch { }
            fading = true;
            float _timeOut = timeOut;
            float _timeIn = 0;

            while (_timeIn < timeIn)
            {
                _timeIn += Time.deltaTime;
                if (_timeIn > timeIn) _timeIn = timeIn;

                // Alpha rises linearly; with timeIn 0.5, after 0.25 s it is 0.5 × 255 ≈ 127.
                byte p = (byte)((_timeIn / timeIn) * 255);
                image.color = new Color32(0, 0, 0, p);
                yield return null;
            }

            action();

            while (_timeOut > 0)
            {
                _timeOut -= Time.deltaTime;
                if (_timeOut < 0) _timeOut = 0;

                byte p = (byte)((_timeOut / timeOut) * 255);
                image.color = new Color32(0, 0, 0, p);
                yield return null;
            }
            _showUI = null;

            image.gameObject.SetActive(false);
            fading = false;
        }
    }
    
    public void OpenWorldLevel()
    {
        _showUI += _OpenWorldLevel;
        Fade();
    }

    void _OpenWorldLevel()
    {
        _ActiveListLevel(true);
    }

    void _ActiveListLevel(bool active)
    {
        listLevel.SetActive(active);
        backListLevel.SetActive(active);

        if (active)
        {
            // FindObjectsOfType skips inactive objects, so running it after the SetActive calls
            // includes any buttons they just activated.
            LevelButton[] buttons = FindObjectsOfType<LevelButton>();
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].CheckUnlock();
            }

            LevelManager.Instance.ResetLight();
        }
    }

    public void ActiveMain(bool active)
    {
        main.SetActive(active);
        playerList.SetActive(active);
        buttonsBottom.SetActive(active);

        // Showing the main menu also resets the level lighting and asks AdMob for the special
        // offer.
        if (active)
        {
            LevelManager.Instance.ResetLight();

            // Show special offer at the bottom of the main screen
            AdMob.instance.ShowSpecialOffer();
        }
    }

    /// <summary>
    /// The option and purchase panels toggle at once with a click sound, without a fade.
    /// </summary>
    public void OptionButton()
    {
        optionTable.SetActive(true);
        _SoundPick();
    }

    public void OptionBack()
    {
        optionTable.SetActive(false);
        _SoundPick();
    }

    public void PurchaseButton()
    {
        purchaseTable.SetActive(true);
        _SoundPick();
    }

    public void PurchaseBack()
    {
        purchaseTable.SetActive(false);
        _SoundPick();
    }

    public void LinkFaceBook()
    {
        Application.OpenURL("https://web.facebook.com/examplestudio");
        Analytic.instance.FeedbackLog("Facebook");
    }

    public void LinkTweet()
    {
        Application.OpenURL("https://twitter.com/ExampleGame");
        Analytic.instance.FeedbackLog("Twitter");
    }

    void _SoundPick()
    {
        SoundManager.instance.PlayButtonClick();
    }
}
