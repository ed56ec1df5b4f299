/*
 * Serializable settings for a group phase: group count, teams per group and teams.
 */
using UnityEngine;

[System.Serializable]
public class GroupPhase {
	public bool hasGroupPhase = false;

	public int groups = 0;
	public int teamsPerGroup = 0;
	public TeamDefinition[] groupPhaseTeams;
}
