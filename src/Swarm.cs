/*
 * Coordinates turns across a level: SendMessage broadcasts a message string to every TurnTrigger
 * gathered after the level loads, and listeners such as Mover act on it. Gliding movers call
 * RegisterThread and DestroyThread so the player controller stays locked while any glide runs.
 * Init reloads the level and player, and Instance lazily finds or creates the single scene object.
 */
using UnityEngine;
using System.Collections;

public class Swarm : MonoBehaviour
{

    public static string TURN_BASE = "TurnBase";
    public static string TURN_TRIGGER = "TurnTrigger";
    public static string RESET = "Reset";
    public static string SAVE_ME = "SaveMe";
    public static string TURN_END = "End";
    public static string SAVE_TRANSFORM = "SaveTransform";


    /// <summary>
    /// Stays null while a level initialises, so SendMessage does nothing until _init collects the
    /// triggers.
    /// </summary>
    private TurnTrigger[] triggers;
    private static LevelManager _levelManager;
    private static PlayerState _playerState;
    private CameraFollow _cameraFollow;

	public LevelData nextLevel;

	public Notification NewLevel;

    public int SaveMeCost = 5;
    /// <summary>
    /// Number of glides registered and not yet finished.
    /// </summary>
    public int countThread = 0;

    public int level = 0;
    public bool debugTest = false;
    public bool clearSaveFileOnStart = false;

    void Start()
    {
        _levelManager = FindObjectOfType<LevelManager>();
        _playerState = FindObjectOfType<PlayerState>();

        if (clearSaveFileOnStart) FileData.ClearSaveFile();

        _cameraFollow = FindObjectOfType<CameraFollow>();

        OptionUI.ApplySettings();
    }

    public void EnableDebugMode()
    {
        debugTest = true;
        clearSaveFileOnStart = true;
        FileData.ClearSaveFile();
        PlayerPrefs.DeleteAll();
    }

    public void Init(int level)
    {
        StartCoroutine(_init(level));
    }

    /// <summary>
    /// Triggers are cleared before the load and gathered only after a one-frame wait, so turn
    /// messages sent meanwhile reach no listener; the glide count then restarts at zero.
    /// </summary>
    IEnumerator _init(int level)
    {
		if (NewLevel != null) {
			NewLevel ();
		}

        this.level = level;
        triggers = null;

        _levelManager.Init(level);
        _playerState.Init();

        yield return null;

        _cameraFollow.Reset();

        triggers = FindObjectsOfType<TurnTrigger>();
        countThread = 0;
    }

	/// <summary>
	/// Any exception from the load, for instance when nextLevel is unset, is caught and only
	/// logged.
	/// </summary>
	public void NextLevel()
	{
		try{
			LevelManager.Instance.LoadLevel(nextLevel.worldName, nextLevel.levelName);
		}catch{
			Debug.Log("Not level next");
		}
	}

    public void RegisterThread()
    {
        countThread++;
        PlayerState.isLockController = true;
    }

    /// <summary>
    /// Example: two glides register, count 2; the first ends, count 1, still locked; the second
    /// ends, count 0, unlocked. Testing &lt;= 0 also unlocks if the count has gone below zero.
    /// </summary>
    public void DestroyThread()
    {
        countThread--;
        if (countThread <= 0)
        {
            PlayerState.isLockController = false;
        }
    }

    /// <summary>
    /// This hides Component.SendMessage(string) for calls made through a Swarm reference; it calls
    /// each trigger in the order FindObjectsOfType returned them.
    /// </summary>
    public void SendMessage(string message)
    {
        if (triggers != null)
        {
            foreach (TurnTrigger t in triggers)
            {
                t.TriggerEndTurn(message);
            }
        }
    }

    public delegate void Notification();

    public bool IsEndTurnProcessFinished
    {
        get
        {
            return true;
        }
    }

    #region thread safe singleton pattern implementation
    /// <summary>
    /// Set when the application quits, so the accessor then returns null until the domain reloads.
    /// </summary>
    static bool applicationIsQuitting = false;
    private static object _lock = new object();
    private static Swarm _instance;

    /// <summary>
    /// Returns null after quit; otherwise, on first use, finds the Swarm in the scene, or if none
    /// exists creates one on a new object kept across scene loads, and caches the result in
    /// _instance.
    /// </summary>
    public static Swarm Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(Swarm) +
                   "' already destroyed on application quit." +
                   " Won't create again - returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (Swarm)FindObjectOfType(typeof(Swarm));

                    // With duplicates present, an error is logged and the first one found is still
                    // cached and returned.
                    if (FindObjectsOfType(typeof(Swarm)).Length > 1)
                    {
                        Debug.LogError("[Swarm] Something went really wrong " +
                           " - there should never be more than 1 singleton!" +
                           " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<Swarm>();
                        singleton.name = "(singleton) " + typeof(Swarm).ToString();

                        DontDestroyOnLoad(singleton);

                        Debug.Log("[Singleton] An instance of " + typeof(Swarm) +
                           " is needed in the scene, so '" + singleton +
                           "' was created with DontDestroyOnLoad.");
                    }
                    else {
                        Debug.Log("[Singleton] Using instance already created: " +
                           _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }
    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
    #endregion
}
