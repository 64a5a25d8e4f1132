/*
 * Plays the game's music and sound effects from one instance that persists across scene loads,
 * while later copies destroy themselves in Awake. Effects go through audioSource as one-shots at
 * volSFX, while music plays on backGroundSound, whose volume is set directly.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;
    public AudioClip buttonClick;
    public AudioClip step;
    public AudioClip eatCoin;
    public AudioClip fallGround;
    public AudioClip fallWater;
    public AudioClip fallDown;
    public AudioSource audioSource;
    public AudioSource backGroundSound;
    public AudioClip gameOver;
    public AudioClip unlock;
    public AudioClip hitTrap;
    public AudioClip capture;
    public float volMusic;
    public float volSFX;

    /// <summary>
    /// The first instance becomes the shared one and survives scene loads; any later copy is
    /// destroyed at once.
    /// </summary>
    void Awake()
    {
		if (instance == null ) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
    }

    /// <summary>
    /// Applies the inspector volumes each time the object is enabled.
    /// </summary>
    void OnEnable()
    {
        SetMusicVolume(volMusic);
        SetEffectVolume(volSFX);
    }

    public void PlayButtonClick()
    {
        _PlayAudioClip(buttonClick, volSFX);
    }

    public void PlayStep()
    {
        _PlayAudioClip(step, volSFX);
    }

    public void PlayEatCoin()
    {
        _PlayAudioClip(eatCoin, volSFX);
    }

    public void PlayFallGround()
    {
        _PlayAudioClip(fallGround, volSFX);
    }

    public void PlayFallWater()
    {
        _PlayAudioClip(fallWater, volSFX);
    }

    public void PlayFallDown()
    {
        _PlayAudioClip(fallDown, volSFX);
    }

	public void PlayGameOver () 
    {
        _PlayAudioClip(gameOver, volSFX);
	}

    public void SetSoundBackGround(AudioClip audio)
    {
        backGroundSound.clip = audio;
        backGroundSound.Play();
    }

    public void PlayUnlock()
    {
        _PlayAudioClip(unlock, volSFX);
    }

    /// <summary>
    /// Plays the hitTrap clip as the not-enough-coins cue.
    /// </summary>
    public void NotEnoughCoin()
    {
        _PlayAudioClip(hitTrap, volSFX);
    }

    public void PlayCapture()
    {
        _PlayAudioClip(capture, volSFX);
    }

	/// <summary>
	/// PlayOneShot lets clips overlap on the same source instead of replacing each other.
	/// </summary>
	void _PlayAudioClip (AudioClip audio, float vol)
	{
        audioSource.PlayOneShot(audio, vol);
	}
    public void SetEffectVolume(float value)
    {
        volSFX = value;
    }

    /// <summary>
    /// Unlike SetEffectVolume, this leaves volMusic unchanged and writes straight to the music
    /// source.
    /// </summary>
    public void SetMusicVolume(float value)
    {
        backGroundSound.volume = value;
    }
}
