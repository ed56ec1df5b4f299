using System;
using UnityEngine;

/// <summary>
/// Keeps each season's table in storage (under "Seasons/" and the season's asset name) and the
/// trophies won or lost per game mode and team; hands won matches to the game center.
/// A season is a single round robin, in each group when it has a group phase; the matches the
/// player does not play are simulated from the teams' ratings.
/// </summary>
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    public enum Trophy
    {
        Lose,
        Win,
    }

    /// <summary>
    /// Reports a won match to the first leaderboard: the score difference times the level 1..4.
    /// </summary>
    public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int scoreDifference, int level)
    {
        GameEngineGameCenter.Instance.ReportScore(0, scoreDifference * (level + 1));
    }

    public void saveTrophy(GameModeDefinition mode, TeamDefinition team, Trophy trophy)
    {
        GameEngineStorage.Instance.plist.setInt("Trophies/" + mode.name + "/" + team.name, (int)trophy);
        GameEngineStorage.Instance.Save();
    }

    /// <summary>
    /// Records the player's match (team1 is the player's team) and simulates the round's other
    /// pairings. The teams the schedule had drawn against team1 and team2, when these two were not
    /// drawn together, meet each other. A finished season's table makes way for a new season.
    /// </summary>
    public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
    {
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;

        if (isSeasonFinished(season))
        {
            StartNewSeason(season);
        }

        TeamDefinition[] teams = GetTeams(season);
        int groupSize = GetGroupSize(season);
        int round = plist.getInt(Key(season, "Round"), 0);
        int player = Array.IndexOf(teams, team1);
        int opponent = Array.IndexOf(teams, team2);

        plist.setInt(Key(season, "PlayerTeam"), player);
        RecordMatch(season, player, opponent, score1, score2, won);

        int[] pairing = GetPairing(groupSize, round);
        int waiting = -1;

        for (int team = 0; team < teams.Length; team++)
        {
            int group = team - team % groupSize;
            int other = pairing[team % groupSize] < 0 ? -1 : group + pairing[team % groupSize];

            if (team == player || team == opponent)
            {
                continue;
            }

            if (other == player || other == opponent)
            {
                if (waiting < 0)
                {
                    waiting = team;
                }
                else
                {
                    SimulateMatch(season, teams, waiting, team);
                }
            }
            else if (other > team)
            {
                SimulateMatch(season, teams, team, other);
            }
        }

        round++;
        plist.setInt(Key(season, "Round"), round);

        if (isSeasonFinished(season))
        {
            plist.setInt(Key(season, "LastFinishingRank"), GetPlace(season, player));
        }

        GameEngineStorage.Instance.Save();
    }

    public bool isSeasonFinished(SeasonDefinition season)
    {
        int groupSize = GetGroupSize(season);
        int rounds = groupSize % 2 == 0 ? groupSize - 1 : groupSize;

        return GameEngineStorage.Instance.plist.getInt(Key(season, "Round"), 0) >= rounds;
    }

    /// <summary>
    /// The player team's place in its group (the whole table without a group phase) when the
    /// season last finished; 0 before any season finished.
    /// </summary>
    public int getSeasonLastFinishingRank(SeasonDefinition season)
    {
        return GameEngineStorage.Instance.plist.getInt(Key(season, "LastFinishingRank"), 0);
    }

    /// <summary>
    /// Whether the player's team stands among the qualifiers of its group.
    /// </summary>
    public bool qualifiedForKOphase(SeasonDefinition season)
    {
        int player = GameEngineStorage.Instance.plist.getInt(Key(season, "PlayerTeam"), 0);

        return GetPlace(season, player) <= season.qualifiersPerGroup;
    }

    TeamDefinition[] GetTeams(SeasonDefinition season)
    {
        return season.groupPhase.hasGroupPhase ? season.groupPhase.groupPhaseTeams : season.teams;
    }

    int GetGroupSize(SeasonDefinition season)
    {
        return season.groupPhase.hasGroupPhase ? season.groupPhase.teamsPerGroup : season.teams.Length;
    }

    string Key(SeasonDefinition season, string key)
    {
        return "Seasons/" + season.name + "/" + key;
    }

    string TeamKey(SeasonDefinition season, int team, string key)
    {
        return Key(season, "Team" + team + "/" + key);
    }

    void StartNewSeason(SeasonDefinition season)
    {
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;

        for (int team = 0; team < GetTeams(season).Length; team++)
        {
            plist.setInt(TeamKey(season, team, "Won"), 0);
            plist.setInt(TeamKey(season, team, "Lost"), 0);
            plist.setInt(TeamKey(season, team, "PointsFor"), 0);
            plist.setInt(TeamKey(season, team, "PointsAgainst"), 0);
        }

        plist.setInt(Key(season, "Round"), 0);
    }

    /// <summary>
    /// Opponent of each place of a group in the given round (circle method), -1 for a bye when
    /// the group has an odd number of teams.
    /// </summary>
    int[] GetPairing(int groupSize, int round)
    {
        int places = groupSize + groupSize % 2;
        int[] order = new int[places];
        int[] opponent = new int[places];

        for (int i = 1; i < places; i++)
        {
            order[i] = 1 + (i - 1 + round) % (places - 1);
        }

        for (int i = 0; i < places / 2; i++)
        {
            int a = order[i];
            int b = order[places - 1 - i];
            opponent[a] = b < groupSize ? b : -1;
            opponent[b] = a < groupSize ? a : -1;
        }

        return opponent;
    }

    void SimulateMatch(SeasonDefinition season, TeamDefinition[] teams, int team1, int team2)
    {
        int score1 = SimulateScore(teams[team1], teams[team2]);
        int score2 = SimulateScore(teams[team2], teams[team1]);

        // no draws: the overtime goes either way
        if (score1 == score2)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                score1 += 2;
            }
            else
            {
                score2 += 2;
            }
        }

        RecordMatch(season, team1, team2, score1, score2, score1 > score2 ? Game.Team.Team1 : Game.Team.Team2);
    }

    /// <summary>
    /// Points of the attacking team: 40 plus 3 for every 10 its offense is above the other's
    /// defense (less when below) plus 0..20 by chance.
    /// </summary>
    int SimulateScore(TeamDefinition attack, TeamDefinition defense)
    {
        return 40 + (attack.offense - defense.defense) * 3 / 10 + UnityEngine.Random.Range(0, 21);
    }

    void RecordMatch(SeasonDefinition season, int team1, int team2, int score1, int score2, Game.Team won)
    {
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;

        plist.addInt(TeamKey(season, team1, "PointsFor"), score1);
        plist.addInt(TeamKey(season, team1, "PointsAgainst"), score2);
        plist.addInt(TeamKey(season, team2, "PointsFor"), score2);
        plist.addInt(TeamKey(season, team2, "PointsAgainst"), score1);

        if (won == Game.Team.Team1)
        {
            plist.addInt(TeamKey(season, team1, "Won"), 1);
            plist.addInt(TeamKey(season, team2, "Lost"), 1);
        }
        else if (won == Game.Team.Team2)
        {
            plist.addInt(TeamKey(season, team2, "Won"), 1);
            plist.addInt(TeamKey(season, team1, "Lost"), 1);
        }
    }

    /// <summary>
    /// Place 1.. of the team in its group: more wins first, then the better point difference,
    /// then the earlier team in the list.
    /// </summary>
    int GetPlace(SeasonDefinition season, int team)
    {
        int groupSize = GetGroupSize(season);
        int group = team - team % groupSize;
        int place = 1;

        for (int other = group; other < group + groupSize; other++)
        {
            int wonDifference = GetInt(season, other, "Won") - GetInt(season, team, "Won");
            int pointsDifference = GetPointDifference(season, other) - GetPointDifference(season, team);

            if (wonDifference > 0 || (wonDifference == 0 && (pointsDifference > 0 || (pointsDifference == 0 && other < team))))
            {
                place++;
            }
        }

        return place;
    }

    int GetPointDifference(SeasonDefinition season, int team)
    {
        return GetInt(season, team, "PointsFor") - GetInt(season, team, "PointsAgainst");
    }

    int GetInt(SeasonDefinition season, int team, string key)
    {
        return GameEngineStorage.Instance.plist.getInt(TeamKey(season, team, key), 0);
    }
}
