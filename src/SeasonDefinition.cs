using UnityEngine;

/// <summary>
/// A season's set-up; its table is kept in storage under the asset name by SeasonManager.
/// </summary>
public class SeasonDefinition : ScriptableObject
{
    public bool isSeason;
    public bool isWBCBL;
    public bool isEM;

    /// <summary>
    /// The teams of a season without a group phase; they all play each other once.
    /// </summary>
    public TeamDefinition[] teams;

    /// <summary>
    /// With hasGroupPhase the season is played in groups of groupPhaseTeams, teamsPerGroup
    /// consecutive teams a group, each team meeting the others of its group once.
    /// </summary>
    public GroupPhase groupPhase;

    /// <summary>
    /// Places of a group that qualify for the KO phase.
    /// </summary>
    public int qualifiersPerGroup;
}
