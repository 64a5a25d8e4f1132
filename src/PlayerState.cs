/*
 * Runs the player's life in a level: spawning at the start point, turn handling, pickups, death,
 * and the two ways back into play, Reset and SaveMe. PlayerControl raises turnBegin and turnEnd.
 * On each turn begin a countdown decides when to record a new save point with coin and inventory
 * snapshots and tell Swarm to save transforms. On turn end, the block below decides between
 * falling to death, finishing the level or triggering interactive blocks. The static gameState is
 * also read by LevelState to allow saving only during play.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayerState : MonoBehaviour {
	public Notifier SwipeNotifier;
	// TAG NAME
	public static readonly string ENEMY_TAG = "Finish";
	public static readonly string COIN_TAG = "Coin";
	public static readonly string POINT_PLAYER_TAG = "PlayerPoint";
	public static readonly string NEXT_LEVEL_TAG = "Respawn";
	public static readonly string WATER_TAG = "Water";

	/// <summary>
	/// Position SaveMe returns the player to; Revert refreshes it every revertLastMove turns, and
	/// the debug object and gizmo show it.
	/// </summary>
	[HideInInspector]
	public Vector3 _pointSaveMe;

	//Privates variables
	private Vector3 _startPos;
	/// <summary>
	/// Turns left before the next save point is recorded; counts down from revertLastMove.
	/// </summary>
	private int _revertLastMove;
	private int _revertLastMoveSaveMe;
	private PlayerControl _playerControl;
	private Inventory _inventory;
	/// <summary>
	/// While this is set, touching an elevator that is above the player ends the game.
	/// </summary>
	public static bool isLockController = false;
	public static GameState gameState;

	/// <summary>
	/// Save-point interval in turns: with 2, the countdown goes 2 → 1 → 0, so a save point is
	/// recorded on every second turn begin during play.
	/// </summary>
	public int revertLastMove = 2;
	public GameObject debug;
	public GameObject dieEffect;
	public GameObject dieByWater;
	public GameObject dieByBullet;
	public GameObject fallGround;

	private int coin;
	/// <summary>
	/// Level coin count at the last save point, restored by SaveMe.
	/// </summary>
	private int _revertCoin;
	/// <summary>
	/// Number of Coin-tagged objects in the scene when Init ran, shown on the review screen.
	/// </summary>
	private int coinCount;

	private ScrollRectSnap_CS _scroll;

	/// <summary>
	/// Subscribes to PlayerControl's turn events; the state stays none until Init or Reset sets it
	/// to playing.
	/// </summary>
	void Start() {
		gameState = GameState.none;
		_playerControl = GetComponent<PlayerControl>();
		_scroll = FindObjectOfType<ScrollRectSnap_CS>();
		_inventory = GetComponent<Inventory>();
		_playerControl.turnBegin += _TurnBegin;
		_playerControl.turnEnd += _TurnEnd;
	}
	/// <summary>
	/// A turn that starts with nothing hit ends the game at once, after Revert has had its chance
	/// to record a save point.
	/// </summary>
	private void _TurnBegin(RaycastHit hit) {
		Revert();
		if (hit.collider == null) {
			GameOver();
		}
	}

	/// <summary>
	///     Revert the last position to the Player or alls Mover.
	/// </summary>
	public void Revert() {
		if (gameState== GameState.playing) {
			_revertLastMove--;
			// Position, coins and inventory are stored together, so SaveMe restores a matching
			// set, and Swarm is told to save its transforms at the same moment.
			if (_revertLastMove <= 0) {
				_revertCoin = coin;
				_revertLastMove = revertLastMove;
				_pointSaveMe = transform.position;
				_inventory.SaveItem();
				_TriggerRevert();
			}
		}
	}

	void Update() {
		// Keeps the debug marker on the current save point every frame.
		debug.transform.position = _pointSaveMe;
	}

	/// <summary>
	/// Triggers if has no block or has block.
	/// </summary>
	/// <param name="hit">Hit.</param>
	private void _TurnEnd(RaycastHit hit) {
		// No block under the player after the move counts as a fall and ends the game.
		if (hit.collider == null) {
			SoundManager.instance.PlayFallDown();
			GameOver();
		}
		// A height above 2 counts as a drop and adds the landing effect and sound before the
		// normal step sound.
		if (hit.collider != null) {
			//Check if has fall ground
			if (_playerControl.height > 2) {
				// Effect When Fall To Ground
				Instantiate<GameObject>(fallGround, transform.position, dieEffect.transform.rotation);
				SoundManager.instance.PlayFallGround();
			}
			//PLAY SOUND
			SoundManager.instance.PlayStep();


			// Swarm receives the turn-end message before the base turn message, and both are sent
			// before the landed block is handled.
			_TriggerTurn(Swarm.TURN_BASE + Swarm.TURN_END);

			_TriggerTurn(Swarm.TURN_BASE);

			ActionTurnBase(hit);
			if (SwipeNotifier != null) {
				SwipeNotifier.Invoke();
			}
		}
	}
	
	/// <summary>
	/// Handles the block landed on. An EndPoint finishes the level, saves the inventory, adds the
	/// level's coins to the stored total, shows the win and review screens, sets the state to end
	/// and returns. An ITrigger is activated when its id is empty or the inventory holds that id. A
	/// collider named like Elevator carries the player.
	/// </summary>
	public void ActionTurnBase(RaycastHit hit) {
		if (hit.collider.GetComponent<EndPoint>() != null) {
			//To next level
			hit.collider.GetComponent<EndPoint>().NextLevel();

			_inventory.SaveData();
			// Level coins join the stored total only here; a game over discards them.
			CoinTable.instance.SaveCoin(coin + PlayerPrefs.GetInt(CoinTable.COIN_KEY));
			//Snapshot
			FindObjectOfType<SnapshotShare>().Snapshot();
			UIManager.instance.Win();
			UIManager.instance.Review(coin, coinCount);
			gameState = GameState.end;

			//Analytic Log Victory
			Analytic.instance.VictoryLog(coin);
			return;
		} else if (hit.collider.GetComponent<ITrigger>() != null) {
			// Interact
			if (hit.collider.GetComponent<ITrigger>().id != string.Empty) {
				if (GetComponent<Inventory>().CheckItem(hit.collider.GetComponent<ITrigger>().id)) {
					hit.collider.GetComponent<ITrigger>().Active();
				}
			}
			if (hit.collider.GetComponent<ITrigger>().id == string.Empty) {
				hit.collider.GetComponent<ITrigger>().Active();
			}
		}
		// The Elevator component sits on the hit object's parent, while the player is parented to
		// the hit object itself and moves with it.
		if (hit.collider.name == Elevator.name) {
			transform.parent = hit.transform;
			hit.transform.parent.GetComponent<Elevator>().On(_playerControl.height);
		}

	}

	/// <summary>
	/// Triggers the turn.
	/// </summary>
	/// <param name="message">Message.</param>
	private void _TriggerTurn(string message) {
		// Unity's SendMessage calls the named method on Swarm's GameObject.
		Swarm.Instance.SendMessage(message);
	}

	/// <summary>
	/// Triggers the revert.
	/// </summary>
	private void _TriggerRevert() {
		Swarm.Instance.SendMessage(Swarm.SAVE_TRANSFORM);
	}

	/// <summary>
	/// An enemy contact ends the game first. A LoopMover enemy returns early, which skips the
	/// remaining checks, while other enemies fall through to them. Water here only adds its effect
	/// and sound.
	/// </summary>
	private void OnTriggerEnter(Collider col) {
		if (col.tag == ENEMY_TAG) {
			GameOver();
			if (col.GetComponent<LoopMover>() != null) {
				Instantiate<GameObject>(dieByBullet, transform.position, dieEffect.transform.rotation);
				return;
			} else {
				Instantiate<GameObject>(dieEffect, transform.position, dieEffect.transform.rotation);
			}
		}
		if (col.tag == WATER_TAG) {
			Instantiate<GameObject>(dieByWater, transform.position, dieEffect.transform.rotation);
			SoundManager.instance.PlayFallWater();
		}
		if (col.name == Elevator.name) {
			if (col.transform.position.y > transform.position.y && isLockController) {
				GameOver();
			}
		}
		if (col.tag == COIN_TAG) {
			SoundManager.instance.PlayEatCoin();
			// Adds one coin, shows level coins plus the stored total, detaches the player,
			// re-casts PlayerControl's ray and hides the coin.
			coin++;
			UIManager.instance.UpdateCoin(coin + PlayerPrefs.GetInt(CoinTable.COIN_KEY));
			//Remove Player from Parent
			transform.parent = null;
			_playerControl.InitRayCast();
			col.GetComponent<Coin>().SetActive(false);
		}
	}

	/// <summary>
	/// Fail this instance.
	/// </summary>
	public void GameOver() {
		// Ends play: the state becomes end, the player's collider and mesh are hidden, and the
		// level coins are set to 0, so the display falls back to the stored total.
		AdMob.instance.RefreshFreeSaveMeButton(false, false);
		FindObjectOfType<SnapshotShare>().Snapshot();
		SoundManager.instance.PlayGameOver();
		gameState = GameState.end;
		UIManager.instance.GameOver();
		_playerControl.Reset();
		UIManager.instance.UpdateCoin(PlayerPrefs.GetInt(CoinTable.COIN_KEY));
		SetActive(false);
		coin = 0;

		//Analytic Log GameOver Event
		Analytic.instance.GameoverLog();
	}

	/// <summary>
	/// Restarts the level from _startPos. The inventory is saved, Swarm receives RESET, and the
	/// inventory is reinitialised. The save point, countdown and coin snapshot return to their
	/// start values, and the state goes back to playing.
	/// </summary>
	public void Reset() {
		//Load Ad
		AdMob.instance.LoadAd();
		//Reset Rotation;
		transform.rotation = Quaternion.identity;
		//Save Data
		_inventory.SaveData();
		_playerControl.Reset();
		Swarm.Instance.SendMessage(Swarm.RESET);
		_inventory.Init();
		_revertCoin = 0;
		UIManager.instance.UpdateCoin(PlayerPrefs.GetInt(CoinTable.COIN_KEY));
		transform.position = _startPos;
		_pointSaveMe = _startPos;
		_revertLastMove = revertLastMove;
		//Ui
		UIManager.instance.GamePlay();
		isLockController = false;
		gameState = GameState.playing;
		SetActive(true);
	}

	/// <summary>
	/// Choices SaveMe by coin.
	/// </summary>
	public void SaveMeOfCoin() {
		// Revives only when CoinTable.CanBuy accepts SaveMeCost; otherwise nothing happens.
		if (CoinTable.instance.CanBuy(CoinTable.SaveMeCost)) {
			SaveMe();
		}
	}

	/// <summary>
	/// SaveMe by ads.
	/// </summary>
	public void SaveMe() {
		//Reset Rotation;
		transform.rotation = Quaternion.identity;
		// Rewinds to the last save point: Swarm receives SAVE_ME, coins go back to their count at
		// that point, and the player is placed at _pointSaveMe unparented before play resumes.
		_inventory.SaveMe();
		Swarm.Instance.SendMessage(Swarm.SAVE_ME);
		coin = _revertCoin;
		UIManager.instance.UpdateCoin(coin + PlayerPrefs.GetInt(CoinTable.COIN_KEY));
		_revertLastMove = revertLastMove;
		transform.position = _pointSaveMe;
		transform.parent = null;
		_playerControl.Reset();
		_playerControl.SaveMe();
		//Ui
		isLockController = false;
		gameState = GameState.playing;
		UIManager.instance.GamePlay();
		SetActive(true);

		//Analytic Log
		Analytic.instance.SaveMeLog();
	}

	/// <summary>
	/// Init this instance.
	/// </summary>

	public void Init() {
		//Load Ad
		AdMob.instance.LoadAd();
		//Reset Transform
		transform.position = GameObject.FindGameObjectWithTag(POINT_PLAYER_TAG).transform.position;
		transform.rotation = Quaternion.identity;
		ChangeSkin();
		// Init Data
		_inventory.Init();
		// _startPos is taken after moving to the PlayerPoint-tagged object, so Reset returns the
		// player there.
		_startPos = transform.position;
		_revertLastMove = revertLastMove;
		_pointSaveMe = _startPos;
		_playerControl.Reset();
		//Init coins
		coin = 0;
		UIManager.instance.UpdateCoin(PlayerPrefs.GetInt(CoinTable.COIN_KEY));
		//Init gameState
		gameState = GameState.playing;
		//Init Ui
		isLockController = false;
		//Init Total Coin in Level
		GameObject[] _coinList = GameObject.FindGameObjectsWithTag(COIN_TAG);
		coinCount = _coinList.Length;
		SetActive(true);// fix show mesh fist time play
	}

	/// <summary>
	/// Sets the active.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetActive(bool active) {
		// Hides the player and turns off its collisions without deactivating the GameObject, so
		// its scripts keep running; only the first MeshRenderer found is toggled.
		GetComponent<Collider>().enabled = active;
		GetComponentInChildren<MeshRenderer>().enabled = active;
	}

	/// <summary>
	/// Changes the skin.
	/// </summary>
	public void ChangeSkin() {
		// Replaces child 1 with a copy of the selected character's skin, placed at the player's
		// origin with zero rotation and a scale of 0.025.
		GameObject _skinFake = transform.GetChild(1).gameObject;
		GameObject _skin = _scroll.bttn[ScrollRectSnap_CS.selectedCharacterID].character;
		GameObject _newSkin = Instantiate(_skin, _skinFake.transform.position, _skin.transform.rotation);
		_newSkin.transform.SetParent(this.transform);
		_newSkin.transform.eulerAngles = Vector3.zero;
		_newSkin.transform.localPosition = Vector3.zero;
		_newSkin.transform.localScale = new Vector3(0.025f,0.025f,0.025f);
		Destroy(_skinFake);
	}

	protected void OnDrawGizmos() {
		// Draws a one-unit red cube at the save point in the Scene view.
		Gizmos.color = Color.red;
		Gizmos.DrawCube(_pointSaveMe, Vector3.one);
	}

	
}
