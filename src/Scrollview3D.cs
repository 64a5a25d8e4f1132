/*
 * Runs a horizontally scrolled level picker. OnEnable centres the panel on the level saved by
 * LevelManager, and each frame Update records the button nearest the centre, pulls the panel back
 * inside its end limits when no finger is down, applies a single-finger drag and checks for a tap.
 * A tap is a mouse release whose raycast hits a LevelButton while the centred button has moved no
 * more than 0.2 world units since the press; a larger move counts as a drag, so no click is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Scrollview3D : MonoBehaviour
{
    public RectTransform panel;
    public GameObject[] bttn;
    public RectTransform center;

    public float itemDistance;
    public float speed;
    private float[] distance;
    private float[] distReposition;
    private bool dragging;
    private int bttnDistance;
    private int bttnLength;
    public int characterID;

    private Vector3 _firstTouch = Vector3.zero;
    private Vector3 current_position = Vector3.zero;

    private void OnEnable()
    {
        SetPosition();
    }

    /// <summary>
    /// Centres the panel on the button whose world and level names match the saved level. Nothing
    /// moves if no level data was loaded or no button matches it.
    /// </summary>
    public void SetPosition()
    {
        // If several buttons match, the last one found is used. The panel is moved so that button
        // sits at its origin: a parent at x 400 and a button at 50 put the panel at -450.
        LevelData levelData = FileData.LoadFile<LevelData>(LevelManager.FILE_DATA_LEVEL_NAME);
        if (levelData == null)
        {
            return;
        }

        LevelButton[] levelButton = GetComponentsInChildren<LevelButton>();
        Transform selectedLevel = null;
        for (int i = 0; i < levelButton.Length; i++)
        {
            if (levelButton[i].worldName == levelData.worldName && levelButton[i].levelName == levelData.levelName)
            {
                selectedLevel = levelButton[i].transform;
            }

        }
        if (selectedLevel == null)
        {
            return;
        }
        float newPos = -selectedLevel.parent.localPosition.x - selectedLevel.localPosition.x;
        panel.localPosition = new Vector3(newPos, panel.localPosition.y, panel.localPosition.z);
    }

    void Start()
    {
        bttnLength = bttn.Length;
        distance = new float[bttnLength];
        distReposition = new float[bttnLength];
    }

    void Update()
    {
        // Uses the same nearest-to-centre rule as the character picker and stores the winner in
        // characterID, which _ButtonClick uses as its drag reference. On a tie the later index
        // wins.
        for (int i = 0; i < bttn.Length; i++)
        {
            distReposition[i] = center.localPosition.x - bttn[i].GetComponent<RectTransform>().localPosition.x - panel.localPosition.x;
            distance[i] = Mathf.Abs(distReposition[i]);
        }

        float minDistance = Mathf.Min(distance);

        for (int a = 0; a < bttn.Length; a++)
        {
            if (minDistance == distance[a])
            {
                characterID = a;
            }
        }

        if (!dragging)
        {
            FixPosition();
        }

        _TouchMoveMobile(panel, Time.fixedDeltaTime);

        _ButtonClick();
    }

    private Vector3 cv;

    /// <summary>
    /// Each limit moves the panel at most 100 units per frame. With bttn[0] at x 0 and the panel at
    /// 50, the left test (50 &gt; -100) moves it to -50 and then to -100, where the test stops
    /// firing. The right test holds the panel at or above -lastX - 800.
    /// </summary>
    void FixPosition()
    {
        ////fix onleft
        if (panel.localPosition.x - bttn[0].transform.localPosition.x > -100f)
        {
            panel.localPosition = Vector3.MoveTowards(panel.localPosition, new Vector3(bttn[0].transform.localPosition.x - 100f, panel.localPosition.y, panel.localPosition.z), 100);
        }
        ////fix onright
        if (panel.localPosition.x + bttn[bttn.Length - 1].transform.localPosition.x < -800f)
        {
            panel.localPosition = Vector3.MoveTowards(panel.localPosition, new Vector3(-bttn[bttn.Length - 1].transform.localPosition.x - 800f, panel.localPosition.y, panel.localPosition.z), 100);
        }
    }

    private bool notClick;
    private Vector3 posCheck;

    void _TouchMove(RectTransform objectMove, float moveSpeed)
    {
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            current_position = objectMove.localPosition;
            _firstTouch = Input.mousePosition; // Save the first position of the finger
            idCharacterPass = characterID;
            dragging = true;
        }

        if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {

            Vector2 deltaInput = Input.mousePosition - _firstTouch; // Convert the vectors to vec2 | First Touch - PosBefornPlus
            Vector3 target = current_position + Vector3.right * deltaInput.x * Time.fixedDeltaTime * speed;
            objectMove.localPosition = Vector3.SmoothDamp(objectMove.localPosition, target, ref cv, Time.deltaTime * moveSpeed);

        }

        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
        }
    }

    /// <summary>
    /// A second finger cancels the drag. The panel follows only finger id 0, by the horizontal
    /// distance from where the touch began, scaled by the fixed step and speed as in the character
    /// picker.
    /// </summary>
    void _TouchMoveMobile(RectTransform objectMove, float moveSpeed)
    {
        if (Input.touchCount > 1)
        {
            dragging = false;
            return;
        }

        if (Input.touchCount == 0)
        {
            return;
        }

        Touch touch = Input.GetTouch(0);

        if (touch.phase == TouchPhase.Began)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                current_position = objectMove.localPosition;
                _firstTouch = Input.mousePosition; // Save the first position of the finger
                idCharacterPass = characterID;
                dragging = true;
            }
        }

        if (Input.GetTouch(0).fingerId == 0)
        {
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                {

                    Vector2 deltaInput = Input.mousePosition - _firstTouch; // Convert the vectors to vec2 | First Touch - PosBefornPlus
                    Vector3 target = current_position + Vector3.right * deltaInput.x * Time.fixedDeltaTime * speed;
                    objectMove.localPosition = Vector3.SmoothDamp(objectMove.localPosition, target, ref cv, Time.deltaTime * moveSpeed);
                }
            }
        }

        // Unlike Began and Moved, a Canceled touch is handled here too and ends the drag.
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            dragging = false;
        }
    }


    /// <summary>
    /// On press, stores where the centred button is; while the button is held, any move beyond 0.2
    /// world units marks the gesture as a drag. The raycast uses Camera.main and the physics scene,
    /// so a LevelButton needs a collider to be hit.
    /// </summary>
    private void _ButtonClick()
    {
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            notClick = false;
            posCheck = bttn[characterID].transform.position;
        }

        if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            float dis = Vector3.Distance(bttn[characterID].transform.position, posCheck);

            if (dis > 0.2f)
            {
                notClick = true;
            }
        }

        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
            // Acts only on the release frame, and only when the pointer is not over UI, so a
            // release on UI does not click the level behind it.
            if (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                LevelButton button = hit.collider.GetComponent<LevelButton>();
                if (button != null && !notClick)
                {
                    button.OnClick();
                }
            }
        }
    }

    private void _ButtonClickMobile()
    {
        if (Input.touchCount == 0)
        {
            return;
        }

        if (Input.GetTouch(0).fingerId != 0)
        {
            return;
        }

        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                notClick = false;
                posCheck = bttn[characterID].transform.position;
            }
        }

        if (Input.GetTouch(0).phase == TouchPhase.Stationary || (Input.GetTouch(0).phase == TouchPhase.Moved && !EventSystem.current.IsPointerOverGameObject()))
        {
            float dis = Vector3.Distance(bttn[characterID].transform.position, posCheck);

            if (dis > 0.2f)
            {
                notClick = true;
            }
        }

        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    LevelButton button = hit.collider.GetComponent<LevelButton>();
                    if (button != null && !notClick)
                    {
                        button.OnClick();
                    }
                }
            }
        }
    }

    private int idCharacterPass;
}
