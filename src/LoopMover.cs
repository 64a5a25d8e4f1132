/*
 * Moves an object step by step along the line from the first to the last of its points. Each
 * turn-base message glides it a third of boxSize, and once it is within one step of the last point
 * it jumps back to the first. Glides lock the controller and register a Swarm thread until they
 * finish. Swarm messages also save the position, reset it to the start and restore the saved
 * position.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(TurnTrigger))]
public class LoopMover : MonoBehaviour
{
	public Transform[] points;
	public float boxSize;

	[HideInInspector]
	public Vector3 _pointSaveMe;

	protected Vector3 _direction;
	protected Vector3 _resetPoint;
	protected Vector3 _target;
	protected TurnTrigger _turnTrigger;
	bool _isGliding = false;

	public virtual void Start ()
	{
		_turnTrigger = GetComponent<TurnTrigger> ();
		_turnTrigger.SetTriggerEndTurn (EndTurnProcess);

		// The direction is fixed in Start from the first and last points, and middle points play
		// no part in it.
		_direction = (points [points.Length - 1].position - points [0].position).normalized;
		_resetPoint = transform.position;
		_pointSaveMe = _resetPoint;
	}

	protected virtual void EndTurnProcess (string message)
	{
		if (message == Swarm.SAVE_TRANSFORM) {
			SaveTransform ();
		}
		if (message == Swarm.TURN_BASE) {
			Move ();
		}
		if (message == Swarm.RESET) {
			Reset ();
		}
		if (message == Swarm.SAVE_ME) {
			SaveMe (false, 0, _pointSaveMe);
		}
	}

	void SaveTransform ()
	{
		_pointSaveMe = transform.position;
	}

	void Reset ()
	{		
		StopAllCoroutines ();
		// Releases only the glide stopped here, which never reaches DestroyThread.
		if (_isGliding) {
			_isGliding = false;
			Swarm.Instance.DestroyThread ();
		}
		transform.position = _resetPoint;
	}

	public void SaveMe (bool _isMovedSaveMe, int _saveCountMove, Vector3 _pointSaveMe)
	{
		// Sets the position and also stores it, so later save-me messages return to the same
		// place.
		StopAllCoroutines ();
		transform.position = _pointSaveMe;
		this._pointSaveMe = _pointSaveMe;
	}

	protected void Move ()
	{		
		// With boxSize 3 each step is 1: at 1.5 units from the last point it glides one more step,
		// and at 0.9 it jumps back to points[0].
		if (Vector3.Distance (transform.position, points [points.Length - 1].position) > boxSize / 3) {
			_target = transform.position + _direction * boxSize / 3;
			// The step per frame is Time.deltaTime * 15 taken once when the glide starts, so the
			// glide speed depends on the frame time at that moment.
			StartCoroutine (SmoothMove (transform, _target, Time.deltaTime * 15));
		} else {
			transform.position = points [0].position;
		}
	}

	protected IEnumerator SmoothMove (Transform a, Vector3 b, float t)
	{
		PlayerState.isLockController = true;
		Swarm.Instance.RegisterThread ();
		_isGliding = true;

		// The glide ends within 0.05 units of the target rather than exactly on it.
		while (Vector3.Distance (a.position, b) >= 0.05) {
			a.position = Vector3.MoveTowards (a.position, b, t);
			yield return null;
		}
		_isGliding = false;
		Swarm.Instance.DestroyThread ();
	}

	protected void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;

		if (points != null && points.Length > 1 && points [0] != null) {
			// Draws one step's length from the current position along the path direction.
			Gizmos.DrawLine (transform.position, transform.position + (points [points.Length - 1].position - points [0].position).normalized * boxSize / 3);
		}
	}
}
