/*
 * Forwards a trigger event to Swarm as a message built from TURN_TRIGGER and this object's
 * instance id.
 */
using UnityEngine;

public class ITrigger : MonoBehaviour
{
	public string id;

	public void EndTurn (string message)
	{
		Swarm.Instance.SendMessage (message);
	}

	public void Active ()
	{
		EndTurn (Swarm.TURN_TRIGGER + gameObject.GetInstanceID ());
	}
}
