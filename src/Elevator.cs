/*
 * A Mover block whose visible mesh and collider are moved onto a generated child, so the child can
 * bob as feedback while the parent carries the movement. Init builds the child and records the
 * start, reset and save-me positions. On moves the block at once unless it is turn-based, and then
 * starts the bob; turn-based elevators move on the turn-end message instead. Swarm messages also
 * drive reset, saving and restoring.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;

public class Elevator : Mover
{
	public static readonly string name = "ELEVATOR";
	private float MaxFeedbackHeight = 3;
	private float MinFeedbackHeight = 1;
	public bool isTurnBase;

	public override void Init ()
	{
		_GenChildrenObject ();
		_startPosition = transform.localPosition;

		if (GetComponent<Interactive> () != null) {
			// With an Interactive component, the start position is pushed along its direction by
			// countMove steps of a third of boxSize.
			_startPosition += GetComponent<Interactive> ().GetDirection () * boxSize / 3 * countMove;
		}

		_resetPoint = transform.localPosition;
		_pointSaveMe = transform.localPosition;
	}

	protected override void EndTurnProcess (string message)
	{
		if (message == Swarm.RESET) {
			Reset ();
		}
		if (isTurnBase && message == Swarm.TURN_BASE + Swarm.TURN_END) {
			Move ();
		}
		if (message == Swarm.SAVE_TRANSFORM) {
			SaveTransform ();
		}
		if (message == Swarm.SAVE_ME) {
			SaveMe (_isMovedSaveMe, _saveCountMove, _pointSaveMe);
		}
	}

	public virtual void On (float height)
	{
		if (!isTurnBase) {
			Move ();
		} 
		StartCoroutine (_Oscillate (Time.deltaTime * 2, height));
	}

	private IEnumerator _Oscillate (float time, float height)
	{
		float angle = 0;
		float currTime = 1.0f;

		// Heights above MaxFeedbackHeight clamp to 3, and every other height, even 2.5, becomes 1.
		if (height > MaxFeedbackHeight) {
			height = MaxFeedbackHeight;
		} else {
			height = MinFeedbackHeight;
		}

		while (currTime >= 0) {
			currTime -= Time.deltaTime;
			angle += 0.3f;
			// Moves only the child, by sin(angle) times height scaled by the shrinking currTime,
			// so the bob fades to nothing over about one second.
			transform.GetChild (0).localPosition = new Vector3 (0, -currTime * Mathf.Sin (angle) * height, 0);
			yield return null;
		}
	}

	private void _GenChildrenObject ()
	{
		//Init Component
		var box = this.GetComponent<MeshRenderer> ();
		var col = this.GetComponent<Collider> ();
		var mesh = GetComponent<MeshFilter> ();

		//Init Children
		var child = new GameObject (name);
		child.transform.parent = this.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		var childBox = child.AddComponent<MeshRenderer> ();
		var childMesh = child.AddComponent<MeshFilter> ();
		var childCol = child.AddComponent<MeshCollider> ();
			
		childBox.material = box.material;
		childMesh.mesh = mesh.mesh;
		childCol.sharedMesh = mesh.mesh;
		// Removes the parent's own renderer, collider and filter so that only the child shows and
		// collides.
		Object.Destroy (box);
		Object.Destroy (col);
		Object.Destroy (mesh);
	}
}
