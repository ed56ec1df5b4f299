using UnityEngine;

/// <summary>
/// The engine layer's menu manager; the newsfeed screen keeps a reference to it.
/// </summary>
public class GameEngineMenuManager : MonoBehaviour
{
}
