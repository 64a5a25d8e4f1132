/*
 * Reads and writes the options screen's settings in PlayerPrefs: music, effects, weather and
 * shadow are ints (1 on, 0 off), swipe is a float. OnEnable copies the stored values into the
 * controls, each Set handler writes one value and applies it straight away, and ApplySettings
 * pushes all stored values to the sound, weather, quality and swipe code, filling in defaults on
 * first run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OptionUI : MonoBehaviour
{
    public static readonly string KEY_MUSIC = "sound";
    public static readonly string KEY_EFFECT = "audio";
    public static readonly string KEY_WEATHER = "weather";
    public static readonly string KEY_SHADOW = "shadow";
    public static readonly string KEY_SWIPE = "swipe";
    public Toggle toggleSound;
    public Toggle toggleAudio;
    public Toggle toggleWeather;
    public Toggle toggleShadow;

    public Slider swipe;

    private void _LoadOption()
    {
        _LoadToggle(toggleAudio, KEY_EFFECT);
        _LoadToggle(toggleSound, KEY_MUSIC);
        _LoadToggle(toggleWeather, KEY_WEATHER);
        _LoadToggle(toggleShadow, KEY_SHADOW);

        _LoadSwipe();
    }

    public static void InitSettings()
    {
        string[] options = new string[] { KEY_MUSIC, KEY_EFFECT, KEY_WEATHER, KEY_SHADOW };

        foreach (string op in options)
        {
            PlayerPrefs.SetInt(op, 1);
        }

        PlayerPrefs.SetFloat(KEY_SWIPE, 0.15f);
    }

    public static void ApplySettings()
    {
        // Only the music key is checked; if it exists, the other keys are assumed to exist as
        // well.
        if (!PlayerPrefs.HasKey(KEY_MUSIC))
        {
            InitSettings();
        }

        SoundManager.instance.SetMusicVolume(PlayerPrefs.GetInt(KEY_MUSIC));
        SoundManager.instance.SetEffectVolume(PlayerPrefs.GetInt(KEY_EFFECT));

        // FindObjectOfType returns null when no such object is in the scene, so the next call
        // needs a Weather, GameManager and PlayerControl to be loaded.
        FindObjectOfType<Weather>().ActiveWeather();
        FindObjectOfType<GameManager>().SetQuality();

        FindObjectOfType<PlayerControl>().SetSwipe();
    }

    private void OnEnable()
    {
        _LoadOption();
    }

    public void SetMusicVolume()
    {
        _SaveOption(toggleSound, KEY_MUSIC);
        SoundManager.instance.SetMusicVolume(PlayerPrefs.GetInt(KEY_MUSIC));
    }

    public void SetEffectVolume()
    {
        _SaveOption(toggleAudio, KEY_EFFECT);
        SoundManager.instance.SetEffectVolume(PlayerPrefs.GetInt(KEY_EFFECT));
    }

    public void SetWeather()
    {
        _SaveOption(toggleWeather, KEY_WEATHER);

        Weather weather = FindObjectOfType<Weather>();
        weather.ActiveWeather();
    }

    public void SetShadow()
    {
        _SaveOption(toggleShadow, KEY_SHADOW);
        FindObjectOfType<GameManager>().SetQuality();
    }

    public void SetSwipe()
    {
        PlayerPrefs.SetFloat(KEY_SWIPE, swipe.value);
        FindObjectOfType<PlayerControl>().SetSwipe();
        Analytic.instance.OptionLog("swipe", PlayerPrefs.GetFloat(KEY_SWIPE).ToString());
    }

    private void _LoadSwipe()
    {
        swipe.value = PlayerPrefs.GetFloat(KEY_SWIPE);
    }

    /// <summary>
    /// Stores 1 or 0 from the toggle, plays the click sound, and logs the toggle's object name with
    /// the value it stored.
    /// </summary>
    private void _SaveOption(Toggle toggle, string key)
    {
        if (toggle.isOn)
            PlayerPrefs.SetInt(key, 1);
        else
            PlayerPrefs.SetInt(key, 0);

        SoundManager.instance.PlayButtonClick();

        Analytic.instance.OptionLog(toggle.name, PlayerPrefs.GetInt(key).ToString());
    }

    private void _LoadToggle(Toggle toggle, string key)
    {
        // Only an exact 1 turns the toggle on; a missing key reads as 0, so the toggle is off.
        if (PlayerPrefs.GetInt(key) == 1)
            toggle.isOn = true;
        else
            toggle.isOn = false;
    }
}
