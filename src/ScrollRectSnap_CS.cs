/*
 * Runs a horizontal character picker: each frame the entry nearest the centre marker becomes the
 * selection and is spun and enlarged, touch drags move the panel, and on release the panel eases
 * back onto that entry. Unlocked ids and the last selected index are kept through FileData under
 * CHARACTERS_FILE, and _CheckUnlock rereads that file on each call, so an unlock must be saved
 * before _LoadUI redraws the play and unlock buttons. Coin-priced characters unlock here after a
 * CoinTable check; money-priced ones go through Purchaser and come back by product id. While the
 * unlock shake runs, isUnlocking holds off UI refreshes and purchases.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CharactersData
{
    public List<CharacterData> characterList;
    public int characterSelected;
}

[System.Serializable]
public class CharacterData
{
    public string id;
}


#region Variables

[System.Serializable]
public class Character
{
    public GameObject character;
    public string name;
    public int cost;
    public bool isBuyMoney;
    public string keyStore;
}
/// <summary>
/// Entry i sits at centre.x + i * itemDistance, so the panel is centred on entry i when its local x
/// is -i * itemDistance; OnEnable, Update and LerpToBttn all rely on this.
/// </summary>
public class ScrollRectSnap_CS : MonoBehaviour
{
    public static readonly string CHARACTERS_FILE = "Character";

    public GameObject effectUnlock;
    public GameObject playButton;
    public GameObject unlockButton;
    public Text nameCharacter;

    public RectTransform panel;
    public Character[] bttn;
    public RectTransform center;


    public float itemDistance;
    public float speed;
    /// <summary>
    /// Per-entry horizontal offset from the centre marker, signed in distReposition and absolute in
    /// distance, refilled in each Update.
    /// </summary>
    private float[] distance;
    private float[] distReposition;
    private bool dragging;
    private int bttnDistance;
    private int characterModelsCount;
    /// <summary>
    /// Static, so other classes can read it; Update overwrites it every frame with the index of the
    /// entry nearest the centre.
    /// </summary>
    public static int selectedCharacterID;

    private Vector3 _firstTouch = Vector3.zero;
    private Vector3 current_position = Vector3.zero;

    #endregion

    #region Engine Functions

    /// <summary>
    /// Puts the panel straight onto the saved selection, e.g. selection 2 with itemDistance 300
    /// gives x = -600. When the file cannot be loaded, index 0 is used.
    /// </summary>
    private void OnEnable()
    {
        int characterSelected = 0;
        try
        {
            CharactersData charactersData = FileData.LoadFile<CharactersData>(CHARACTERS_FILE);
            characterSelected = charactersData.characterSelected;
        }
        catch (Exception)
        {

        }
        panel.localPosition = new Vector3(-characterSelected * itemDistance, panel.localPosition.y, panel.localPosition.z);
    }

    void Start()
    {
        characterModelsCount = bttn.Length;
        distance = new float[characterModelsCount];
        distReposition = new float[characterModelsCount];

        // The unlock button's first child is expected to hold the Text that shows the price.
        _unlockText = unlockButton.GetComponent<RectTransform>().GetChild(0).GetComponent<Text>();

        SetPositionItem(bttn);

        _LoadUI();
    }

    /// <summary>
    /// Reads the saved selection, falling back to 0 on any load error, hides the main UI, and
    /// writes the selection back through SaveCharacterSelected.
    /// </summary>
    public void LoadCharacter()
    {
        try
        {
            CharactersData charactersData = FileData.LoadFile<CharactersData>(CHARACTERS_FILE);
            selectedCharacterID = charactersData.characterSelected;
        }
        catch (Exception)
        {
            selectedCharacterID = 0;
        }

        UIManager.instance.ActiveMain(false);

        SaveCharacterSelected();
    }

    /// <summary>
    /// Lays the entries out one itemDistance apart from the centre marker and gives each one a copy
    /// of itself as a child, scaled 1.2 and drawn with a dark, translucent additive material.
    /// </summary>
    private void SetPositionItem(Character[] item)
    {
        for (int i = 0; i < item.Length; i++)
        {
            item[i].character.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(center.localPosition.x + (i * itemDistance), center.localPosition.y, center.localPosition.z);

            GameObject bar = Instantiate(item[i].character, Vector3.zero, transform.rotation);
            bar.GetComponent<RectTransform>().SetParent(item[i].character.transform);
            bar.GetComponent<RectTransform>().localPosition = Vector3.zero;
            bar.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            bar.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Particles/Additive"));
            bar.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color32(25, 25, 25, 100));
        }
    }

    /// <summary>
    /// Signed distance of entry i is centre.x - entry.x - panel.x. With itemDistance 300 and panel
    /// x -420, entries 0, 1 and 2 are 420, 120 and 180 away, so entry 1 is selected and the panel
    /// eases towards -300.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < bttn.Length; i++)
        {
            distReposition[i] = center.localPosition.x - bttn[i].character.GetComponent<RectTransform>().localPosition.x - panel.localPosition.x;
            distance[i] = Mathf.Abs(distReposition[i]);
        }

        float minDistance = Mathf.Min(distance);

        for (int a = 0; a < bttn.Length; a++)
        {
            // Float equality is exact here because minDistance came from this same array. On a tie
            // the later index wins the selection, but both entries get highlighted.
            if (minDistance == distance[a])
            {
                selectedCharacterID = a;
                float delta = Time.deltaTime * 50f;
                bttn[a].character.GetComponent<RectTransform>().localEulerAngles = new Vector3(-45, bttn[a].character.GetComponent<RectTransform>().localEulerAngles.y + delta, 0);
                bttn[a].character.GetComponent<RectTransform>().localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            else
            {
                bttn[a].character.GetComponent<RectTransform>().localEulerAngles = new Vector3(-45, -45, 0);
                bttn[a].character.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        if (!dragging)
        {
            // Runs only when no finger is down, so a drag is never pulled back towards the current
            // entry.
            LerpToBttn(-selectedCharacterID * itemDistance);
        }


        _TouchMoveMobile(panel, Time.fixedDeltaTime);
    }

    /// <summary>
    /// Lerp factor for the snap back; it grows by fixedDeltaTime every frame and is reset to 0 when
    /// a touch ends. With a fixed step of 0.02 it reaches 1 after 50 frames and the panel lands
    /// exactly, easing faster as it goes.
    /// </summary>
    private float _timeFixPos;
    void LerpToBttn(float position)
    {
        _timeFixPos += Time.fixedDeltaTime;
        float newX = Mathf.Lerp(panel.localPosition.x, position, _timeFixPos);
        Vector3 newPosition = new Vector3(newX, panel.localPosition.y, panel.localPosition.z);
        panel.localPosition = newPosition;
    }

    private Vector3 cv;

    void _TouchMove(RectTransform objectMove, float moveSpeed)
    {
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            current_position = objectMove.localPosition;
            _firstTouch = Input.mousePosition; // Save the first position of the finger
            idCharacterPass = selectedCharacterID;
            dragging = true;
        }

        if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {

            Vector2 deltaInput = Input.mousePosition - _firstTouch; // Convert the vectors to vec2 | First Touch - PosBefornPlus
            Vector3 target = current_position + Vector3.right * deltaInput.x * Time.fixedDeltaTime * speed;
            objectMove.localPosition = Vector3.SmoothDamp(objectMove.localPosition, target, ref cv, Time.deltaTime * moveSpeed);

            if (idCharacterPass != selectedCharacterID)
            {
                if (!isUnlocking)
                    _LoadUI();

                idCharacterPass = selectedCharacterID;
            }

        }

        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
            _timeFixPos = 0;
            if (!isUnlocking)
                _LoadUI();
        }
    }

    /// <summary>
    /// Selection seen the last time the UI was refreshed during a drag, so _LoadUI runs only when
    /// the centred entry changes.
    /// </summary>
    private int idCharacterPass;

    /// <summary>
    /// Drives the panel with a single touch; with no touch, or more than one, nothing is changed,
    /// so dragging keeps its last value.
    /// </summary>
    void _TouchMoveMobile(RectTransform objectMove, float moveSpeed)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (Input.touchCount == 0)
        {
            return;
        }

        Touch touch = Input.GetTouch(0);

        if (touch.phase == TouchPhase.Began)
        {
            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                current_position = objectMove.localPosition;
                _firstTouch = Input.mousePosition; // Save the first position of the finger
                idCharacterPass = selectedCharacterID;
                dragging = true;
            }
        }

        // Only the finger with id 0 moves the panel.
        if (Input.GetTouch(0).fingerId == 0)
        {
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                {
                    Vector2 deltaInput = Input.mousePosition - _firstTouch; // Convert the vectors to vec2 | First Touch - PosBefornPlus
                    // The panel follows the horizontal distance from where the touch began: 100 px
                    // with a fixed step of 0.02 and speed 50 moves it 100 units. The SmoothDamp
                    // time is deltaTime times the fixed step passed in, which is very short, so
                    // the panel follows almost at once.
                    Vector3 target = current_position + Vector3.right * deltaInput.x * Time.fixedDeltaTime * speed;
                    objectMove.localPosition = Vector3.SmoothDamp(objectMove.localPosition, target, ref cv, Time.deltaTime * moveSpeed);

                    if (idCharacterPass != selectedCharacterID)
                    {
                        if (!isUnlocking)
                            _LoadUI();

                        idCharacterPass = selectedCharacterID;
                    }
                }

            }
        }

        // Releasing the touch starts the snap back from factor 0 and redraws the UI for the entry
        // that ended up centred.
        if (touch.phase == TouchPhase.Ended)
        {
            dragging = false;
            _timeFixPos = 0;
            if (!isUnlocking)
                _LoadUI();
        }
    }

    #region Custom Function

    private string _RealMoneyConverter(int price)
    {
        // Turns a whole price into a .99 price: 5 becomes 4.99 and is shown as "4.99 $"; 0 or less
        // shows "0.00 $". The decimal separator comes from the current culture.
        float fPrice = price > 0 ? price - 0.01f : 0;
        return string.Format("{0:0.00} $", fPrice);
    }

    private void _LoadingCharacters()
    {
        GameObject objChars = GameObject.Find("Character");
        bttn = new Character[objChars.gameObject.transform.childCount];
        for (int i = 0; i < bttn.Length; i++)
        {
            GameObject obj = objChars.gameObject.transform.GetChild(i).gameObject;
            Character ch = new Character()
            {
                character = obj,
                isBuyMoney = true,
                name = "test",
                cost = 1,
            };

            bttn[i] = ch;
        }

        characterModelsCount = bttn.Length;
        distance = new float[characterModelsCount];
        distReposition = new float[characterModelsCount];
    }

    private Text _unlockText;
    /// <summary>
    /// Shows Play for an unlocked selection and otherwise Unlock with its price, coins as
    /// "&lt;cost&gt; c" or money through _RealMoneyConverter. It then marks every entry: unlocked
    /// ones get a white material and their first child hidden, locked ones have that child shown.
    /// </summary>
    private void _LoadUI()
    {
        if (bttn == null || bttn.Length == 0)
        {
            return;
        }

        if (_CheckUnlock(selectedCharacterID.ToString()))
        {
            playButton.SetActive(true);
            unlockButton.SetActive(false);
        }
        else
        {
            playButton.SetActive(false);
            unlockButton.SetActive(true);
            if (!bttn[selectedCharacterID].isBuyMoney)
                _unlockText.text = bttn[selectedCharacterID].cost + " c";
            else
                _unlockText.text = _RealMoneyConverter(bttn[selectedCharacterID].cost);
        }

        for (int i = 0; i < bttn.Length; i++)
        {
            // Each check reads the save file again, so a redraw loads it once for the selection
            // plus once per entry.
            if (_CheckUnlock(i.ToString()))
            {
                bttn[i].character.GetComponent<MeshRenderer>().material.color = Color.white;
                bttn[i].character.transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                bttn[i].character.transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        nameCharacter.text = "as " + bttn[selectedCharacterID].name;
    }


    /// <summary>
    /// With no file yet a new one is written; a file that fails to load is left as it is.
    /// </summary>
    public void SaveCharacterSelected()
    {
        CharactersData charactersData = new CharactersData();
        try
        {
             charactersData = FileData.LoadFile<CharactersData>(CHARACTERS_FILE) ?? charactersData;
        }
        catch (Exception)
        {
            return;
        }

        charactersData.characterSelected = selectedCharacterID;
        FileData.SaveFile<CharactersData>(charactersData, CHARACTERS_FILE);
    }

    /// <summary>
    /// Ignored while the unlock shake runs. Coin entries unlock right away once CoinTable.CanBuy
    /// agrees; money entries are passed to the Purchaser on this same GameObject by their keyStore.
    /// </summary>
    public void UnlockCharacterButton()
    {
        if (!isUnlocking)
        {
            if (!bttn[selectedCharacterID].isBuyMoney)
            {
                if (CoinTable.instance.CanBuy(bttn[selectedCharacterID].cost))
                    _UnlockCharacterLocally(selectedCharacterID);
            }
            else
            {
                this.GetComponent<Purchaser>().BuyCharacter(bttn[selectedCharacterID].keyStore);
            }
        }
    }

    /// <summary>
    /// Matches by substring against the lowercased keyStore, so the product id must contain that
    /// key in lowercase. Only the first matching entry, in bttn order, is unlocked.
    /// </summary>
    public void UnlockPurchasedCharacter(string productID)
    {
        int i = 0;
        foreach (Character character in bttn)
        {
            if (character.keyStore != string.Empty)
            {
                string keyStore = character.keyStore.ToLower();
                if (productID.Contains(keyStore))
                {
                    _UnlockCharacterLocally(i);
                    break;
                }
            }

            i++;
        }
    }

    /// <summary>
    /// Writes a fresh save whose only unlocked id is the current selection, with characterSelected
    /// left at 0, and returns it.
    /// </summary>
    private CharactersData _InitCharactersData()
    {
        CharactersData charactersData = new CharactersData();
        charactersData.characterList = new List<CharacterData>();
        CharacterData characterData = new CharacterData();
        characterData.id = selectedCharacterID.ToString();
        charactersData.characterList.Add(characterData);
        FileData.SaveFile<CharactersData>(charactersData, CHARACTERS_FILE);

        return charactersData;
    }

    /// <summary>
    /// Appends the id and saves the whole object back to CHARACTERS_FILE; an id already in the list
    /// is added again.
    /// </summary>
    private void _CharacterUnlock(CharactersData characters, string id)
    {
        CharacterData characterData = new CharacterData();
        characterData.id = id;
        if (characters.characterList != null)
        {
            int count = characters.characterList.Count;
            if (count > 0)
            {
                characters.characterList.Add(characterData);
            }
        }
        else
        {
            characters.characterList = new List<CharacterData>();
            characters.characterList.Add(characterData);
        }

        FileData.SaveFile<CharactersData>(characters, CHARACTERS_FILE);
    }

    /// <summary>
    /// Only UnityException is caught here; other load errors reach the caller. When nothing loads,
    /// a new save is created and returned.
    /// </summary>
    private CharactersData _CharacterLoadSavedData()
    {
        CharactersData characters = null;
        try
        {
            characters = FileData.LoadFile<CharactersData>(CHARACTERS_FILE);
        }
        catch (UnityException)
        {
            Debug.Log("[_CharacterLoadSavedData]: null characters !");
        }

        if (characters == null)
            characters = _InitCharactersData();

        return characters;
    }

    /// <summary>
    /// Saves the unlock first and only then starts the shake, so the _LoadUI call at the end of the
    /// shake already sees the new id.
    /// </summary>
    private void _UnlockCharacterLocally(int characterID)
    {
        CharactersData characters = _CharacterLoadSavedData();
        if (characters != null)
            _CharacterUnlock(characters, characterID.ToString());
        else
            throw new UnityException();
        StartCoroutine(EffectUnlock(bttn[characterID].character.transform, 10f));
    }


    private bool isUnlocking = false;
    /// <summary>
    /// Shakes obj for about one second around its starting local position, by a random amount
    /// within ±offset on each axis. Then it restores the position, spawns the unlock effect, plays
    /// the unlock sound and redraws the UI.
    /// </summary>
    IEnumerator EffectUnlock(Transform obj, float offset)
    {
        float time = 1f;
        Vector3 trs = obj.localPosition;
        // Keeps touch releases and selection changes from calling _LoadUI, and blocks new
        // purchases, until the shake is over.
        isUnlocking = true;
        while (time > 0f)
        {
            time -= Time.deltaTime;

            yield return null;

            obj.localPosition = trs + new Vector3(UnityEngine.Random.RandomRange(-offset, offset), UnityEngine.Random.RandomRange(-offset, offset), UnityEngine.Random.RandomRange(-offset, offset));
        }

        isUnlocking = false;
        obj.localPosition = trs;

        Instantiate(effectUnlock, obj.position, transform.rotation);
        SoundManager.instance.PlayUnlock();
        _LoadUI();
    }

    /// <summary>
    /// Id "0" counts as unlocked without reading the file. Otherwise this is a linear search of the
    /// saved list by id string; a failed load or an empty or missing list gives false.
    /// </summary>
    private bool _CheckUnlock(string id)
    {
        if (id == "0")
        {
            return true;
        }
        CharactersData characters = new CharactersData();
        try
        {
        characters = FileData.LoadFile<CharactersData>(CHARACTERS_FILE);

        }
        catch (Exception)
        {

        }
        int count = 0;
        if (characters == null)
            return false;

        if (characters.characterList != null)
            count = characters.characterList.Count;

        if (count > 0)
        {
            for (int i = 0; i < characters.characterList.Count; i++)
            {
                if (characters.characterList[i].id == id)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
    #endregion
}
