/*
 * Hides its object each time it is enabled on Android, and keeps it active on iPhone and on every
 * other platform.
 */
using UnityEngine;

public class HideButton : MonoBehaviour
{
	void OnEnable ()
	{
		switch (Application.platform) {
		case RuntimePlatform.Android:
			gameObject.SetActive (false);
			break;
		case RuntimePlatform.IPhonePlayer:
			gameObject.SetActive (true);
			break;
		default:
			gameObject.SetActive (true);
			break;
		}
	}
}
