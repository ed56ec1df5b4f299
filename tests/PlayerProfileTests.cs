/*
 * Checks PlayerProfile's team colours, party ranking and storage of party goals. A team colour is
 * the palette entry at the index stored for that team. The round ranking is worked out only from
 * each party player's goalsSelfRound, and goals are expected to survive a save and restart.
 */
using UnityEngine;
using Xunit;

public class PlayerProfileTests : EngineTest
{
    [Fact]
    public void TeamColorsComeFromThePalette_PartyRankingGoesByTheRoundsPoints()
    {
        PlayerProfile pp = PlayerProfile.Instance;
        pp.teamColors[0] = 3;
        pp.teamColors[1] = 5;
        Assert.Equal(pp.teamColorPalette[3], pp.GetTeamColor(0));
        Assert.Equal(pp.teamColorPalette[5], pp.GetTeamColor(1));

        int[] points = { 6, 10, 6, 2 };
        for (int i = 0; i < 4; i++)
        {
            pp.partyPlayers[i].goalsSelfRound = points[i];
        }
        // The large total and the other-round goals must not change the ranking. Only
        // goalsSelfRound counts.
        pp.partyPlayers[3].goalsSelfTotal = 40;
        pp.partyPlayers[1].goalsOtherRound = 30;

        // Points 6, 10, 6, 2 rank as 2, 1, 2, 4: the two players on 6 share rank 2, and rank 3 is
        // skipped.
        Assert.Equal(new[] { 2, 1, 2, 4 }, System.Array.ConvertAll(pp.partyPlayers, pp.ComputeRankingRound));
    }

    [Fact]
    public void PartyGoals_AreKeptInStorage()
    {
        PlayerProfile pp = PlayerProfile.Instance;
        pp.partyPlayer = pp.partyPlayers[2];
        pp.partyPlayer.goalsSelfRound += 3;
        pp.partyPlayer.goalsOtherTotal += 2;
        // The explicit save is needed because Restart reloads storage from its file.
        GameEngineStorage.Instance.Save();

        Restart();
        PartyPlayer player = PlayerProfile.Instance.partyPlayers[2];
        Assert.Equal(3, player.goalsSelfRound);
        Assert.Equal(2, player.goalsOtherTotal);
        // A player that was not changed keeps zero, so values are stored per player index.
        Assert.Equal(0, PlayerProfile.Instance.partyPlayers[1].goalsSelfRound);
    }
}
