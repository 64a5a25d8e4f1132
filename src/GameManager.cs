/*
 * Applies the stored shadow option at start: a saved value of 1 under OptionUI.KEY_SHADOW turns
 * shadows off, and any other value enables them all.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour
{
	void Start ()
	{
		SetQuality ();
	}

	public void SetQuality ()
	{
		if (PlayerPrefs.GetInt (OptionUI.KEY_SHADOW) == 1) {
			QualitySettings.shadows = ShadowQuality.Disable;
		} else {
			QualitySettings.shadows = ShadowQuality.All;
		}
	}
}
