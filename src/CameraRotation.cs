/*
 * Turns this object's yaw from a drag or from held direction buttons, and slides a compass pointer
 * to match. StartRotation and ButtonClick set the static isRotation flag that CameraFollow and
 * PlayerControl read. Pressing records the starting yaw and mouse position, holding rotates, and
 * releasing clears the flag and the button state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraRotation : MonoBehaviour
{
    /// <summary>
    /// Screen width, read in Awake; a drag across this many pixels rotates 90°.
    /// </summary>
    public float limitDrag;
    public float rotationSpeed = 20;
    /// <summary>
    /// Because it is static, one flag is shared by every instance and read by other classes.
    /// </summary>
    public static bool isRotation = false;
    bool _isButton = false;
    float _offset = 0;
    int _direction = 0;
    float _rotationY;
    Vector2 _initMouse;
    GameObject _pointer;
    void Awake()
    {
        limitDrag = Screen.width;
    }
    public void StartRotation(GameObject pointer)
    {
        _pointer = pointer;
        isRotation = true;
    }
    private void _ControllPointer()
    {
        var sizeXUI = 1100;
        var rotation = 180 - transform.eulerAngles.y;
        if (_pointer != null)
        {
            Vector3 posCompass = _pointer.GetComponent<RectTransform>().anchoredPosition;
            // Example: a yaw of 90 gives (180-90)/360*1100 = 275 on the pointer's x.
            _pointer.GetComponent<RectTransform>().anchoredPosition = new Vector3(((rotation) / 360) * sizeXUI, posCompass.y, posCompass.z);
        }
    }
    public void ButtonClick(int direction)
    {
        _direction = direction;
        _isButton = true;
        isRotation = true;
    }
    private void _SetRotation(float angle)
    {
        var rotation_y = _rotationY + angle;
        float t = 0f;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.SmoothDampAngle(transform.eulerAngles.y, rotation_y, ref t, Time.deltaTime * rotationSpeed), transform.eulerAngles.z);
    }
    // Update is called once per frame
    void Update()
    {
        _ControllPointer();
        if (Input.GetMouseButtonDown(0))
        {
            _rotationY = transform.eulerAngles.y;
            _initMouse = Input.mousePosition;
        }
        if (Input.GetMouseButton(0) && isRotation)
        {
            // A drag to the left of the press point is positive: on a 1080 px wide screen, 540 px
            // left gives 540/1080*90 = 45 degrees added to the press yaw.
            var distance = _initMouse.x - Input.mousePosition.x;
            if (!_isButton)
                _SetRotation((distance / limitDrag) * 90);
            else
            {
                // Buttons ignore the drag; each held frame adds rotationSpeed*direction, so at 20
                // the target moves 20 degrees per frame.
                _offset += rotationSpeed * _direction;
                _SetRotation(_offset);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            isRotation = false;
            _isButton = false;
            _offset = 0;
        }
    }
}
