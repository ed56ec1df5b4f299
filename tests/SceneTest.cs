using UnityEngine;

/// <summary>
/// A match on the example's Game scene: the profile is set first, as the menus would, then the
/// scene is built and its frames run. Leaving the test leaves the match as the game does.
/// </summary>
public abstract class SceneTest : EngineTest
{
    protected Game game;

    protected PlayerProfile Profile
    {
        get { return PlayerProfile.Instance; }
    }

    /// <summary>
    /// Selects the named game mode (null: none, the game's own test path) and builds the scene.
    /// </summary>
    protected Game Start(string mode, int level = 1, bool demo = false, int players = 1)
    {
        PlayerProfile pp = Profile;
        if (mode != null)
        {
            pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name == mode);
            pp.level = level;
            pp.demo = demo;
            pp.players = demo ? 0 : players;
            for (int i = 0; i < pp.playersTeam.Length; i++)
            {
                pp.playersTeam[i] = i < pp.players ? (i % 2 == 0 ? Game.Team.Team1 : Game.Team.Team2) : Game.Team.NotSet;
            }
        }
        game = GameScene.Build();
        EngineHost.Frame();
        return game;
    }

    /// <summary>
    /// Runs frames until the condition holds, for at most that many seconds.
    /// </summary>
    protected static bool Until(System.Func<bool> condition, float seconds = 10)
    {
        return EngineHost.RunUntil(condition, seconds);
    }

    public override void Dispose()
    {
        if (!ReferenceEquals(game, null))
        {
            game.RemoveDelegates();
        }
        base.Dispose();
    }
}
