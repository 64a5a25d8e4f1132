/*
 * One level on the world map. It shows its number graphic only when the level is unlocked, loads
 * the level when clicked while unlocked, and plays a scale animation on request. The unlock state
 * is read again on each enable and after Init swaps in a new number graphic.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public string worldName;
    public string levelName;
    GameObject numberLevel;
    bool unLock;
    Vector3 _scale;
    void Start()
    {
        _scale = transform.localScale;
    }
    void OnEnable()
    {
        // The first child is the number graphic that CheckUnlock shows or hides and that Init
        // replaces.
        numberLevel = transform.GetChild(0).gameObject;
        CheckUnlock();
    }

    public void Init(GameObject level)
    {
        GameObject go = Instantiate(level, numberLevel.transform.position, level.transform.rotation);
        go.transform.SetParent(transform);
        go.transform.localScale = numberLevel.transform.localScale;
        // Copying the placeholder's local transform after parenting puts the new graphic exactly
        // where the old one sat.
        go.transform.localPosition = numberLevel.transform.localPosition;
        go.transform.localRotation = numberLevel.transform.localRotation;
        Destroy(numberLevel);
        numberLevel = go;
        CheckUnlock();
    }

    public void CheckUnlock()
    {
        unLock = UnLock();

        if (unLock)
        {
            numberLevel.SetActive(true);
        }
        else
        {
            numberLevel.SetActive(false);
        }
    }
    bool UnLock()
    {
        if (Swarm.Instance.debugTest)
        {
            return true;
        }
        if (worldName == "w1" && levelName == "0")
        {
            return true;
        }
        try
        {
            // Save data is keyed as world.level, for example "w2.5". A missing file or a
            // UnityException counts as locked.
            DataState ds = FileData.LoadFile<DataState>(worldName + "." + levelName);
            if (ds == null)
            {
                return false;
            }
            else
            {
                if (ds.unLock)
                {
                    return true;
                }
                return false;
            }
        }
        catch (UnityException)
        {
            return false;
        }
    }

    public void OnClick()
    {
        if (unLock)
        {
            LevelManager.Instance.LoadLevel(worldName, levelName);       
            // The log name is the world and level joined and upper-cased, so "w2" and "5" become
            // "W25".
            Analytic.instance.WorldMapLog(string.Format("{0}{1}", worldName, levelName).ToUpper());
        }
    }

    public void StartAnimation(float offset, float speed)
    {
        if (unLock)
        {
            // Each animation starts from the scale captured in Start.
            transform.localScale = _scale;
            StartCoroutine(AnimationScript.ScaleYaxis(transform, offset, speed));
        }
    }
}
