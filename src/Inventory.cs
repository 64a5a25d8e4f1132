/*
 * Holds the player's item ids in a list, shows it through UIManager and saves it to player.sav
 * with FileData. Init loads the file, creating an empty one when loading returns null, and copies
 * the list as a checkpoint. SaveItem refreshes that checkpoint and SaveMe restores it. SaveData
 * writes the current list back, and CheckItem consumes one matching id.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Data
{
	public List<string> item;
}

public class Inventory : MonoBehaviour
{
	public const string SAVE_FILENAME = "player.sav";
	public List<string> item;
	private List<string> _itemPast;

	void Awake ()
	{
		// A PlayerPrefs flag of 0, as on a first run, writes an empty save file first.
		if (PlayerPrefs.GetInt ("SaveFirst") == 0) {
			InitSaveData ();
		}
		item = new List<string> ();
		_itemPast = new List<string> ();
	}

	private void InitSaveData ()
	{
		FileData.SaveFile<Data> (new Data () { item = new List<string> () }, SAVE_FILENAME);
		PlayerPrefs.SetInt ("SaveFirst", 1);
	}

	public void Init ()
	{
		// Loops until a load returns data, and each null load writes an empty file and tries
		// again.
		do {
			var _data = FileData.LoadFile<Data> (SAVE_FILENAME);
			if (_data == null) {
				InitSaveData ();
			} else {
				item = _data.item;
				break;
			}		
		} while (true);
			
		// A copy, so later pickups and uses leave the checkpoint unchanged.
		_itemPast = new List<string> (item);
		UIManager.instance.ShowInventory (item);
	}

	public void SaveItem ()
	{
		_itemPast = new List<string> ();
		for (int i = 0; i < item.Count; i++) {
			_itemPast.Add (item [i]);
		}
	}

	public void SaveMe ()
	{
		item = new List<string> ();
		for (int i = 0; i < _itemPast.Count; i++) {
			item.Add (_itemPast [i]);
		}

		UIManager.instance.ShowInventory (item);
	}

	public void AddItem (string id)
	{
		item.Add (id);
		UIManager.instance.ShowInventory (item);
	}

	public void SaveData ()
	{
		var _data = FileData.LoadFile<Data> (SAVE_FILENAME);
		_data.item = item;
		FileData.SaveFile<Data> (_data, SAVE_FILENAME);
	}

	public bool CheckItem (string id)
	{
		for (int i = 0; i < item.Count; i++) {
			if (item [i] == id) {
				// Removes only the first match, so with two copies of an id one stays.
				item.RemoveAt (i);
				UIManager.instance.ShowInventory (item);
				return true;
			}
		}
		return false;
	}
}
