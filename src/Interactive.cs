/*
 * An elevator that moves only when its linked trigger fires. Swarm's TURN_TRIGGER message carrying
 * that trigger's instance id makes it move, shake the camera, draw a vertical yellow line and
 * flash between white and yellow for about three seconds. Reset, save and save-me messages are
 * handled as in Elevator, and reset also hides the line and sets the colour back to white. On is
 * overridden to do nothing, so Elevator's height feedback does not apply.
 */
using UnityEngine;
using System.Collections;

public class Interactive : Elevator
{
	public GameObject iTrigger;

	public override void Init ()
	{
		// Unlike Elevator.Init, no child object is made, so the MeshRenderer used for the colour
		// stays on this object.
		_startPosition = transform.localPosition;

		_resetPoint = transform.localPosition;
		_pointSaveMe = transform.localPosition;
	}

	protected override void EndTurnProcess (string message)
	{
		if (message == Swarm.RESET) {
			Reset ();
			if (GetComponent<LineRenderer> () != null) {
				GetComponent<LineRenderer> ().enabled = false;
			}
			GetComponent<MeshRenderer> ().material.color = Color.white;
		}
		if (message == Swarm.SAVE_TRANSFORM) {
			SaveTransform ();
		}
		if (message == Swarm.SAVE_ME) {
			SaveMe (_isMovedSaveMe, _saveCountMove, _pointSaveMe);
		}

		if (iTrigger == null) {
			return;
		}

		// Matches the id that ITrigger.Active appends, which is the trigger GameObject's instance
		// id.
		if (message == Swarm.TURN_TRIGGER + iTrigger.GetInstanceID ()) {
			_DoWork ();
		}
	}

	private void _DoWork ()
	{
		Move ();
		StartCoroutine (_ShowLine ());
		StartCoroutine (_ChangeColor ());
	}

	protected override void Move ()
	{
		_startPosition = transform.localPosition;

		// Only a trigger that arrives while _isMoved is false adds the offset; otherwise the
		// target is the current position.
		if (!_isMoved) {
			_startPosition += GetDirection () * boxSize / 3 * countMove;
			FindObjectOfType<CameraFollow> ().Shake ();
			_isMoved = true;
		}

		// Stops earlier glides and effects first; _DoWork starts the line and colour effects after
		// Move returns, so those survive this call.
		StopAllCoroutines ();
		StartCoroutine (SmoothMove (transform, _startPosition, Time.deltaTime * speedMove));
	}

	private IEnumerator _ShowLine ()
	{
		var line = gameObject.GetComponent<LineRenderer> ();

		if (line == null) {

			line = gameObject.AddComponent<LineRenderer> ();
			line.sortingOrder = 1;
			line.material = new Material (Shader.Find ("Sprites/Default"));
			line.material.color = new Color32 (255, 255, 0, 150);
			line.widthMultiplier = 0.3f;
		} else {
			line.enabled = true;
		}

		float time = 3;
		while (time >= 0) {
			time -= Time.deltaTime;
			line.SetPosition (0, transform.position);
			// The line runs 1000 units straight up from the object and is refreshed each frame, so
			// it follows the moving block.
			line.SetPosition (1, new Vector3 (transform.position.x, transform.position.y + 1000, transform.position.z));
			yield return null;
		}
		line.enabled = false;
	}

	private IEnumerator _ChangeColor ()
	{
		float time = 3, currTime = 0, speed = 0;
		int index = 0;
		var render = gameObject.GetComponent<MeshRenderer> ();
		Color[] main = new Color[] { Color.white, Color.yellow };

		while (time >= 0) {
			time -= Time.deltaTime;			
			speed += Time.deltaTime;
			// The target colour switches each half second, and speed restarts from zero at every
			// switch, so each new colour fades in gradually.
			render.material.color = Color.Lerp (render.material.color, main [index], speed);
			yield return null;
			// currTime starts at 0, so the check passes after the first frame and the target
			// switches to yellow at once.
			if (currTime < Time.time) {
				speed = 0;
				index++;
				if (index >= main.Length) {
					index = 0;
				}
				currTime = 0.5f + Time.time;
			}
		}
		render.material.color = Color.white;
	}

	public override void On (float height)
	{
	}
}
