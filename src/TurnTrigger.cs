using UnityEngine;

/// <summary>
/// Passes the end-of-turn message on to the registered listener.
/// </summary>

public class TurnTrigger : MonoBehaviour {

    /// <summary>
    /// Only one listener is held; a second SetTriggerEndTurn replaces the first.
    /// </summary>
    public delegate void Notification(string message);
    
    private Notification _endTurn;
    
    public void SetTriggerEndTurn(Notification notifier)
    {
        _endTurn = notifier;
    }

    public void TriggerEndTurn(string message)
    {
        if (_endTurn != null) _endTurn(message);
    }
}
