/*
 * Plays a repeating wave of scale animations across the LevelButton children. Each button animates
 * timeDelay seconds after the one before it, and after the last one the coroutine starts itself
 * again for as long as the object stays enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationButtonLevel : MonoBehaviour {

    LevelButton[] _levelButtons;
    public float speed;
    public float offset;
    public float timeDelay;
    private void OnEnable()
    {
        StartCoroutine(DelayInit(_levelButtons, offset, speed));
    }
    private void Awake()
    {
        _levelButtons = transform.GetComponentsInChildren<LevelButton>();
    }
    IEnumerator DelayInit(LevelButton[] lbs, float offset, float speed)
    {
        for (int i = 0; i < lbs.Length; i++)
        {
            yield return new WaitForSeconds(timeDelay);
            lbs[i].StartAnimation(offset, speed);
        }
        StartCoroutine(DelayInit(lbs, offset, speed));
    }
}
