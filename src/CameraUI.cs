/*
 * Drives the level-select camera rig. Each frame it casts a ray from the pointer, and on a mouse
 * release over a LevelButton that was not part of a drag it calls that button's OnClick. While the
 * level list is active it also pans the camera's parent with one-finger drags. The drag methods
 * share the start pointer position, the start rig position and the SmoothDamp velocity, and they
 * raise notClick once the rig has moved far enough that the release is no longer a tap.
 */
using UnityEngine;

public class CameraUI : MonoBehaviour
{

    //----- Touch move paras -----
    private Vector3 _firstTouch = Vector3.zero; // To detecting touch move event.
    private Vector3 current_position = Vector3.zero; // Object cached position. This is a point that object translate towards.
    public Camera cameraUI;
    /// <summary>
    /// Set by the drag methods once the rig is more than 0.2 units from its drag target, and
    /// cleared when a new press begins. Update skips the click while it is set.
    /// </summary>
    bool notClick;
    /// <summary>
    /// SmoothDamp's velocity, carried across frames so the easing stays continuous.
    /// </summary>
    Vector3 cv;
    void Start()
    {
        cameraUI = GetComponent<Camera>();
    }

    void Update()
    {
        RaycastHit hit;
        Ray ray = cameraUI.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit) && Input.GetMouseButtonUp(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            var hitButton = hit.collider.GetComponent<LevelButton>();
            if (hitButton != null && !notClick)
            {
                hitButton.OnClick();
            }
        }
        if (UIManager.instance.listLevel != null)
        {
            if (UIManager.instance.listLevel.active)
            {
                // Time.deltaTime is passed as moveSpeed and the move method multiplies it by
                // Time.deltaTime again, so the smoothing time is the frame time squared: about
                // 0.016 × 0.016 ≈ 0.00026 s at 60 fps.
                _TouchMoveMobile(transform.parent, Time.deltaTime);
            }
        }
    }
    void _TouchMove(Transform objectMove, float moveSpeed)
    {
        ///////////////--------For PC------///
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            current_position = objectMove.position;   //Give a target
            _firstTouch = Input.mousePosition; // Remember touch position for move objects         
            notClick = false;
        }
        if (Input.GetMouseButton(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            /////////MOVING APP OBJECT
            Vector2 cameraMovement = Input.mousePosition - _firstTouch;
            Vector3 target = current_position - transform.parent.forward * cameraMovement.y * Time.fixedDeltaTime * 3 - transform.parent.right * cameraMovement.x * Time.fixedDeltaTime * 3;
            if (Vector3.Distance(objectMove.position, target) > 0.2f)
            {
                notClick = true;
            }
            objectMove.position = Vector3.SmoothDamp(objectMove.position, target, ref cv, Time.deltaTime * moveSpeed);
        }
    }
    void _TouchMoveMobile(Transform objectMove, float moveSpeed)
    {
        if (Input.touchCount == 0)
        {
            return;
        }
        if (Input.GetTouch(0).fingerId != 0)
            // invalid touch fingerId ignored
            return;
        if (Input.GetTouch(0).phase == TouchPhase.Began && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            current_position = objectMove.position;   //Give a target
            _firstTouch = Input.GetTouch(0).position; // Remember touch position for move objects         
            notClick = false;
        }

        if ((Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            /////////MOVING APP OBJECT
            Vector2 cameraMovement = Input.GetTouch(0).position - (Vector2)_firstTouch;
            // The target is offset from the start position against the drag and scaled by
            // fixedDeltaTime × 3. With a fixedDeltaTime of 0.02, a 100-pixel rightward drag moves
            // the target 6 units along the parent's negative right axis.
            Vector3 target = current_position - transform.parent.forward * cameraMovement.y * Time.fixedDeltaTime * 3 - transform.parent.right * cameraMovement.x * Time.fixedDeltaTime * 3;
            if (Vector3.Distance(objectMove.position, target) > 0.2f)
            {
                notClick = true;
            }
            objectMove.position = Vector3.SmoothDamp(objectMove.position, target, ref cv, Time.deltaTime * moveSpeed);
        }
    }
}
