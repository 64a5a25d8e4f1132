/*
 * Shows one tutorial prompt at a time, each a prefab keyed by name. Init opens the first event
 * whose PlayerPrefs key is still 0, and CallEvent spawns that event's prefab under this object.
 * EventComplete stores 1 for the key and removes the prompt when it matches the current one.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GuideEvent
{
    public string nameEvent;
    public GameObject uiEvent;
}
public class Guides : MonoBehaviour
{
    public bool isActive;
    public static Guides instance;
    public List<GuideEvent> events;
    string nameEventCurrent;
    GameObject uiEventCurrent;

    void Awake()
    {
        // Only an active component registers itself as the static instance.
        if (isActive)
            instance = this;
    }
    public void Init()
    {
        if (!isActive)
            return;
        for (int i = 0; i < events.Count; i++)
        {
            // A key that was never saved reads as 0, so unseen events count as pending.
            if (PlayerPrefs.GetInt(events[i].nameEvent) == 0)
            {
                CallEvent(events[i].nameEvent);
                return;
            }
        }
    }
    public void CallEvent(string nameEvent)
    {
        if (!isActive)
            return;
        nameEventCurrent = nameEvent;
        var guide = events.Find(w => w.nameEvent == nameEvent);
        uiEventCurrent = Instantiate(guide.uiEvent, transform.position, guide.uiEvent.transform.localRotation);
        uiEventCurrent.transform.parent = transform;
        uiEventCurrent.transform.localRotation = guide.uiEvent.transform.localRotation;
        // The copy is parented here with the prefab's local rotation and a fixed 10×10×1 scale.
        uiEventCurrent.transform.localScale = new Vector3(10, 10, 1);
    }
    public void EventComplete(int eventIndex)
    {
        if (events[eventIndex].nameEvent == nameEventCurrent)
        {
            PlayerPrefs.SetInt(events[eventIndex].nameEvent, 1);
            Destroy(uiEventCurrent);
        }
    }
    public void DeleteEvent()
    {
        if (uiEventCurrent != null)
            Destroy(uiEventCurrent);
    }

}
