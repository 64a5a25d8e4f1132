/*
 * Shows a tutorial guide that hides the weather until the player performs one gesture, then fades
 * the guide out. Start registers AccomplishedTask as a notifier on PlayerState or CameraFollow,
 * chosen by Mode. When that notifier fires, the guide clears it, restores the weather, fades its
 * sprite in Update and deactivates itself after three fade durations.
 */
using UnityEngine;
using System.Collections;

public class Guideline : MonoBehaviour
{

    public enum OffWhen
    {
        Swipe,
        Rotate,
        Pan,
        Pinch,
        None
    }

    private float _maximum = 1F;
    public float fadeDuration = 1.5F;
    public OffWhen Mode = OffWhen.None;

    private Weather _weather;
    private SpriteRenderer _sprite;
    private bool _isFadingNow;
    private float _minimum;
    private float startTime;
    private float _deltaTime;

    // get type T object
    T _Get<T>() where T : MonoBehaviour
    {
        return FindObjectOfType<T>();
    }

    void Start()
    {
        _weather = GameObject.Find("Weather").GetComponent<Weather>();
        TurnWeatherOff(true);

        _sprite = GetComponent<SpriteRenderer>();
        // Without a sprite there is nothing to fade, so Mode becomes None, which makes _Register
        // destroy the guide, and the weather is switched back on.
        if (_sprite == null)
        {
            Debug.Log("[Guideline] specifically work with animated guides");
            Mode = OffWhen.None;

            TurnWeatherOff(false);
        }

        _Register(new Notifier(AccomplishedTask));
    }

    void _Register(Notifier n)
    {
        // Any exception in the lookups is swallowed, such as a NullReferenceException from a
        // missing PlayerState or CameraFollow, and the guide is left unregistered.
        try
        {
            switch (Mode)
            {
                case OffWhen.Swipe:
                    _Get<PlayerState>().SwipeNotifier = n;
                    break;
                case OffWhen.Rotate:
                    _Get<CameraFollow>().RotateNotifier = n;
                    break;
                case OffWhen.Pan:
                    _Get<CameraFollow>().PanNotifier = n;
                    break;
                case OffWhen.Pinch:
                    _Get<CameraFollow>().PinchNotifier = n;
                    break;
                default:
                    Destroy(gameObject);
                    break;
            }
        }
        catch
        {
            // in case of above statements failed
        }
    }

    private void TurnWeatherOff(bool sleep)
    {
        if (sleep)
        {
            _weather.DeactiveWeather();
        }
        else
        {
            _weather.ActiveWeather();
        }
    }

    public void AccomplishedTask()
    {
        _Register(null); // remove existing notifier
        TurnWeatherOff(false);
        Fade();
        StartCoroutine(SelfDispose());
    }

    IEnumerator SelfDispose()
    {
        // With the default fadeDuration of 1.5 this waits 4.5 s, well after the fade has reached
        // its final alpha.
        yield return new WaitForSeconds(fadeDuration * 3);
        StopCoroutine(SelfDispose());
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _Register(null);
    }

    private void Fade()
    {
        startTime = Time.time;
        _isFadingNow = true;
    }

    // to start fading process
    void Update()
    {
        if (!_isFadingNow)
        {
            return;
        }

        // Progress runs from 0 to 1 over fadeDuration, and Mathf.SmoothStep clamps it. After 0.75
        // s of a 1.5 s fade the alpha is 0.5, and past 1.5 s it stays at _minimum.
        _deltaTime = (Time.time - startTime) / fadeDuration;
        _sprite.color = new Color(255, 255, 255, Mathf.SmoothStep(_maximum, _minimum, _deltaTime));
    }
}
