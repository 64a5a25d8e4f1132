/*
 * A pickup that stays hidden and without collision while its id is in the Inventory list, and
 * shows otherwise. It checks at start and again on Swarm reset and save-me messages, so restoring
 * the inventory restores the pickup. A collider with an Inventory that touches it hides it and
 * adds its id.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(TurnTrigger))]
public class Item : MonoBehaviour
{
	public string id;
	private TurnTrigger _turnTrigger;
	private List<string> _item;

	void Start ()
	{
		_turnTrigger = GetComponent<TurnTrigger> ();
		_turnTrigger.SetTriggerEndTurn (EndTurnProcess);

		_CheckInventory ();
	}

	private void _CheckInventory ()
	{
		// Inventory replaces its list in Init and SaveMe, so the list is read again on each check
		// instead of being kept from Start.
		_item = FindObjectOfType<Inventory> ().item;

		if (_item != null) {
			for (int i = 0; i < _item.Count; i++) {
				if (_item [i] == id) {
					GetComponent<Collider> ().enabled = false;
					GetComponent<MeshRenderer> ().enabled = false;
					return;
				}
			}
		} 

		GetComponent<Collider> ().enabled = true;
		GetComponent<MeshRenderer> ().enabled = true;
	}

	protected virtual void EndTurnProcess (string message)
	{
		if (message == Swarm.RESET || message == Swarm.SAVE_ME) {
			_CheckInventory ();
		}
	}

	void OnTriggerEnter (Collider col)
	{
		if (col.GetComponent<Inventory> ()) {			
			GetComponent<Collider> ().enabled = false;
			GetComponent<MeshRenderer> ().enabled = false;
			col.GetComponent<Inventory> ().AddItem (id);
		}
	}
}
