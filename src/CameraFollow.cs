/*
 * Moves a camera rig from touch input each frame. The rig root snaps to a followed target, a pinch
 * changes the camera's field of view, and a two-finger drag pans a pivot transform across the
 * camera's screen plane. While the static CameraRotation.isRotation flag is set, pinch zoom is
 * skipped, and the pivot eases back to the world origin with the camera turned to face it. Panning
 * and that easing share one SmoothDamp velocity field. Shake jitters the camera locally, and Reset
 * restores the pivot and re-aims the camera.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraFollow : MonoBehaviour
{
    public Notifier RotateNotifier;
    public Notifier PinchNotifier;
    public Notifier PanNotifier;
    public Transform targetFollow;
    public Transform targetView;
    public Transform cameraRotation;
    public float moveSpeed = 1;
    public float zoomSpeed = 10;
    public float comebackSpeed = 6;
    public float fieldOfView = 40f;
    Vector3 _firstPos = new Vector3();
    Vector3 _disCam = new Vector3();
    Vector3 cv = Vector3.zero;
    Vector2 _firstTouch = new Vector2();
    bool _isMoving;
    Camera _camera;
    public float perspectiveZoomSpeed = 0.5f;

    // Use this for initialization
    void Start()
    {
        // The other methods use _camera, and it is set only here.
        _camera = Camera.main.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        // With no view target the whole update is skipped, panning included; Reset assigns
        // targetView from the level data.
        if (!targetView)
            return;
        // Exceptions from rotation and zoom are swallowed, so a failure there still lets panning
        // run below.
        try
        {
            TouchRotation();
            TouchZoom();
        }
        catch { }
        _TouchMove(cameraRotation, moveSpeed);
    }
    public void TouchZoom()
    {
        var t = 0f;
        // The velocity t starts at zero on each call, so the easing toward the stored fieldOfView
        // carries no speed between frames.
        _camera.fieldOfView = Mathf.SmoothDamp(_camera.fieldOfView, fieldOfView, ref t, Time.deltaTime * zoomSpeed);
        if (Input.touchCount == 2 && !CameraRotation.isRotation)
        {
            // Store touches
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude
            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // This is positive when the fingers move together: 300 px apart before and 200 px now
            // gives 100, which adds 100*0.5*0.016 = 0.8 degrees at 60 fps and widens the view.
            var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // The live value is not clamped here; the clamped copy, limited to 20–70, becomes the
            // target that the next frame's SmoothDamp eases toward.
            _camera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed * 1 * Time.deltaTime;

            // Clamp
            fieldOfView = Mathf.Clamp(_camera.fieldOfView, 20, 70);
            if (PinchNotifier != null)
                PinchNotifier.Invoke();
        }
    }
    void _TouchMove(Transform objectMove, float moveSpeed)
    {
        if (Input.touchCount > 0)
        {
            try
            {
                Touch touch = Input.GetTouch(0);
                // Only the touch with fingerId 0 drives panning.
                if (touch.fingerId != 0)
                {
                    return;
                }
                if (touch.phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject())
                {
                    _firstPos = objectMove.position;
                    _firstTouch = touch.position;
                }
                // Panning needs two fingers, yet it is measured only from the first finger's
                // travel since that finger began.
                if (Input.touchCount == 2 && touch.phase == TouchPhase.Moved && !EventSystem.current.IsPointerOverGameObject())
                {
                    Vector2 temp = touch.position - _firstTouch;
                    // Example: a 100 px rightward drag with fixedDeltaTime 0.02 puts the goal
                    // 100*0.02*3 = 6 units toward the camera's left of the pivot's starting point;
                    // upward drags likewise move it down.
                    Vector3 pos = _firstPos - _camera.transform.up * temp.y * Time.fixedDeltaTime * 3 - _camera.transform.right * temp.x * Time.fixedDeltaTime * 3;
                    objectMove.position = Vector3.SmoothDamp(objectMove.position, pos, ref cv, Time.fixedDeltaTime * moveSpeed);
                    if (PanNotifier != null)
                        PanNotifier.Invoke();
                }
            }
            catch (UnityException ex)
            {

                Debug.LogError(string.Format("{0}:{1}", ex.Message, ex.StackTrace));
            }
        }
    }

    void TouchRotation()
    {
        var pos = targetFollow.transform.position;
        // The rig root follows the target exactly each frame, and only the pivot child is eased.
        transform.position = pos;
        if (CameraRotation.isRotation)
        {
            // This reuses cv, the same velocity that panning uses.
            cameraRotation.position = Vector3.SmoothDamp(cameraRotation.position, Vector3.zero, ref cv, Time.deltaTime * comebackSpeed);
            _LookAt(_camera.transform, cameraRotation.transform.position - _camera.transform.position);
            if (RotateNotifier != null)
                RotateNotifier.Invoke();
        }
    }
    public void Shake()
    {
        StartCoroutine(_DoShake(_camera.transform, 0.5f, 1));
        Handheld.Vibrate();
    }
    IEnumerator _DoShake(Transform obj, float amplitude, float time)
    {
        // Kept in the parent's space, so the camera stays with its rig while the rig moves.
        Vector3 trs = obj.transform.localPosition;
        while (time > 0)
        {
            // Time drops twice as fast as real time, so a time of 1 lasts about half a second.
            time -= Time.deltaTime * 2;
            var offset = Random.Range(-amplitude, amplitude);
            // One offset is applied to both x and y, so the jitter runs along a diagonal.
            obj.transform.localPosition = new Vector3(trs.x + offset, trs.y + offset, trs.z);
            yield return null;
        }
        obj.transform.localPosition = trs;
    }
    void _LookAt(Transform trans, Vector3 newDirection)
    {
        trans.rotation = Quaternion.LookRotation(newDirection);
    }
    public void Reset()
    {
        // Puts the pivot back at the origin with a 180° yaw before re-aiming the camera at it.
        cameraRotation.position = Vector3.zero;
        cameraRotation.eulerAngles = new Vector3(0f, 180f, 0f);
        transform.position = targetFollow.position;
        if (LevelManager.Instance.data != null)
            targetView = LevelManager.Instance.data.transform;
        _LookAt(_camera.transform, cameraRotation.transform.position - _camera.transform.position);
    }
}
