/*
 * Rolls a cube one face at a time by dragging. The drag's world-space direction picks one of four
 * roll directions, and its length sets a 0–90 degree tilt about the bottom edge on that side. Five
 * raycasts taken at the start of each drag find the floor and any wall on each side, and a wall
 * stops the roll. On release, a tilt below 45 degrees eases back to 0 and a larger one goes on to
 * 90. A full 90 starts FallMove, which drops the cube onto whatever is beneath, re-probes and
 * calls turnEnd.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Inventory))]
public class PlayerControl : MonoBehaviour
{
    //==================================== DELEGATES =======================================
    public delegate void TurnBegin(RaycastHit hit);
    public delegate void TurnEnd(RaycastHit hit);

    //=========================== FIELD IN INSPECTOR AND DEBUG =============================
    public float gravity = 1f;
    public float fallSpeed;
    /// <summary>
    /// This is the drag length in world units at which the tilt reaches 90 degrees; SetSwipe
    /// replaces it with the saved swipe option at Start.
    /// </summary>
    public float limitDrag = 80;
    public float autoScrollSpeed = 200f;
    /// <summary>
    /// A drag must reach this length before any tilt, and it is subtracted before scaling, so the
    /// tilt starts from 0 at this point.
    /// </summary>
    public float startDrag = 5f;
    /// <summary>
    /// Taken from the local x scale in Start, it is used for the pivots and for the landing height.
    /// </summary>
    public float cubeSize;
    public float height;

    public TurnBegin turnBegin;
    public TurnEnd turnEnd;

    //==================================== PRIVATE & PROTECTED =========================================
    MoveDirection _moveDirection = MoveDirection.none;
    bool _isFalling = false;
    Vector3 _pointSaveMe;
    /// <summary>
    /// The side probes and the downward probe, which is used as the floor.
    /// </summary>
    RaycastHit _hitRight, _hitDown, _hitForward, _hitBack, _hitLeft;

    /// <summary>
    /// _isFixAngle is true while _ScrollSmooth eases and blocks new drags; _isEndTurn stops further
    /// drag updates until the next press.
    /// </summary>
    bool _isFixAngle;
    bool _isEndTurn;
    /// <summary>
    /// Once an axis is chosen during a drag, it stays locked until _ResetRoll clears both flags.
    /// </summary>
    bool _lockX;
    bool _lockY;
    Vector3 _initMouse;
    Vector3 _direction;
    float _angle;
    float dragDistance;
    /// <summary>
    /// This is the direction the cube was last tilted in, used to undo that tilt when the drag
    /// swings to another side.
    /// </summary>
    MoveDirection _moveDirectionPass;
    Vector3 rotationRenderer;


    void Start()
    {
        cubeSize = transform.localScale.x;
        SetSwipe();
    }
    public void InitRayCast()
    {
        // The box width plus 0.1, so each probe starts 0.05 outside its face. With width 1, a side
        // probe runs from 0.55 to 1.65 from the centre, covering the neighbouring cell.
        var cube_size = GetComponent<BoxCollider>().bounds.size.x + 0.1f;
        Vector3 rayR = Vector3.right * cube_size / 2 + transform.position;
        Vector3 rayD = -Vector3.up * cube_size / 2 + transform.position;
        Vector3 rayF = Vector3.forward * cube_size / 2 + transform.position;
        Vector3 rayB = -Vector3.forward * cube_size / 2 + transform.position;
        Vector3 rayL = -Vector3.right * cube_size / 2 + transform.position;
        var length_ray = 1000f;
        Physics.Raycast(rayR, Vector3.right, out _hitRight, cube_size);
        // The down probe reaches 1000 units and keeps trigger hits, unlike the side probes, which
        // are filtered below.
        Physics.Raycast(rayD, -Vector3.up, out _hitDown, length_ray);
        Physics.Raycast(rayF, Vector3.forward, out _hitForward, cube_size);
        Physics.Raycast(rayB, -Vector3.forward, out _hitBack, cube_size);
        Physics.Raycast(rayL, -Vector3.right, out _hitLeft, cube_size);
        // Side hits on triggers are replaced by empty hits, so triggers do not block a roll.
        _hitRight = _CheckRay(_hitRight);
        _hitForward = _CheckRay(_hitForward);
        _hitBack = _CheckRay(_hitBack);
        _hitLeft = _CheckRay(_hitLeft);
        _BackupSaveMePosition();
    }
    void _BackupSaveMePosition()
    {
        // The current position is kept as _pointSaveMe only when there is a floor below.
        if (_hitDown.collider != null)
        {
            _pointSaveMe = transform.position;
        }
    }
    private RaycastHit _CheckRay(RaycastHit r)
    {
        if (r.collider != null)
            if (r.collider.isTrigger)
                return new RaycastHit();
        return r;
    }
    protected IEnumerator FallMove(Transform a, float t)
    {
        var tg = 0f;
        // Records the second child's world angles before the root is rotated back, so they can be
        // restored afterwards.
        AngleRenderer();
        // A call made while a fall is running only does the final resets.
        if (!_isFalling)
        {
            RaycastHit ray;
            Physics.Raycast(a.position, -Vector3.up, out ray, 1000f);
            height = Vector3.Distance(transform.position, ray.point);
            Vector3 target = Vector3.zero;
            _isFalling = true;
            // The loop ends once the cube is within 0.05 of the target.
            while (Vector3.Distance(a.position, target) >= 0.05f)
            {
                tg += Time.deltaTime;
                // t is the per-frame step and grows by gravity*tg²/2, where tg is the elapsed
                // time, so the fall accelerates: at 0.02 s frames with gravity 1, the step grows
                // by 0.0002, then 0.0008, and so on.
                t += gravity * tg * tg / 2f;
                yield return null;
                Physics.Raycast(a.position, -Vector3.up, out ray, 1000f);
                // Parenting to whatever lies below lets a moving floor carry the cube; with no
                // hit, the parent becomes null.
                a.parent = ray.transform;
                if (ray.collider != null)
                {
                    // A solid floor sets the target half a cube above the hit. A trigger or no hit
                    // sets it 2 units lower, so the cube keeps falling and the loop goes on.
                    if (!ray.collider.isTrigger)
                        target = new Vector3(a.position.x, ray.point.y + cubeSize / 2, a.position.z);
                    else
                        target = new Vector3(a.position.x, a.position.y - 2, a.position.z);

                }
                else
                {
                    target = new Vector3(a.position.x, a.position.y - 2, a.position.z);
                }
                a.position = Vector3.MoveTowards(a.position, target, t);
            }
            // Re-probes from the landing spot before reporting the floor through turnEnd.
            InitRayCast();
            if (turnEnd != null)
                turnEnd(_hitDown);
            _isFalling = false;
        }
        // The root rotation returns to identity while the second child gets its saved world angles
        // back, so the visible turn stays and the root's axes realign for the next roll.
        transform.rotation = Quaternion.identity;
        _angle = 0;
        transform.GetChild(1).eulerAngles = rotationRenderer;
    }
    private void Update()
    {
        // There is no rolling while the camera is rotating or outside the playing state, and here
        // only touch input drives the cube.
        if (CameraRotation.isRotation)
            return;
        if (PlayerState.gameState == GameState.playing)
            _MobileController();
    }

    public void Reset()
    {
        // Stops any fall or easing coroutine and detaches the cube from a platform.
        StopAllCoroutines();
        _isFalling = false;
        transform.parent = null;
        _angle = 0;
        _isFixAngle = false;
        _isEndTurn = false;
    }
    public void SaveMe()
    {
        InitRayCast();
        GetComponent<PlayerState>().ActionTurnBase(_hitDown);
    }
    public void SetSwipe()
    {
        // PlayerPrefs.GetFloat returns 0 when the key was never saved.
        limitDrag = PlayerPrefs.GetFloat(OptionUI.KEY_SWIPE);
    }
    void _SetRoll(MoveDirection moveDirection, float angle)
    {
        // When the drag swings to another side, the cube first rolls back to 0 around the previous
        // pivot, then its rotation is cleared and the new direction is adopted.
        if (moveDirection != _moveDirectionPass)
        {
            angle = 0;
            Vector3 pivotPass = _GetPivot(_moveDirectionPass);
            transform.position += transform.rotation * pivotPass;
            transform.rotation = Quaternion.AngleAxis(Mathf.Abs(angle), _GetAxis(_moveDirectionPass));
            transform.position -= transform.rotation * pivotPass;
            transform.rotation = Quaternion.identity;
            _moveDirectionPass = moveDirection;
        }
        _moveDirection = moveDirection;
        Vector3 pivot = _GetPivot(moveDirection);
        // Keeps the pivot's world position fixed: the position shifts to the pivot under the old
        // rotation, the absolute angle is set, then the position shifts back under the new
        // rotation. Example: with cubeSize 1, rolling down at 90, the pivot (0,-0.5,0.5) rotated
        // about +x becomes (0,-0.5,-0.5), so the centre ends at (0,0,1), one cube forward.
        transform.position += transform.rotation * pivot;
        transform.rotation = Quaternion.AngleAxis(Mathf.Abs(angle), _GetAxis(moveDirection));
        transform.position -= transform.rotation * pivot;
    }
    private Vector3 _GetAxis(MoveDirection moveDirection)
    {
        switch (moveDirection)
        {
            case MoveDirection.down:
                return Vector3.right;
            case MoveDirection.left:
                return -Vector3.forward;
            case MoveDirection.right:
                return Vector3.forward;
            case MoveDirection.up:
                return -Vector3.right;
            default:
                return Vector3.zero;
        }
    }
    public void AngleRenderer()
    {
        Transform tPlayer = transform.GetChild(1);
        rotationRenderer = tPlayer.eulerAngles;
    }
    /// <summary>
    /// Each pivot is the bottom edge on the side the cube rolls toward, half a cube below and half
    /// a cube out from the centre.
    /// </summary>
    Vector3 _GetPivot(MoveDirection moveDirection)
    {
        switch (moveDirection)
        {
            case MoveDirection.down:
                return new Vector3(0, -cubeSize / 2, cubeSize / 2);
            case MoveDirection.left:
                return new Vector3(cubeSize / 2, -cubeSize / 2, 0);
            case MoveDirection.right:
                return new Vector3(-cubeSize / 2, -cubeSize / 2, 0);
            case MoveDirection.up:
                return new Vector3(0, -cubeSize / 2, -cubeSize / 2);
            default:
                return Vector3.zero;
        }
    }
    private void _ResetRoll()
    {
        InitRayCast();
        if (turnBegin != null)
            turnBegin(_hitDown);
        // On a fresh press the tilt is cleared, the child's angles are restored and both axes are
        // unlocked, so the next drag chooses a direction again.
        _angle = 0;
        transform.rotation = Quaternion.identity;
        transform.GetChild(1).eulerAngles = rotationRenderer;
        dragDistance = 0f;
        _isEndTurn = false;
        _lockY = false;
        _lockX = false;
    }
    void _DragController()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (Mathf.Abs(_angle) < 45)
                StartCoroutine(_ScrollSmooth(0, autoScrollSpeed, false));
            if (Mathf.Abs(_angle) >= 45)
                StartCoroutine(_ScrollSmooth(90, autoScrollSpeed, true));
        }
        if (_isFixAngle || _isFalling || PlayerState.isLockController)
            return;
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            _initMouse = Camera.main.ScreenPointToRay(Input.mousePosition).origin;
            _ResetRoll();
        }
        if (Input.GetMouseButton(0) && !_isEndTurn && !EventSystem.current.IsPointerOverGameObject())
        {
            _direction = Camera.main.ScreenPointToRay(Input.mousePosition).origin - _initMouse;
            dragDistance = Vector3.Distance(Camera.main.ScreenPointToRay(Input.mousePosition).origin, _initMouse);
            if (dragDistance >= startDrag)
            {
                if (_GetRayDirection(_GetMoveDirection(_direction)).collider == null)
                {
                    // Example with startDrag 5 and limitDrag 80: a 42.5 drag gives
                    // ceil(90*37.5/75) = 45, and an 80 drag gives 90. The angle updates only while
                    // the side ahead is clear, so a blocked drag keeps its last tilt.
                    _angle = Mathf.Ceil(90 * ((dragDistance - startDrag) / (limitDrag - startDrag)));
                }
                if (Mathf.Abs(_angle) >= 90)
                {
                    _isEndTurn = true;
                    _angle = 90;
                    // If the roll cannot be applied at 90 (no floor, no direction, or a wall
                    // ahead), the tilt is zeroed and no fall starts.
                    if (!_MoveFollowDrag(_direction, _angle))
                    {
                        _angle = 0;
                        return;
                    }
                    StartCoroutine(FallMove(transform, Time.deltaTime * fallSpeed));
                }

                _MoveFollowDrag(_direction, _angle);
            }
            else
            {
                _angle = 0;
                _SetRoll(_moveDirectionPass, _angle);
            }
        }
    }
    void _MobileController()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            // Lift-off is checked before the multi-touch and lock returns, so a tilt in progress
            // still settles: below 45 it eases back, otherwise it completes and falls.
            if (touch.phase == TouchPhase.Ended && !_isFixAngle)
            {
                if (Mathf.Abs(_angle) < 45)
                    StartCoroutine(_ScrollSmooth(0, autoScrollSpeed, false));
                if (Mathf.Abs(_angle) >= 45)
                    StartCoroutine(_ScrollSmooth(90, autoScrollSpeed, true));

            }
            // A second finger stops drag handling for that frame.
            if (Input.touchCount > 1)
                return;
            if (_isFixAngle || _isFalling || PlayerState.isLockController)
                return;
            if (touch.phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject())
            {
                _initMouse = Camera.main.ScreenPointToRay(touch.position).origin;
                _ResetRoll();
            }
            // Only fingerId 0 tilts the cube.
            if (Input.GetTouch(0).fingerId == 0)
            {
                if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    if (!_isEndTurn && !EventSystem.current.IsPointerOverGameObject())
                    {
                        _direction = Camera.main.ScreenPointToRay(touch.position).origin - _initMouse;
                        dragDistance = Vector3.Distance(Camera.main.ScreenPointToRay(touch.position).origin, _initMouse);
                        if (dragDistance >= startDrag)
                        {
                            if (_GetRayDirection(_GetMoveDirection(_direction)).collider == null)
                            {
                                _angle = Mathf.Ceil(90 * ((dragDistance - startDrag) / (limitDrag - startDrag)));
                            }
                            if (Mathf.Abs(_angle) >= 90)
                            {
                                _isEndTurn = true;
                                _angle = 90;
                                if (!_MoveFollowDrag(_direction, _angle))
                                {
                                    _angle = 0;
                                    return;
                                }
                                StartCoroutine(FallMove(transform, Time.deltaTime * fallSpeed));
                            }
                            _MoveFollowDrag(_direction, _angle);
                        }
                        else
                        {
                            _angle = 0;
                            _SetRoll(_moveDirectionPass, _angle);
                        }
                    }
                }

            }
        }
    }

    IEnumerator _ScrollSmooth(float angle, float speed, bool fallMove)
    {
        // Easing back to 0 does not start a fall.
        if (angle == 0)
            fallMove = false;
        while (angle != _angle)
        {
            _isFixAngle = true;
            // Example: a speed of 200 at 60 fps moves about 3.3 degrees per frame, so going from
            // 45 to 90 takes about 14 frames.
            _angle = Mathf.MoveTowards(_angle, angle, Time.deltaTime * speed);
            _MoveFollowDrag(_direction, _angle);
            yield return null;
        }
        // If the side ahead has become blocked, the final angle is applied directly.
        if (_GetRayDirection(_GetMoveDirection(_direction)).collider != null)
            _SetRoll(_moveDirection, angle);
        // The turn is marked as ended for this press, so further drag frames do nothing until the
        // next press.
        _isEndTurn = true;
        _isFixAngle = false;
        if (fallMove)
            StartCoroutine(FallMove(transform, Time.deltaTime * fallSpeed));
    }
    bool _MoveFollowDrag(Vector3 moveDirection, float angle)
    {
        // The cube rolls only with a floor below, a chosen direction and a clear side ahead;
        // otherwise this returns false.
        if (_hitDown.collider != null)
        {
            if (_GetMoveDirection(moveDirection) == MoveDirection.none)
            {
                return false;
            }
            if (_GetRayDirection(_GetMoveDirection(moveDirection)).collider == null)
            {
                _SetRoll(_GetMoveDirection(moveDirection), angle);
                return true;
            }
            else
                return false;
        }
        return false;
    }
    MoveDirection _GetMoveDirection(Vector3 dragDirection)
    {
        // The drag's world z decides up or down, and its x decides left or right. The first axis
        // that dominates is locked: a drag of (x 0.2, z -1) returns up, and later sideways motion
        // keeps up until a new press.
        float _dragX = dragDirection.z;
        float _dragY = dragDirection.x;
        if (Mathf.Abs(_dragX) == 0 && Mathf.Abs(_dragY) == 0)
            return MoveDirection.none;
        if (Mathf.Abs(_dragX) >= Mathf.Abs(_dragY) && !_lockY)
            _lockX = true;
        if (Mathf.Abs(_dragX) < Mathf.Abs(_dragY) && !_lockX)
            _lockY = true;
        if (!_lockY)
        {
            if (_dragX < 0)
            {
                return MoveDirection.up;
            }
            return MoveDirection.down;
        }
        if (!_lockX)
        {
            if (_dragY < 0)
            {
                return MoveDirection.right;
            }
            return MoveDirection.left;
        }
        return MoveDirection.none;
    }
    RaycastHit _GetRayDirection(MoveDirection direction)
    {
        // Each direction maps to the probe on the side it rolls toward: down uses the forward
        // probe, up the back probe, left the right probe and right the left probe.
        switch (direction)
        {
            case MoveDirection.down:
                return _hitForward;
            case MoveDirection.left:
                return _hitRight;
            case MoveDirection.right:
                return _hitLeft;
            case MoveDirection.up:
                return _hitBack;
            default:
                return new RaycastHit();
        }
    }
}
