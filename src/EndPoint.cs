/*
 * Ends a level by handing the linked next level to Swarm and writing an unlocked state for it,
 * keyed by world name, a dot and level name.
 */
using UnityEngine;

public class EndPoint : MonoBehaviour
{
	public LevelData nextLevel;

	public void NextLevel ()
	{
		Swarm.Instance.nextLevel = nextLevel;
		UnlockNextLevel ();
	}

	public void UnlockNextLevel ()
	{
		var _stateData = nextLevel.worldName + "." + nextLevel.levelName;
		try {
			var state = FileData.LoadFile<DataState> (_stateData);
			state.unLock = true;
			FileData.SaveFile<DataState> (state, _stateData);
		} catch {
			FileData.SaveFile<DataState> (new DataState{ unLock = true }, _stateData);
		}
	}
}
