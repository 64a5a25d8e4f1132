using UnityEngine;
using UnityEngine.SceneManagement;



/// <summary>
/// Parameterless callback types shared across the game.
/// </summary>
public delegate void Notification(); // subcribtion delegated with no listiner
public delegate void Notifier(); // subcribtion delegated with no listiner


// RewardType for Video Reward Ads
public enum RewardType
{
    SaveMe,
    BuyCoin,
}

public enum Direction
{
    Left,
    Right,
    Up,
    Down,
    Forward,
    Back,
    None
}

public enum GameState
{
	none,
	playing,
	end
}

public enum MoveDirection
{
    up,
    down,
    left,
    right,
    none
}
