/*
 * Sends Unity Analytics custom events for level play and menu actions, and keeps one level's
 * timing state between calls. LevelStartLog resets the counters and starts the clock, and Update
 * adds frame time only while _isInGame is set. Each in-game log turns the seconds counted so far
 * into an integer DURATION and sends it with the level name and replay count. GameoverLog counts a
 * replay, VictoryLog stores the coins that later SaveMe and WatchAd events repeat, and
 * BackActionLog stops the clock. The menu logs keep no state and all send under the ACTION event
 * name with differing keys.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;

public class Analytic : MonoBehaviour
{
	private readonly string _ACTION_ = "ACTION";
	//	INGAME
	private readonly string _VICTORY_ = "VICTORY";
	private readonly string _GAMEOVER_ = "GAMEOVER";
	private readonly string _SAVEME_ = "SAVEME";
	private readonly string _WATCHAD_ = "WATCHAD";
	private readonly string _PURCHASE_ = "PURCHASE";

	//1. INGAME_BACK
	private readonly string _INGAME_BACK_ = "INGAME_BACK";
	private readonly string _INGAME_CAPTURE_ = "INGAME_CAPTURE";
	private readonly string _LEVEL_ = "LEVEL";
	private readonly string _COINS_ = "COINS";
	private readonly string _REPLAYS_ = "REPLAYS";
	private readonly string _DURATION_ = "DURATION";

	//2. UI_WORLD_MAP
	private readonly string _BUTTON_ = "BUTTON";

	//3. PURCHASE
	private readonly string _PRODUCT_ = "PRODUCT";

	//4. RESTORE_PURCHASE
	private readonly string _RESTORE_PURCHASE_ = "RESTORE_PURCHASE";

	//5. UI_OPTION
	private readonly string _TOGGLE_PREFIX_ = "TOGGLE_";
	private readonly string _UI_OPTION_ = "UI_OPTION";

	//6. UI_ABOUT
	private readonly string _UI_ABOUT_ = "UI_ABOUT";

	//7. UI_SHOP
	private readonly string _UI_SHOP_ = "UI_SHOP";

	//8. UI_WORLD_MAP
	private readonly string _UI_WORLD_MAP_ = "UI_WORLD_MAP";

	//9. USER_ID
	private readonly string _USER_ID = string.Empty;

	/// <summary>
	/// Awake sets this to the Analytic that woke last, and callers reach the logger through it.
	/// </summary>
	public static Analytic instance;

	private int _coins, _replays, _duration;
	private string _level;

	private float _countTime;
	private bool _isInGame;

	private void Awake ()
	{
		instance = this;
	}

	private void Update ()
	{
		if (_isInGame) {
			_countTime += Time.deltaTime;
		}
	}

	public void LevelStartLog (string levelName)
	{
		// Replays and duration restart with each level, so game overs from an earlier level are
		// not carried into this one's events.
		_countTime = 0;
		_duration = 0;
		_replays = 0;
		_isInGame = true;
		this._level = levelName;
	}

	public void CaptureScreenLog ()
	{
		if (!_isInGame) {
			return;
		}

		// Truncates the seconds, so 2.9 s becomes DURATION 2, and restarts the clock so the next
		// event measures only the time since this capture.
		_duration = (int)_countTime;
		_countTime = 0;
		// Sends nothing when there has been no game over since the level start and less than a
		// second has passed since the last reset of the clock.
		if (_replays == 0 && _duration == 0) {
			return;
		}

		Analytics.CustomEvent (_INGAME_CAPTURE_, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void BackActionLog ()
	{
		if (!_isInGame) {
			return;
		}
		// Clearing the flag stops Update from counting, and a second back call before another
		// LevelStartLog sends nothing.
		_isInGame = false;
		_duration = (int)_countTime;
		_countTime = 0;
		Analytics.CustomEvent (_INGAME_BACK_, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void GameoverLog ()
	{
		// Counts game overs since LevelStartLog, so the first game over sends REPLAYS 1.
		_replays++;
		_duration = (int)_countTime;
		_countTime = 0;
		Analytics.CustomEvent (_GAMEOVER_, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void SaveMeLog ()
	{
		// _countTime is not reset here, so the time after this event keeps adding to the same
		// count.
		_isInGame = true;
		_duration = (int)_countTime;
		Analytics.CustomEvent (_SAVEME_, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _COINS_, _coins},
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void WatchAdLog (string fromAd)
	{
		_isInGame = true;
		_duration = (int)_countTime;
		// Appends fromAd to the event name, so each ad source reports as its own event, e.g.
		// "WATCHAD" followed by the source string.
		Analytics.CustomEvent (_WATCHAD_ + fromAd, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _COINS_, _coins},
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void VictoryLog (int coin)
	{
		// The coins stored here are repeated in later SaveMe and WatchAd events until the next
		// victory.
		this._coins = coin;
		_duration = (int)_countTime;
		_countTime = 0;
		Analytics.CustomEvent (_VICTORY_, new Dictionary<string, object> {
			{ _LEVEL_, _level },
			{ _COINS_, _coins},
			{ _REPLAYS_, _replays},
			{ _DURATION_, _duration}
		});
	}

	public void PurchaseLog (string productID)
	{
		Analytics.CustomEvent (_PURCHASE_, new Dictionary<string, object> {
			{ _PRODUCT_, productID}
		});
	}

	public void RestorePurchaseLog ()
	{
		Analytics.CustomEvent (_ACTION_, new Dictionary<string, object> {
			{ _RESTORE_PURCHASE_, "done"}
		});
	}

	public void WorldMapLog (string level)
	{
		Analytics.CustomEvent (_ACTION_, new Dictionary<string, object> {
			{ _UI_WORLD_MAP_, "LINK" },
			{ _LEVEL_, level}
		});
	}

	public void OptionLog (string toggleName, string value)
	{
		// The toggle key is the prefix plus toggleName, so toggleName "SOUND" gives the key
		// "TOGGLE_SOUND".
		Analytics.CustomEvent (_ACTION_, new Dictionary<string, object> {
			{ _UI_OPTION_, "" },
			{ _TOGGLE_PREFIX_ + toggleName, value}
		});
	}

	public void FeedbackLog (string button)
	{
		Analytics.CustomEvent (_ACTION_, new Dictionary<string, object> {
			{ _UI_ABOUT_, "LINK" },
			{ _BUTTON_, button}
		});
	}
}
