// Stand-in for the achievements and leaderboards service, which can't be had here: unlocked
// achievements and reported scores are written to the log and kept.
using UnityEngine;
using System.Collections.Generic;

public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
    public List<int> unlockedAchievements = new List<int>();
    public Dictionary<int, long> scores = new Dictionary<int, long>();

    public void UnlockAchievement(int achievement)
    {
        Debug.Log("GameEngineGameCenter: achievement " + achievement + " unlocked");
        if (!unlockedAchievements.Contains(achievement))
        {
            unlockedAchievements.Add(achievement);
        }
    }

    public void ReportScore(int leaderboard, long score)
    {
        Debug.Log("GameEngineGameCenter: score " + score + " on leaderboard " + leaderboard);
        scores[leaderboard] = score;
    }
}
