using UnityEngine;

/// <summary>
/// Keeps track of the newsfeed screens; a screen tells it when it closes.
/// </summary>
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed>
{
    /// <summary>
    /// Real time of the last close, -1 before any.
    /// </summary>
    public float lastCloseTime = -1f;

    public void OnCloseNewsfeed()
    {
        lastCloseTime = Time.realtimeSinceStartup;
        Debug.Log("GameEngineNewsfeed: newsfeed closed");
    }
}
