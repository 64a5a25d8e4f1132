/*
 * Steps an object back and forth along one axis, one step per turn message, gliding between steps.
 * Messages arrive from Swarm through the required TurnTrigger, whose listener is EndTurnProcess.
 * Move shifts the target by a third of boxSize per turn, outward for countMove turns and then
 * back, while SmoothMove glides toward it and holds a count in Swarm that keeps the player
 * controller locked. SaveTransform copies the live step state into the public save fields, SaveMe
 * restores it by snapping, and Reset glides back to the Awake position.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Moves step by step according to Direction and countMove.
/// Supports moving Forward, Back, Left, Right, Up and Down.
/// </summary>

[RequireComponent(typeof(TurnTrigger))]
public class Mover : MonoBehaviour {

    private TurnTrigger _turnTrigger;

    private int _countMove = 0;
    [HideInInspector]
    public int _saveCountMove = 0;
    /// <summary>
    /// Despite its name, this is the target the current glide heads for; each Move shifts it by one
    /// step.
    /// </summary>
    protected Vector3 _startPosition;
    /// <summary>
    /// Recorded in Awake, before Start calls Init, so Reset returns to the object's scene position.
    /// </summary>
    protected Vector3 _resetPoint;
    [HideInInspector]
    public Vector3 _pointSaveMe;
    [HideInInspector]
    public bool _isMovedSaveMe = false;
    protected bool _isMoved = false;
    bool _isGliding = false;

    public Direction direction;
    public float boxSize;
    public int countMove = 0;
    public int speedMove;

    public void Awake()
    {
        _resetPoint = transform.localPosition;
    }

    public virtual void Start()
    {
        _turnTrigger = GetComponent<TurnTrigger>();
        _turnTrigger.SetTriggerEndTurn(new TurnTrigger.Notification(EndTurnProcess));
        Init();
    }

    public virtual void Init()
    {
        _startPosition = transform.localPosition;
        _pointSaveMe = transform.localPosition;
    }

    protected virtual void EndTurnProcess(string message)
    {
        if (message == Swarm.SAVE_TRANSFORM) SaveTransform();
        if (message == Swarm.TURN_BASE) Move();
        if (message == Swarm.RESET) Reset();
        if (message == Swarm.SAVE_ME) SaveMe(_isMovedSaveMe, _saveCountMove, _pointSaveMe);
    }

    protected void Reset()
    {
        _isMoved = false;
        _countMove = 0;
        _startPosition = _resetPoint;

        // A glide stopped here hands its count on to the new one (see SmoothMove), so the other
        // movers reset by the same message keep theirs.
        StopAllCoroutines();
        StartCoroutine(SmoothMove(transform, _startPosition, Time.fixedDeltaTime * speedMove));
    }

    /// <summary>
    /// The parameters shadow the fields of the same names; the state is applied live and also
    /// stored as the new snapshot, and the object jumps there without gliding.
    /// </summary>
    public void SaveMe(bool _isMovedSaveMe, int _saveCountMove, Vector3 _pointSaveMe)
    {
        _isMoved = _isMovedSaveMe;
        _countMove = _saveCountMove;
        _startPosition = _pointSaveMe;

        StopAllCoroutines();
        transform.localPosition = _startPosition;

        this._isMovedSaveMe = _isMovedSaveMe;
        this._saveCountMove = _saveCountMove;
        this._pointSaveMe = _pointSaveMe;
    }

    protected void SaveTransform()
    {
        _saveCountMove = _countMove;
        _isMovedSaveMe = _isMoved;
        _pointSaveMe = _startPosition;
    }

    /// <summary>
    /// Maps the setting to this transform's world-space axes, with Forward as -forward and Right as
    /// -right; None gives zero, which leaves Move's target unchanged.
    /// </summary>
    protected Vector3 GetDirection()
    {
        Vector3 result = Vector3.zero;

        if (direction != Direction.None)
        {
            switch (direction)
            {
                case Direction.Forward:
                    result = -transform.forward;
                    break;
                case Direction.Back:
                    result = transform.forward;
                    break;
                case Direction.Left:
                    result = transform.right;
                    break;
                case Direction.Right:
                    result = -transform.right;
                    break;
                case Direction.Up:
                    result = transform.up;
                    break;
                case Direction.Down:
                    result = -transform.up;
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Example with countMove 2 from offset 0: successive turns give offsets 1, 2, 1, 0, 1, 2
    /// steps, because on the turn after reaching 2 the first block sets _isMoved and the second
    /// steps back in the same call. With countMove 0 no step is ever taken.
    /// </summary>
    protected virtual void Move()
    {
        if (!_isMoved)
        {
            if (_countMove < countMove)
            {
                _countMove++;
                _startPosition += GetDirection() * boxSize / 3;
            }
            else
            {
                _isMoved = true;
            }
        }

        if (_isMoved)
        {
            if (_countMove > 0)
            {
                _countMove--;
                _startPosition -= GetDirection() * boxSize / 3;
            }

            if (_countMove <= 0)
            {
                _isMoved = false;
            }
        }

        // Stopping the earlier glide leaves its count registered for the next glide to release.
        StopAllCoroutines();
        // The glide moves speedMove × fixedDeltaTime units per frame, e.g. 5 × 0.02 = 0.1.
        StartCoroutine(SmoothMove(transform, _startPosition, Time.fixedDeltaTime * speedMove));
    }

    protected IEnumerator SmoothMove(Transform a, Vector3 b, float t)
    {
        // A glide stopped before its end never reached DestroyThread, so its count passes to this one.
        if (!_isGliding)
            Swarm.Instance.RegisterThread();
        _isGliding = true;
        // The loop ends once within 0.05 of the target, so the object can rest up to that far
        // short of it.
        while (Vector3.Distance(a.localPosition, b) > 0.05f)
        {
            PlayerState.isLockController = true;
            a.localPosition = Vector3.MoveTowards(a.localPosition, b, t);
            yield return null;
        }
        _isGliding = false;
        Swarm.Instance.DestroyThread();
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Vector3 line = GetDirection() * countMove * boxSize / 3;
        Vector3 nLine = (transform.parent.right * line.x) + (transform.parent.up * line.y) + (transform.parent.forward * line.z);
        Gizmos.DrawLine(transform.position, transform.position + nLine);
    }
}
