/*
 * Loads world packages (asset bundles with a .cr extension) from the device's persistent data
 * folder into a list of worlds, each holding level prefabs. It can also probe a server for further
 * numbered world packages and download them into that folder. SetUpWorld picks a world by name,
 * applies its light and background sound, and copies its levels into the cached level list. Init
 * instantiates one of those cached levels by index, places the end-point marker, starts the
 * weather and records the world and level in a save file. InitData runs in Start, before any world
 * can be found, and LoadLevelPlaying replays the saved pair to resume play.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SgLib;

public class LevelManager : MonoBehaviour {
    /// <summary>
    /// Key under which FileData stores the last played world and level; _SaveLevelPlaying writes it
    /// and LoadLevelPlaying reads it.
    /// </summary>
    public static readonly string FILE_DATA_LEVEL_NAME = "LevelPlaying";

    // VAR --ADD file pub name
    public readonly string NAME_FILE = "world";
    /// <summary>
    /// Base address for server world packages; Start overwrites it with a value ending in a slash,
    /// which matters because file names are appended directly to it.
    /// </summary>
    public string pathServer = "http://downloads.example/android";

    /// <summary>
    /// Folder for downloaded .cr packages; Start sets it to the persistent data path plus a
    /// trailing slash, since file names are joined onto it without a separator.
    /// </summary>
    public string pathLOCAL = "";
    /// <summary>
    /// Static reference to the manager, assigned in Awake.
    /// </summary>
    public static LevelManager Instance;

    /// <summary>
    /// level cached.
    /// </summary>
    private List<GameObject> levels;

    /// <summary>
    /// Current Data Level.
    /// </summary>
    [HideInInspector]
    public GameObject data = null;

    /// <summary>
    /// The light game. Default is None.
    /// </summary>
    public GameObject lightGame;

    /// <summary>
    /// The point end effect.
    /// </summary>
    public GameObject pointEndEffect;

    /// <summary>
    /// The worlds. not edit here !
    /// </summary>
    public List<World> worlds;

    /// <summary>
    /// The test local. mac dinh = false.
    /// </summary>
    public bool testLocal = false;

    /// <summary>
    /// The name of the world playing.
    /// </summary>
    public string worldName;

    /// <summary>
    /// The name of the level playing.
    /// </summary>
    public string levelName;

    #region Privates variables
    /// <summary>
    /// Light object instantiated from the current world's lightWorld prefab; replaced each time
    /// SetInstantiatedLightmap runs.
    /// </summary>
    private GameObject _light;
    /// <summary>
    /// Weather component found in the scene at Start; Init and ClearData start and stop it, so it
    /// must exist before any level is built.
    /// </summary>
    private Weather _weather;
    /// <summary>
    /// Single end-point marker reused across levels; GenPointEndEffect moves it rather than
    /// creating a new one while it still exists.
    /// </summary>
    private GameObject _pointEndEffect;
    #endregion

    /// <summary>
    /// Assigning in Awake makes the instance available before any Start method in the scene runs.
    /// </summary>
    void Awake() {
        Instance = this;      
    }

    void Start() {
        // The trailing slash is needed because GetAssetBundle and _GetNamesDataServer append names
        // straight onto this string.
        pathServer = "http://downloads.example/android/"; // Enables this to get data from server
        pathLOCAL = Application.persistentDataPath + "/";
        // Loads the locally stored worlds now so that SetUpWorld can find them later.
        InitData();
        if (lightGame == null)
            lightGame = FindObjectOfType<Light>().gameObject;
        _weather = FindObjectOfType<Weather>();
        // Creates the end-point marker once at the origin; GenPointEndEffect later moves it next
        // to each level's EndPoint.
        _pointEndEffect = Instantiate<GameObject>(pointEndEffect, Vector3.zero, pointEndEffect.transform.rotation);
    }

    /// <summary>
    /// Builds level number index of the current world: any previous level instance is destroyed
    /// first, the prefab is instantiated at the origin, and its LevelState is keyed by
    /// "world.level" (world1 and index 2 give "world1.2"). An index past the cached list resets
    /// Swarm's level counter to 0 and builds nothing, though levelName has already been updated.
    /// </summary>
    public void Init(int index) { // Create gameobject Level.
        levelName = index.ToString();
        if (index >= levels.Count) {
            Swarm.Instance.level = 0;
            return;
        }
        if (data != null) {
            ClearData();
        }
        data = Instantiate<GameObject>(levels[index], Vector3.zero, levels[index].transform.rotation);
        data.GetComponent<LevelState>().Init(worldName + "." + levelName);
        // Looks up the EndPoint inside the newly created level; the marker is parented to it.
        GenPointEndEffect(FindObjectOfType<EndPoint>().transform);
        _weather.Init();
        //Save world and level playing
        _SaveLevelPlaying(worldName, levelName);
        // Analytics uses one-based numbers: index 0 of world1 is logged as "WORLD1L1".
        string _playingLevel = (1 + index).ToString();
        Analytic.instance.LevelStartLog((string.Format("{0}L{1}", worldName, _playingLevel)).ToUpper());
    }

    /// <summary>
    /// Stops the weather and detaches the player from any level object it is parented to, so the
    /// player is not destroyed with the level. It then removes the level and asks Unity to free
    /// unused assets and collect garbage.
    /// </summary>
    public void ClearData() {
        _weather.DeactiveWeather();
        FindObjectOfType<PlayerState>().transform.parent = null;
        if (data != null) {
            // Deactivating first hides the level at once, because Destroy only takes effect at the
            // end of the frame.
            data.SetActive(false);
            Destroy(data);
            data = null;
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }

    /// <summary>
    /// Destroys the previous world's light before instantiating the new one, so only one world
    /// light exists at a time.
    /// </summary>
    private void SetInstantiatedLightmap(GameObject prefab) {
        ResetLight();
        _light = Instantiate<GameObject>(prefab);
    }

    /// <summary>
    /// Places the marker 3 units above the given transform and parents it there: an EndPoint at (4,
    /// 0, 7) puts the marker at (4, 3, 7). It also hides the end point's own mesh. A null transform
    /// leaves the marker untouched.
    /// </summary>
    private void GenPointEndEffect(Transform atPos) {
        if (atPos != null) {
            Vector3 effectPosition = new Vector3(atPos.position.x, atPos.position.y + 3f, atPos.position.z);
            if (_pointEndEffect != null) {
                _pointEndEffect.transform.position = effectPosition;
                _pointEndEffect.GetComponent<ObjectMove>().RefreshAnchor();
            }
            else {
                // The marker is recreated here if it is gone, for example after being destroyed
                // together with a previous level it was parented to.
                _pointEndEffect = Instantiate<GameObject>(pointEndEffect, effectPosition, pointEndEffect.transform.rotation);
            }
            _pointEndEffect.transform.SetParent(atPos);
            if (atPos.GetComponent<MeshRenderer>() != null) {
                atPos.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    public void ResetLight() {
        if (_light != null) {
            Destroy(_light);
        }
    }

    /// <summary>
    /// Starts the download as a coroutine; the call returns before the file is written.
    /// </summary>
    public void DownLoadAsset(string url, string name) {
        StartCoroutine(GetAssetBundle(url, name));
    }

    /// <summary>
    /// Requests url + name, so url must end with a separator. On success the bytes go to pathLOCAL
    /// + name + ".cr"; on error the message is only logged and nothing is saved. The notification
    /// is hidden in both cases, and a new world is not added to worlds until InitData runs again.
    /// </summary>
    private IEnumerator GetAssetBundle(string url, string name) {
        UIManager.instance.SetNotification(true);
        WWW _objSERVER = new WWW(url + name);
        yield return _objSERVER;
        if (!string.IsNullOrEmpty(_objSERVER.error)) {
            Debug.Log(_objSERVER.error);
        } else
            SaveDownloadedAsset(_objSERVER, pathLOCAL + name + ".cr");
        UIManager.instance.SetNotification(false);
    }

    /// <summary>
    /// Replaces the cached level list with a new list of the same prefab references, so later
    /// changes to the world's list do not alter it.
    /// </summary>
    private void _SetData(List<GameObject> data) {
        Debugger.Instance.ShowLog("Set data from downloaded package:");
        this.levels = new List<GameObject>();
        foreach (var item in data) {
            this.levels.Add(item);
        }
    }

    /// <summary>
    /// Removes from worldNames, in place, the server names whose .cr file is already on the device;
    /// for example "world2" is dropped when fileNames contains "world2.cr".
    /// </summary>
    private void _RemoveFileDuplicate(List<string> fileNames, List<string> worldNames) {
        for (int i = 0; i < fileNames.Count; i++) {
            for (int j = 0; j < worldNames.Count; j++) {
                if (worldNames[j] + ".cr" == fileNames[i])
                    worldNames.RemoveAt(j);
            }
        }
    }

    /// <summary>
    /// Returns the file names, extension included, of the .cr files in pathLOCAL, or null after
    /// logging if the folder cannot be read.
    /// </summary>
    private List<string> _GetNamesFileData() {
        try {
            //Get File in Device
            DirectoryInfo dir = new DirectoryInfo(pathLOCAL);
            FileInfo[] fileinfo = dir.GetFiles("*.cr");
            List<string> fileNames = new List<string>();
            foreach (FileInfo file in fileinfo) {
                fileNames.Add(file.Name);
            }
            return fileNames;
        } catch (System.Exception e) {
            Debugger.Instance.ShowLog(e.ToString());
        }
        return null;
    }

    /// <summary>
    /// Probes world1, world2 and so on under url and stops at the first missing number, so
    /// numbering must be continuous: if world3 is absent, world4 is never checked. Names already
    /// stored locally are removed before the list is returned.
    /// </summary>
    private List<string> _GetNamesDataServer(string url) {
        var worldNames = new List<string>();

        for (int i = 1; i <= 99999; i++) {
            var _url = url + NAME_FILE + i;
            if (_URLExists(_url)) {
                string newFileName = NAME_FILE + i;
                worldNames.Add(newFileName);
            }
            else
                break;
        }
        Debugger.Instance.DebugList(worldNames);
        //Remove file names exits in device
        _RemoveFileDuplicate(_GetNamesFileData(), worldNames);
        return worldNames;
    }

    /// <summary>
    /// Sends a blocking HEAD request with a 1.2 second timeout. Any exception, including a timeout
    /// or an HTTP error status, counts as missing.
    /// </summary>
    private bool _URLExists(string url) {
        bool result = true;

        WebRequest webRequest = WebRequest.Create(url);
        webRequest.Timeout = 1200; // miliseconds
        webRequest.Method = "HEAD";

        try {
            webRequest.GetResponse().Close();
        } catch {
            result = false; // Any exception will returns false.
        }

        return result;
    }

    /// <summary>
    /// Selects the world with the given name, instantiates its light, loads its levels into the
    /// cache, and switches the background music only when moving to a different world. worldName is
    /// set even when no world matches, and in that case the previously cached levels remain.
    /// </summary>
    public void SetUpWorld(string name) {
        if (worlds.Count > 0) {
            World _world = worlds.Find(w => w.name == name);
            if (_world != null) {
                //Setup light
                if (_world.lightWorld != null)
                    SetInstantiatedLightmap(_world.lightWorld);
                // The comparison uses worldName before it is updated below, which is why that
                // assignment must stay last.
                if (_world.soundBackGround != null && worldName != name)
                    SoundManager.instance.SetSoundBackGround(_world.soundBackGround);
                _SetData(_world.levels);
            }
        }
        worldName = name;
    }

    /// <summary>
    /// Overwrites any existing file at path with the downloaded bytes.
    /// </summary>
    public void SaveDownloadedAsset(WWW objSERVER, string path) {
        byte[] bytesSERVERCR = objSERVER.bytes;

        File.WriteAllBytes(path, bytesSERVERCR);

        Debug.Log("Save Complete!" + path);
    }

    /// <summary>
    /// Deletes every .cr package in pathLOCAL; worlds already loaded into memory stay in the list.
    /// </summary>
    public void DeleteData() {
        foreach (var file in _GetNamesFileData())
            File.Delete(pathLOCAL + file);
    }

    /// <summary>
    /// Passes the server worlds not yet on the device to the UI; the server probing blocks until it
    /// finishes.
    /// </summary>
    public void InitWorldDownLoad() {
        UIManager.instance.InitWorldDownLoad(_GetNamesDataServer(pathServer));
    }

    /// <summary>
    /// Unless testLocal is set, rebuilds worlds from each .cr file. Every asset in a bundle is cast
    /// to GameObject and becomes a level, in the order LoadAllAssets returns them, and the world
    /// takes the bundle's name. With testLocal true, the worlds list set in the inspector is kept.
    /// </summary>
    public void InitData()
    {
        if (!testLocal)
        {
            worlds = new List<World>();
            var _namesFile = _GetNamesFileData();
            if (_namesFile.Count > 0)
            {
                for (int i = 0; i < _namesFile.Count; i++)
                {
                    AssetBundle _assetBundle = null;
                    try
                    {
                        _assetBundle = AssetBundle.LoadFromFile(Path.Combine(pathLOCAL, _namesFile[i]));
                        if (_assetBundle == null) continue;
                        UnityEngine.Object[] _objs = _assetBundle.LoadAllAssets();
                        World _world = new World()
                        {
                            levels = new List<GameObject>(),
                            name = _assetBundle.name
                        };
                        foreach (var item in _objs)
                        {
                            _world.levels.Add((GameObject)item);
                        }
                        worlds.Add(_world);
                        // Unload(false) releases the bundle but keeps the loaded prefabs alive, so
                        // the level references stay usable.
                        _assetBundle.Unload(false);
                    }
                    catch (System.Exception ex)
                    {
                        Debugger.Instance.ShowLog(ex.ToString());
                        // Releases a bundle that failed part way through, so it does not stay
                        // loaded.
                        if (_assetBundle != null) _assetBundle.Unload(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the State of gameobjects that are in CurrentLevel.
    /// </summary>
    public void SaveState() {
        if (data != null && data.GetComponent<LevelState>() != null) {
            data.GetComponent<LevelState>().SaveState();
        }
    }

    /// <summary>
    /// Resets the state of gameobjects that are in CurrentLevel. Notes: It only resets while PlayerState.gameState == GameState.playing, unless "forced" is set !
    /// </summary>
    /// <param name="forced">If set to <c>true</c> forced.</param>
    public void ResetState(bool forced = false) {
        if (data != null && data.GetComponent<LevelState>() != null) {
            data.GetComponent<LevelState>().ResetState(forced);
        }
    }

    /// <summary>
    /// Saves the playing level and world.
    /// </summary>
    /// <param name="playingWorld">Playing world.</param>
    /// <param name="playingLevel">Playing level.</param>
    private void _SaveLevelPlaying(string playingWorld, string playingLevel) {
        // Logs only in development builds.
        if (Debug.isDebugBuild) {
            Debug.Log(string.Format("World={0} Level={1}",playingWorld,playingLevel));
        }
        FileData.SaveFile(new LevelData() { levelName = playingLevel, worldName = playingWorld }, FILE_DATA_LEVEL_NAME);
    }

    /// <summary>
    /// Loads last saved level and world.
    /// </summary>
    public bool LoadLevelPlaying() {
        // Returns true only when both saved names are non-empty and the world setup, level parsing
        // and start all succeed. A levelName that is not a number makes int.Parse throw, which is
        // caught and reported as false.
        var levelData = FileData.LoadFile<LevelData>(FILE_DATA_LEVEL_NAME);
        if (levelData != null) {
            if (levelData.worldName != string.Empty && levelData.levelName != string.Empty) {
                try {
                    //Setup world
                    SetUpWorld(levelData.worldName);
                    //Init Level with index (Level is name file)
                    Swarm.Instance.Init(int.Parse(levelData.levelName));
                    //Show GamePlay
                    UIManager.instance.GamePlay();
                } catch (Exception) {
                    Debug.Log(string.Format("[LoadLevelPlaying] Can't setup world={0} level={1}", levelData.worldName, levelData.levelName));
                    return false;
                }
                //Everything OK
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the level.
    /// </summary>
    /// <param name="worldName">World name.</param>
    /// <param name="levelName">Level name.</param>
    public void LoadLevel(string worldName, string levelName) {
        // Shows the gameplay UI first, then sets up the world and starts level index levelName
        // through Swarm; a non-numeric levelName throws here, unlike in LoadLevelPlaying.
        UIManager.instance.GamePlay();
        SetUpWorld(worldName);
        Swarm.Instance.Init(int.Parse(levelName));
    }
}

/// <summary>
/// A world loaded from a package or set in the inspector; levels are indexed by position, which is
/// the index Init receives.
/// </summary>
[System.Serializable]
public class World {
    public string name;
    public AudioClip soundBackGround;
    public GameObject lightWorld;
    public List<GameObject> levels;
}

/// <summary>
/// Serialized last played pair; levelName holds the zero-based level index as text.
/// </summary>
[System.Serializable]
public class LevelData {
    public string worldName;
    public string levelName;
}
