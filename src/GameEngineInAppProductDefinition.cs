using System;

/// <summary>
/// One in-app product of a build configuration, by its store id.
/// </summary>
[Serializable]
public class GameEngineInAppProductDefinition
{
    public string productId;
}
