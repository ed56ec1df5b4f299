using System;

/// <summary>
/// Holds what a store needs to check a receipt; no store is reached here, so it holds nothing.
/// </summary>
[Serializable]
public class GameEngineInAppObfuscator
{
}
