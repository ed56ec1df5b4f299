using System;

/// <summary>
/// The game's own part of a build configuration; the game needs no such settings yet.
/// </summary>
[Serializable]
public class GameConfiguration
{
}
