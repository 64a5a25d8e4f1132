/*
 * Caps the frame rate at 60 and draws a smoothed frame time and frame rate label at the top left,
 * sized to 2% of screen height.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime = 0.0f;
	Rect rect;
	GUIStyle style;
	int w, h;

	float msec;
	float fps;
	string text;

	private void Awake ()
	{
		Application.targetFrameRate = 60;
	}

	void Start ()
	{
		w = Screen.width;
		h = Screen.height;
		style = new GUIStyle ();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = (h * 2) / 100;
		style.normal.textColor = Color.white;
		// The size is read once in Start, so the label does not follow later resolution changes.
		rect = new Rect (0, 0, w, h * 2 / 100);
	}

	void Update ()
	{
		// Each frame moves the average 10% toward the latest frame time, so a single spike barely
		// shifts the label.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI ()
	{
		msec = deltaTime * 1000.0f;
		fps = 1.0f / deltaTime;
		text = string.Format ("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label (rect, text, style);
	}

}
