using UnityEngine;

/// <summary>
/// A team as set up in the PlayerProfile prefab; its asset name is the team's full name.
/// </summary>
public class TeamDefinition : ScriptableObject
{
    /// <summary>
    /// Shown on the scoreboard: a space starts a new line, an underscore stays a space.
    /// </summary>
    public string nameShort;

    // ratings 0..100
    public int offense;
    public int defense;

    public Sprite logo;
}
