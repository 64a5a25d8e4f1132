/*
 * A list entry for a downloadable world. SetWorld shows the name in the first child's Text, and a
 * click plays the button sound, asks LevelManager to download that world from its server path and
 * removes the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemWorldDownLoad : MonoBehaviour
{
	public string name;

	public void SetWorld (string name)
	{
		this.name = name;
		transform.GetChild (0).GetComponent<Text> ().text = name;
	}

	public virtual void OnClick ()
	{
		SoundManager.instance.PlayButtonClick ();
		LevelManager.Instance.DownLoadAsset (LevelManager.Instance.pathServer, name);
		Destroy (gameObject);
	}
}
