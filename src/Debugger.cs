using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour
{
    Text _debugLog;
    private static Debugger _instance;
    public bool EnableUI = true;
    public int MaxLines = 5;
    /// <summary>
    /// Keeps only the newest MaxLines messages on screen.
    /// </summary>
    List<string> _log = new List<string>();
    void Start()
    {
        _debugLog = GetComponent<Text>();
        ShowLog("Debugger ready.");
        _ApplyVisible();
    }

    private void _ApplyVisible()
    {
        if (_debugLog != null)
            _debugLog.enabled = EnableUI;
    }

    string _VisibleLog
    {
        get
        {
            var acc = string.Empty;
            _log.ForEach(obj =>
            {
                acc = acc + System.Environment.NewLine + obj;
            });
            return acc;
        }
    }

    public void ShowLog(string message)
    {
        // Messages are dropped, not queued, while the Text is missing or hidden, including before
        // Start runs.
        if (_debugLog != null && _debugLog.enabled)
        {
            if (_log.Count < MaxLines)
            {
                _log.Add(message);
            }
            else
            {
                // Oldest line out before adding, so the count stays at MaxLines.
                _log.RemoveRange(0, 1);
                _log.Add(message);
            }
            _debugLog.text = _VisibleLog;
        }
    }
    public void DebugList(List<string> list)
    {
        foreach (var str in list)
        {
            ShowLog(str);
            Debug.Log(str);
        }
    }
    private static object _lock = new object();

    public static Debugger Instance
    {
        get
        {
            // Once the application quits the flag stays set, so Instance returns null from then on.
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(Debugger) +
                    "' already destroyed on application quit." +
                    " Won't create again - returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (Debugger)FindObjectOfType(typeof(Debugger));

                    // With duplicates present, the first one found is returned and an error is
                    // logged.
                    if (FindObjectsOfType(typeof(Debugger)).Length > 1)
                    {
                        Debug.LogError("[Debugger] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        // If no Debugger exists, one is created with no Text. _debugLog stays
                        // null, so ShowLog and _ApplyVisible do nothing on it.
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<Debugger>();
                        singleton.name = "(singleton) " + typeof(Debugger).ToString();

                        DontDestroyOnLoad(singleton);

                        Debug.Log("[Singleton] An instance of " + typeof(Debugger) +
                            " is needed in the scene, so '" + singleton +
                            "' was created with DontDestroyOnLoad.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }

    private static bool applicationIsQuitting = false;
    /// <summary>
    /// When Unity quits, it destroys objects in a random order.
    /// In principle, a Singleton is only destroyed when application quits.
    /// If any script calls Instance after it have been destroyed, 
    ///   it will create a buggy ghost object that will stay on the Editor scene
    ///   even after stopping playing the Application. Really bad!
    /// So, this was made to be sure we're not creating that buggy ghost object.
    /// </summary>
    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
