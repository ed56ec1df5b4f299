/*
 * Exercises SeasonManager's round simulation, finishing ranks, group-phase qualification and
 * trophy saving, checking results through the stored plist counters. Season picks a mode's season
 * definition by name, Stat reads one per-team counter under Seasons/<season>/Team<index>/<key>,
 * and Played adds wins and losses. Tests that call Restart() then check that the same results are
 * still reported afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SeasonTests : EngineTest
{
    static SeasonDefinition Season(string mode)
    {
        return PlayerProfile.Instance.gameModeDefinitions.Find(m => m.name == mode).seasonDefinition;
    }

    /// <summary>
    /// A missing key reads as 0, so a team with no result yet gives 0 instead of failing.
    /// </summary>
    static int Stat(SeasonDefinition season, int team, string key)
    {
        return GameEngineStorage.Instance.plist.getInt("Seasons/" + season.name + "/Team" + team + "/" + key, 0);
    }

    /// <summary>
    /// A draw adds to neither count (see the third test), so Played counts only decided matches.
    /// </summary>
    static int Played(SeasonDefinition season, int team)
    {
        return Stat(season, team, "Won") + Stat(season, team, "Lost");
    }

    [Fact]
    public void SimuRound_RecordsTheMatchAndPlaysTheRound_FinishedSeasonGivesThePlayersPlace()
    {
        SeasonManager sm = SeasonManager.Instance;
        SeasonDefinition season = Season("Season");
        TeamDefinition[] teams = season.teams;

        // Team1 wins teams[0] against teams[7] 80-60; the round's other pairs are simulated too,
        // which is why all eight teams show one match.
        sm.simuRound(season, teams[0], teams[7], Game.Team.Team1, 80, 60);
        Assert.Equal(80, Stat(season, 0, "PointsFor"));
        Assert.Equal(1, Stat(season, 0, "Won"));
        Assert.Equal(1, Stat(season, 7, "Lost"));
        Assert.All(Enumerable.Range(0, 8), t => Assert.Equal(1, Played(season, t)));
        Assert.False(sm.isSeasonFinished(season));

        // Rounds 1 to 6 pit team 0 against each remaining team once, so after seven rounds each of
        // the 8 teams has 7 results and team 0, unbeaten, ranks 1.
        for (int round = 1; round < 7; round++)
        {
            sm.simuRound(season, teams[0], teams[round], Game.Team.Team1, 70, 50);
        }

        Assert.True(sm.isSeasonFinished(season));
        Assert.All(Enumerable.Range(0, 8), t => Assert.Equal(7, Played(season, t)));
        Assert.Equal(1, sm.getSeasonLastFinishingRank(season));

        // The finished state and rank must still be reported by the instance available after the
        // restart.
        Restart();
        Assert.True(SeasonManager.Instance.isSeasonFinished(season));
        Assert.Equal(1, SeasonManager.Instance.getSeasonLastFinishingRank(season));
    }

    [Fact]
    public void GroupPhase_QualifiesByThePlaceInTheGroup_NextSeasonStartsAfresh()
    {
        SeasonManager sm = SeasonManager.Instance;
        SeasonDefinition season = Season("Championship");
        TeamDefinition[] teams = season.groupPhase.groupPhaseTeams;
        // Team 1 meets teams 2, 0 and 3 in turn; three rounds finish this phase, and eight teams
        // each get a result every round.
        int[] opponents = { 2, 0, 3 };

        foreach (int opponent in opponents)
        {
            sm.simuRound(season, teams[1], teams[opponent], Game.Team.Team1, 90, 50);
        }

        Assert.True(sm.isSeasonFinished(season));
        Assert.Equal(1, sm.getSeasonLastFinishingRank(season));
        Assert.True(sm.qualifiedForKOphase(season));
        Assert.All(Enumerable.Range(0, 8), t => Assert.Equal(3, Played(season, t)));

        // Replaying the schedule with Team2 winning 50-90 starts a new season: team 1 shows 3
        // losses, not 6 results, so the earlier counters were cleared, and it ranks 4 without
        // qualifying.
        foreach (int opponent in opponents)
        {
            sm.simuRound(season, teams[1], teams[opponent], Game.Team.Team2, 50, 90);
        }

        Assert.Equal(3, Stat(season, 1, "Lost"));
        Assert.Equal(4, sm.getSeasonLastFinishingRank(season));
        Assert.False(sm.qualifiedForKOphase(season));
    }

    [Fact]
    public void UnscheduledOpponent_LeftTeamsMeet_SimulatedMatchesAddUp_ADrawCountsForNoOne()
    {
        SeasonManager sm = SeasonManager.Instance;
        SeasonDefinition season = Season("Season");

        // round 1 draws 0-7 and 3-4: with 0 against 3 instead, 7 and 4 meet
        sm.simuRound(season, season.teams[0], season.teams[3], Game.Team.NotSet, 66, 66);

        // NotSet with equal scores is a draw: teams 0 and 3 get no win or loss, though points are
        // still recorded.
        Assert.Equal(0, Played(season, 0) + Played(season, 3));
        Assert.Equal(66, Stat(season, 3, "PointsAgainst"));
        Assert.All(new[] { 1, 2, 4, 5, 6, 7 }, t => Assert.Equal(1, Played(season, t)));
        int[] all = Enumerable.Range(0, 8).ToArray();
        // The other six teams play three simulated matches, each giving one win and one loss, and
        // one side's points for are the other's points against, so the sums match.
        Assert.Equal(3, all.Sum(t => Stat(season, t, "Won")));
        Assert.Equal(3, all.Sum(t => Stat(season, t, "Lost")));
        Assert.Equal(all.Sum(t => Stat(season, t, "PointsFor")), all.Sum(t => Stat(season, t, "PointsAgainst")));
    }

    [Fact]
    public void Trophies_AreKeptPerModeAndTeam_WonMatchGoesToTheGameCenter()
    {
        PlayerProfile pp = PlayerProfile.Instance;
        GameModeDefinition quick = pp.gameModeDefinitions[0];
        GameModeDefinition graveyard = pp.gameModeDefinitions.Find(m => m.gameMode == GameMode.Graveyard);

        SeasonManager.Instance.saveTrophy(quick, pp.teamDefinitions[3], SeasonManager.Trophy.Win);
        SeasonManager.Instance.saveTrophy(graveyard, pp.teamDefinitions[3], SeasonManager.Trophy.Lose);
        SeasonManager.Instance.submitScoreAndAchievement(pp.teamDefinitions[0], pp.teamDefinitions[29], 12, 2);
        // Submitting the 12-2 result puts a score of 36 first in the list.
        Assert.Equal(36, GameEngineGameCenter.Instance.scores[0]);

        Restart();
        string team = pp.teamDefinitions[3].name;
        // A default of -1 makes a missing key fail instead of matching a trophy stored as 0.
        Assert.Equal((int)SeasonManager.Trophy.Win, GameEngineStorage.Instance.plist.getInt("Trophies/" + quick.name + "/" + team, -1));
        Assert.Equal((int)SeasonManager.Trophy.Lose, GameEngineStorage.Instance.plist.getInt("Trophies/" + graveyard.name + "/" + team, -1));
    }
}
