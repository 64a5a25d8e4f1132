/*
 * Keeps a coin's visibility in step with TurnTrigger end-of-turn messages: a snapshot is taken,
 * the coin is shown again on reset, and the snapshot is restored on revive.
 */
using UnityEngine;

[RequireComponent(typeof(TurnTrigger))]
public class Coin : MonoBehaviour {

    private TurnTrigger _turnTrigger;
    private bool active = true;

    public virtual void Start()
    {
        _turnTrigger = GetComponent<TurnTrigger>();
        _turnTrigger.SetTriggerEndTurn(EndTurnProcess);
    }

    /// <summary>
    /// A coin that was hidden when SAVE_TRANSFORM arrived stays hidden after SAVE_ME. RESET always
    /// shows the coin.
    /// </summary>
    protected virtual void EndTurnProcess(string message)
    {
        if (message == Swarm.SAVE_TRANSFORM)
        {
            active = gameObject.active;
        }

        if (message == Swarm.RESET)
        {
            SetActive(true);
        }

        if (message == Swarm.SAVE_ME)
        {
            SetActive(active);
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);       
    }
}
