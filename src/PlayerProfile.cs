using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's choices that Game reads (mode, teams, level, time, players and their teams, party
/// player) and the team, game mode, ball and dunk definitions of the PlayerProfile prefab.
/// </summary>
[PrefabAttribute]
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
    [Header("Definitions")]
    public List<TeamDefinition> teamDefinitions;
    public List<GameModeDefinition> gameModeDefinitions;
    public List<BallDefinition> ballDefinitions;
    public List<DunkDefinition> dunkDefinitions;
    public Color[] teamColorPalette;

    [Header("Selection")]
    public GameModeDefinition selectedGameModeDefinition;
    public TeamDefinition selectedTeam1;
    public TeamDefinition selectedTeam2;

    /// <summary>
    /// Palette index of the home [0] and away [1] team colour.
    /// </summary>
    public int[] teamColors = new int[] { 0, 1 };

    public int level;           // 0..3
    public int time;            // 0..4
    public bool autoRun;
    public bool homeMatch = true;
    public bool demo;
    public int players = 1;

    /// <summary>
    /// The team each controller slot plays for; NotSet for a slot nobody uses.
    /// </summary>
    public Game.Team[] playersTeam = new Game.Team[] { Game.Team.Team1, Game.Team.NotSet, Game.Team.NotSet, Game.Team.NotSet };

    [Header("Party")]
    public PartyPlayer[] partyPlayers;
    public PartyPlayer partyPlayer;

    public Color GetTeamColor(int teamIndex)
    {
        return teamColorPalette[teamColors[teamIndex]];
    }

    /// <summary>
    /// Place 1..4 of the player among the party players by the points of the round; equal points
    /// share a place.
    /// </summary>
    public int ComputeRankingRound(PartyPlayer player)
    {
        int ranking = 1;

        foreach (PartyPlayer other in partyPlayers)
        {
            if (other.goalsSelfRound > player.goalsSelfRound)
            {
                ranking++;
            }
        }

        return ranking;
    }
}
