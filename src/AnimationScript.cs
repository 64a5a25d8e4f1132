/*
 * Static coroutine helpers that callers run with StartCoroutine: a positional jitter, a stepped
 * number count-up and several scale tweens, with delegates for start, end or per-step callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AnimationScript : MonoBehaviour
{
    public delegate void NoneDelegate();
    public delegate void IntDelegate(int data);

    /// <summary>
    /// Runs start first, then for about 0.3 s moves the object each frame to its starting position
    /// plus a random offset in ±offset on every axis. Afterwards it restores the starting position
    /// and runs end.
    /// </summary>
    public static IEnumerator Shake(Transform obj, float offset, NoneDelegate start, NoneDelegate end)
    {
        start();

        float time = 0.3f;

        Vector3 trs = obj.position;

        while (time > 0f)
        {
            time -= Time.deltaTime;

            yield return null;

            obj.position = trs + new Vector3(Random.RandomRange(-offset, offset), Random.RandomRange(-offset, offset), Random.RandomRange(-offset, offset));
        }

        obj.position = trs;

        end();
    }

     /// <summary>
     /// Every 0.1 s this lerps from the current value toward numberEnd by countTime/time and
     /// reports the truncated result. Going from 0 to 100 over 0.5 s gives 20, 52, 80, 96 and then
     /// 100, because Mathf.Lerp clamps t at 1. Equal start and end values produce no callback.
     /// </summary>
     public static IEnumerator NumberChange(int numberStart, int numberEnd, float time,IntDelegate runtime)
     {
        float countTime = 0f;

        while(numberStart != numberEnd)
        {
            countTime += 0.1f;
            numberStart = (int)Mathf.Lerp(numberStart, numberEnd, countTime / time);
            yield return new WaitForSeconds(0.1f);
            runtime(numberStart);            
        }
     }

    /// <summary>
    /// Steps the scale toward targetScale by a fixed speed per frame, not scaled by time. It then
    /// puts the original scale back before end runs, so the object finishes at its starting size.
    /// </summary>
    public static IEnumerator Scale(Transform obj, Vector3 targetScale, float speed, NoneDelegate end)
    {
        obj.gameObject.SetActive(true);

        Vector3 scale = obj.localScale;
      
        while (obj.localScale != targetScale)
        {
            obj.localScale = Vector3.MoveTowards(obj.localScale, targetScale, speed);
            yield return null;
        }

        obj.localScale = scale;

        end();
    }

    /// <summary>
    /// Grows to targetScale at one unit per second, holds for 0.5 s, shrinks back to the starting
    /// scale, then deactivates the object.
    /// </summary>
    public static IEnumerator ScaleInOut(Transform obj, Vector3 targetScale)
    {
        obj.gameObject.SetActive(true);

        Vector3 scale = obj.localScale;

        while (obj.localScale != targetScale)
        {
            obj.localScale = Vector3.MoveTowards(obj.localScale, targetScale, Time.deltaTime);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        while (obj.localScale != scale)
        {
            obj.localScale = Vector3.MoveTowards(obj.localScale, scale, Time.deltaTime);
            yield return null;
        }

        obj.gameObject.SetActive(false);
        obj.localScale = scale;
    }

    /// <summary>
    /// For about 1 s this moves the scale toward the original size with Y raised by offset, then
    /// for about 1 s moves it back, each frame by at most speed. The final scale is not forced to
    /// the original.
    /// </summary>
    public static IEnumerator ScaleYaxis(Transform obj,float offset, float speed)
    {
        float time = 1f;

        Vector3 scale = obj.localScale;

        while(time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
            obj.localScale = Vector3.MoveTowards(obj.localScale, new Vector3(scale.x, scale.y + offset , scale.z), speed);
        }

        time = 1f;

        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
            obj.localScale = Vector3.MoveTowards(obj.localScale, scale, speed);
        }
    }  
}
