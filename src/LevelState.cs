/*
 * Keeps the progress of a level's moving objects across sessions. Init names each Mover and
 * LoopMover after its position in the found array, reads the DataState saved under the level name,
 * and restores every object whose name matches; one frame later it moves the player to the saved
 * point. SaveState writes the current save points back under the same key, but only while the game
 * is playing. ResetState clears the saved object list and keeps the player point. The camera field
 * of view is also fitted to the size of the level's ground.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelState : MonoBehaviour {
    /// <summary>
    /// Suffixes for the generated ids: the third Mover found is named "2_Mover". Saved entries
    /// therefore match only while objects are found in the same order.
    /// </summary>
    public static readonly string NAME_MOVER = "_Mover";
    public static readonly string NAME_LOOPMOVER = "_LoopMover";

    /// <summary>
    /// FileData key for this level, the "world.level" string passed to Init.
    /// </summary>
    private string _nameLevel;
    private Mover[] _moverList;
    private LoopMover[] _loopMoverList;
    private Transform _player;

    /// <summary>
    /// Fits the camera whenever the level object is enabled, as well as at the end of Init.
    /// </summary>
    void OnEnable() {
        _FixZoomCamera();
    }

    public void Init(string nameLevel) {
        this._player = FindObjectOfType<PlayerState>().transform;
        this._nameLevel = nameLevel;
        this._moverList = FindObjectsOfType<Mover>();
        this._loopMoverList = FindObjectsOfType<LoopMover>();
        _RenameMover(_moverList);
        _RenameLoopMover(_loopMoverList);
        _LoadState();
        _FixZoomCamera();
    }

    /// <summary>
    /// Uses the first child's mesh as the ground. With largest size s and camera distance d, the
    /// field of view becomes 2·atan(s/d) in degrees plus 10; s = 10 and d = 10 give 90 + 10 = 100.
    /// A UnityException while measuring is logged and the field of view is left unchanged.
    /// </summary>
    void _FixZoomCamera() {
        //Get Size plane Ground
        Vector3 _sizeGround;
        float _maxSizeGround;
        try {
            _sizeGround = transform.GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
            _maxSizeGround = Mathf.Max(_sizeGround.x, _sizeGround.y, _sizeGround.z);
            float _distancePerspective = Vector3.Distance(Camera.main.transform.position, transform.position);
            FindObjectOfType<CameraFollow>().fieldOfView = 2 * Mathf.Atan(_maxSizeGround / _distancePerspective) * Mathf.Rad2Deg + 10;
        } catch (UnityException) {
            Debugger.Instance.ShowLog("Can't locate ground to measure for camera zoom !");
        }
    }

    /// <summary>
    /// Builds one StructState per Mover, with move count and moved flag, and one per LoopMover,
    /// with position only. It replaces the saved list in the existing DataState, so other fields
    /// such as unLock are kept, and stores the player's current save point.
    /// </summary>
    void _SaveState() {
        List<StructState> _datas = new List<StructState>();

        for (int i = 0; i < _moverList.Length; i++) {
            StructState _data = new StructState();
            _data.id = _moverList[i].name;
            _data.countMove = _moverList[i]._saveCountMove;
            _data.isMoved = _moverList[i]._isMovedSaveMe;
            _data.pointSaveMeX = _moverList[i]._pointSaveMe.x;
            _data.pointSaveMeY = _moverList[i]._pointSaveMe.y;
            _data.pointSaveMeZ = _moverList[i]._pointSaveMe.z;
            _datas.Add(_data);
        }

        for (int i = 0; i < _loopMoverList.Length; i++) {
            StructState _data = new StructState();
            _data.id = _loopMoverList[i].name;
            _data.pointSaveMeX = _loopMoverList[i]._pointSaveMe.x;
            _data.pointSaveMeY = _loopMoverList[i]._pointSaveMe.y;
            _data.pointSaveMeZ = _loopMoverList[i]._pointSaveMe.z;
            _datas.Add(_data);
        }
        
        DataState _dataState = FileData.LoadFile<DataState>(_nameLevel);
        if (_dataState == null) {
            _dataState = new DataState();
        }
        _dataState.data = _datas;

        //Save start point of player
        Vector3 _playerPos = _player.GetComponent<PlayerState>()._pointSaveMe;
        _dataState.pointPlayerX = _playerPos.x;
        _dataState.pointPlayerY = _playerPos.y;
        _dataState.pointPlayerZ = _playerPos.z;

        FileData.SaveFile<DataState>(_dataState, _nameLevel);
    }

    /// <summary>
    /// Each saved entry is matched by id against both arrays, and entries with no matching object
    /// are ignored. The player is moved only when the saved list is non-empty.
    /// </summary>
    void _LoadState() {
        DataState _dataState = FileData.LoadFile<DataState>(_nameLevel);
        if (_dataState != null && _dataState.data != null)
            if (_dataState.data.Count > 0) {
                for (int i = 0; i < _dataState.data.Count; i++) {
                    if (_getMoverWithID(_dataState.data[i].id) != null)
                        _getMoverWithID(_dataState.data[i].id).SaveMe(_dataState.data[i].isMoved,
                                                                                   _dataState.data[i].countMove,
                                                                                   new Vector3(_dataState.data[i].pointSaveMeX,
                                                                                               _dataState.data[i].pointSaveMeY,
                                                                                               _dataState.data[i].pointSaveMeZ));
                    if (_getLoopMoverWithID(_dataState.data[i].id) != null)
                        _getLoopMoverWithID(_dataState.data[i].id).SaveMe(_dataState.data[i].isMoved,
                                                                                   _dataState.data[i].countMove,
                                                                                   new Vector3(_dataState.data[i].pointSaveMeX,
                                                                                               _dataState.data[i].pointSaveMeY,
                                                                                               _dataState.data[i].pointSaveMeZ));
                }
                StartCoroutine(_init(_dataState));
            }
    }

    /// <summary>
    /// Waits one frame, then places the player at the saved point and makes it the player's new
    /// save point.
    /// </summary>
    IEnumerator _init(DataState dataState) {
        yield return null;
        //Reset position
        _player.transform.position = new Vector3(dataState.pointPlayerX, dataState.pointPlayerY, dataState.pointPlayerZ);
        _player.GetComponent<PlayerState>()._pointSaveMe = _player.transform.position;
    }

    /// <summary>
    /// Linear search by generated name; returns null when nothing matches.
    /// </summary>
    Mover _getMoverWithID(string id) {
        for (int i = 0; i < _moverList.Length; i++) {
            if (_moverList[i].name == id)
                return _moverList[i];
        }
        return null;
    }

    LoopMover _getLoopMoverWithID(string id) {
        for (int i = 0; i < _loopMoverList.Length; i++) {
            if (_loopMoverList[i].name == id)
                return _loopMoverList[i];
        }
        return null;
    }

    void _RenameMover(Mover[] moverList) {
        for (int i = 0; i < moverList.Length; i++) {
            moverList[i].name = i + NAME_MOVER;
        }
    }

    void _RenameLoopMover(LoopMover[] LoopMoverList) {
        for (int i = 0; i < LoopMoverList.Length; i++) {
            LoopMoverList[i].name = i + NAME_LOOPMOVER;
        }
    }

    void OnApplicationPause() {
    }

    void OnApplicationQuit() {
    }

    /// <summary>
    /// Writes only while the game is playing, so after a level ends the file keeps the last state
    /// saved during play; the log line prints in every case.
    /// </summary>
    public void SaveState() {
        if (PlayerState.gameState == GameState.playing)
            _SaveState();
        Debug.Log("Save");
    }

    /// <summary>
    /// Resets the state.
    /// </summary>
    /// <param name="forced">If true, reset in any game state. false, reset only in GameState.playing.</param>
    public void ResetState(bool forced = false) {
        if (PlayerState.gameState == GameState.playing || forced) {
            var _data = FileData.LoadFile<DataState>(_nameLevel);
            if (_data != null) {
                _data.data = null;
                FileData.SaveFile<DataState>(_data, _nameLevel);
            }
        }
    }
}

/// <summary>
/// Saved per level under the LevelState key; the pointPlayer fields hold the player's save point.
/// </summary>
[System.Serializable]
public class DataState {
    public bool unLock;
    public List<StructState> data;
    public float pointPlayerX, pointPlayerY, pointPlayerZ;
}

/// <summary>
/// One object's saved state; LoopMover entries leave countMove and isMoved at their defaults of 0
/// and false.
/// </summary>
[System.Serializable]
public class StructState {
    public string id;
    public int countMove;
    public bool isMoved;
    public float pointSaveMeX, pointSaveMeY, pointSaveMeZ;
}
