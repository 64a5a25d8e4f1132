/*
 * Gives each LevelButton child its number graphic. The button's levelName is parsed as an integer
 * index into numberList, so levelName "3" picks numberList[3], and a non-numeric name makes
 * int.Parse throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateLevelButton : MonoBehaviour
{
    public List<GameObject> numberList;
    private LevelButton[] levelButtons;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        levelButtons = transform.GetComponentsInChildren<LevelButton>();
        if (levelButtons.Length > 0)
        {
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i].Init(numberList[int.Parse(levelButtons[i].levelName)]);
            }
        }
    }
}
