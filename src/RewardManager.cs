/*
 * Tracks reward unlocks by comparing persistent per-type counters in GameEngineStorage's plist
 * against each RewardItem's conditions. Awake gathers rewardable items from the player profile's
 * game mode, ball and dunk definitions and subscribes to purchase and storage-reset events.
 * Gameplay calls StartNewGame to set per-game baselines and AccountForReward to bump a counter,
 * which runs CheckForEarnedReward. Every unlock goes through RewardUnlocked, which persists state,
 * raises OnRewardItemUnlocked and saves storage. The remaining methods build unlock text and
 * progress for display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardManager : GameEngineSingleton<RewardManager>
{
    // plist
    public bool isNewRewardAvailable
    {
        // This persistent flag is set on every unlock; nothing here clears it.
        get
        {
            return GameEngineStorage.Instance.plist.getBool("NewRewardAvailable", false);
        }
        set
        {
            GameEngineStorage.Instance.plist.setBool("NewRewardAvailable", value);
        }
    }

    private PlayerProfile playerProfile;
    public List<RewardItem> rewardItems;

    /// <summary>
    /// Raised once for each item RewardUnlocked processes, including unlocks from a purchase.
    /// </summary>
    public static event Action<RewardItem> OnRewardItemUnlocked;

    void Awake()
    {
        rewardItems = new List<RewardItem>();
        playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

        foreach (GameModeDefinition definition in playerProfile.gameModeDefinitions)
        {
            AddRewardItem(definition);
        }

        foreach (BallDefinition definition in playerProfile.ballDefinitions)
        {
            AddRewardItem(definition);
        }

        foreach (DunkDefinition definition in playerProfile.dunkDefinitions)
        {
            AddRewardItem(definition);
        }

        GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
        GameEngineStorage.onResetStorage += OnResetStorage;
    }

    /// <summary>
    /// Skips items that are not rewardable or have no conditions array; the rest load their stored
    /// state and start with zero baselines.
    /// </summary>
    void AddRewardItem(RewardItem rewardItem)
    {
        if (rewardItem.isRewardable == false)
        {
            return;
        }

        if (rewardItem.conditions == null)
        {
            return;
        }

        rewardItem.UpdateFromStorage();

        foreach (RewardCondition condition in rewardItem.conditions)
        {
            condition.valueOnGameStart = 0;
        }

        rewardItems.Add(rewardItem);
    }

    /// <summary>
    /// After storage is reset, reloads items' unlocked and active state from the new plist and
    /// zeroes their baselines.
    /// </summary>
    public void OnResetStorage(GameEnginePropertyList plist, GameEnginePropertyList old)
    {
        foreach (RewardItem rewardItem in rewardItems)
        {
            if (rewardItem.isRewardable == false)
            {
                break;
            }

            if (rewardItem.conditions == null)
            {
                break;
            }

            rewardItem.UpdateFromStorage();

            foreach (RewardCondition condition in rewardItem.conditions)
            {
                condition.valueOnGameStart = 0;
            }
        }
    }

    /// <summary>
    /// Sets baselines for the game about to start. Per-game conditions remember the current counter
    /// so only progress in this game counts; others use 0. Example: 40 dunks stored and 5 required
    /// per game unlocks at 45.
    /// </summary>
    public void StartNewGame()
    {
        foreach (RewardItem rewardItem in rewardItems)
        {
            foreach (RewardCondition condition in rewardItem.conditions)
            {
                if (condition.perGame)
                {
                    condition.valueOnGameStart = GameEngineStorage.Instance.plist.getInt(condition.rewardConditionType.ToString(), 0);
                }
                else
                {
                    condition.valueOnGameStart = 0;
                }
            }
        }
    }

    /// <summary>
    /// Adds one to the counter named after the type and immediately rechecks all locked items.
    /// </summary>
    public void AccountForReward(RewardConditionType type)
    {
        GameEngineStorage.Instance.plist.addInt(type.ToString(), 1);
        CheckForEarnedReward();
    }

    public int RewardCount(RewardConditionType type)
    {
        return GameEngineStorage.Instance.plist.getInt(type.ToString(), 0);
    }

    /// <summary>
    /// A locked item unlocks as soon as any one of its conditions is met, so multiple conditions
    /// act as alternatives. Per-game conditions compare progress since the baseline, the others
    /// compare the lifetime counter. Example: counter 12, baseline 10 and 3 required per game gives
    /// 2 &lt; 3, so it stays locked.
    /// </summary>
    public void CheckForEarnedReward()
    {
        foreach (RewardItem rewardItem in rewardItems)
        {
            if (rewardItem.unlocked == false)
            {
                foreach (RewardCondition condition in rewardItem.conditions)
                {
                    int current = GameEngineStorage.Instance.plist.getInt(condition.rewardConditionType.ToString(), 0);

                    if (condition.perGame)
                    {
                        if (current - condition.valueOnGameStart >= condition.valueRequired)
                        {
                            RewardUnlocked(rewardItem);
                            // Stops at the first met condition so the item is not unlocked twice
                            // in one pass.
                            break;
                        }
                    }
                    else
                    {
                        if (current >= condition.valueRequired)
                        {
                            RewardUnlocked(rewardItem);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// State and flags are set before the event fires, so handlers see the item unlocked, and
    /// storage is saved after the event. Items with rewardActivatedOnUnlock also become active.
    /// </summary>
    public void RewardUnlocked(RewardItem rewardItem)
    {
        Debug.Log("Reward Unlocked: " + rewardItem.name);
        rewardItem.unlocked = true;
        rewardItem.justUnlocked = true;
        isNewRewardAvailable = true;

        if (rewardItem.rewardActivatedOnUnlock)
        {
            rewardItem.active = true;
        }

        if (OnRewardItemUnlocked != null)
        {
            OnRewardItemUnlocked(rewardItem);
        }

        GameEngineStorage.Instance.Save();
    }

    /// <summary>
    /// Returns Chinese labels for counted conditions, shown after an "x / y" count; the social and
    /// rating types fall through to an empty string.
    /// </summary>
    public string GetRewardConditionTypeText(RewardConditionType type)
    {
        switch (type)
        {
            case RewardConditionType.GamesPlayed:
                {
                    return "玩过游戏";
                }
            case RewardConditionType.GamesWon:
                {
                    return "赢得比赛";
                }
            case RewardConditionType.Dunks:
                {
                    return "灌篮";
                }
            case RewardConditionType.ThreePointers:
                {
                    return "三分球";
                }
            case RewardConditionType.Points:
                {
                    return "得分";
                }
            case RewardConditionType.ThrowsOnBasket:
                {
                    return "投篮";
                }
            case RewardConditionType.FreeThrowsTries:
                {
                    return "罚球机会";
                }
            case RewardConditionType.FreeThrowsCompleted:
                {
                    return "罚球得分";
                }
            case RewardConditionType.FoulsPerformed:
                {
                    return "犯规";
                }
            case RewardConditionType.FoulsReceived:
                {
                    return "受罚";
                }
            case RewardConditionType.SeasonsWon:
                {
                    return "胜过赛季";
                }
            case RewardConditionType.TutorialStarted:
                {
                    return "开放教程";
                }
            case RewardConditionType.QuickgameStarted:
                {
                    return "快速游戏";
                }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns English phrases for one-step conditions, including the social and rating types;
    /// other values give an empty string.
    /// </summary>
    public string GetRewardConditionTypeTextSingle(RewardConditionType type)
    {
        switch (type)
        {
            case RewardConditionType.GamesPlayed:
                {
                    return "Play a game";
                }
            case RewardConditionType.GamesWon:
                {
                    return "Win a game";
                }
            case RewardConditionType.Dunks:
                {
                    return "Make a dunk";
                }
            case RewardConditionType.ThreePointers:
                {
                    return "Make a Three Pointer";
                }
            case RewardConditionType.Points:
                {
                    return "Score a point";
                }
            case RewardConditionType.ThrowsOnBasket:
                {
                    return "Throw onto the basket";
                }
            case RewardConditionType.FreeThrowsTries:
                {
                    return "Get a Freethrow";
                }
            case RewardConditionType.FreeThrowsCompleted:
                {
                    return "Score a Freethrow";
                }
            case RewardConditionType.FoulsPerformed:
                {
                    return "Perform a Foul";
                }
            case RewardConditionType.FoulsReceived:
                {
                    return "Receive a Foul";
                }
            case RewardConditionType.SeasonsWon:
                {
                    return "Win a Season";
                }
            case RewardConditionType.TutorialStarted:
                {
                    return "Play the Tutorial";
                }
            case RewardConditionType.QuickgameStarted:
                {
                    return "Play a Quickgame";
                }
            case RewardConditionType.LikeFacebook:
                {
                    return "Like us on Facebook";
                }
            case RewardConditionType.LikeTwitter:
                {
                    return "Follow us on Twitter";
                }
            case RewardConditionType.RateApp:
                {
                    return "Rate 5 Stars";
                }
        }

        return string.Empty;
    }

    /// <summary>
    /// Only the first condition is described, since the loop always exits after it. A requirement
    /// above 1 yields progress: counter 12, baseline 0 and requirement 20 give "12 / 20 " plus the
    /// Chinese label. Otherwise it yields the single-action phrase, and an empty array yields an
    /// empty string.
    /// </summary>
    public string GetUnlockTextForRewardItem(RewardItem rewardItem)
    {
        string text = string.Empty;

        foreach (RewardCondition condition in rewardItem.conditions)
        {
            string tempText = string.Empty;

            if (condition.valueRequired > 1)
            {
                tempText = GetRewardConditionTypeText(condition.rewardConditionType);
                text += string.Empty + (condition.valueCurrent - condition.valueOnGameStart) + " / " + condition.valueRequired + " " + tempText;
            }
            else
            {
                tempText = GetRewardConditionTypeTextSingle(condition.rewardConditionType);
                text += tempText;
            }

            break;
        }

        return text;
    }

    /// <summary>
    /// Returns a percentage, 100 for unlocked items. The loop overwrites progress, so the last
    /// condition decides; example: 5 progress toward 20 gives 25. An empty array gives 0.
    /// </summary>
    public float GetUnlockProgressForRewardItem(RewardItem rewardItem)
    {
        if (rewardItem.unlocked)
        {
            return 100;
        }

        float progress = 0;

        foreach (RewardCondition condition in rewardItem.conditions)
        {
            progress = (100f / condition.valueRequired) * (condition.valueCurrent - condition.valueOnGameStart);
        }

        return progress;
    }

    /// <summary>
    /// Only a product that GetProductIndex reports as index 0 triggers this. Each locked item is
    /// then unlocked individually, so the event fires and storage saves once per item.
    /// </summary>
    public void OnProductPurchased(string productId)
    {
        if (GameEngineInAppPurchase.Instance.GetProductIndex(productId) == 0)
        {
            // pro version purchased
            foreach (RewardItem rewardItem in rewardItems)
            {
                if (rewardItem.unlocked == false)
                {
                    // unlocks every rewardable item
                    RewardUnlocked(rewardItem);
                }
            }
        }
    }
}
