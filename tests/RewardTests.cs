/*
 * Provides EngineTest, the shared base that starts the engine per test, resets it on dispose,
 * restarts it to reload storage, and finds reward items by name. RewardTests then drives
 * RewardManager through running and per-game counters. It also covers persistence across restarts,
 * storage reset, unlock text and progress, and unlocks through videos, social actions, rating and
 * a billing report. Finally it exercises RewardBubble's display, sound and timed removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts on a cleared scene with empty temporary data folders.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Engine.Start();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }

    /// <summary>
    /// A new start of the program: every object goes, storage loads again from its file.
    /// </summary>
    protected static void Restart()
    {
        EngineHost.Reset();
    }

    /// <summary>
    /// Searches game modes, then balls, then dunks, and returns the first item with a matching
    /// name. First throws if no item matches.
    /// </summary>
    protected static RewardItem Item(string name)
    {
        PlayerProfile pp = PlayerProfile.Instance;
        return pp.gameModeDefinitions.Cast<RewardItem>().Concat(pp.ballDefinitions).Concat(pp.dunkDefinitions).First(i => i.name == name);
    }
}

public class RewardTests : EngineTest
{
    [Fact]
    public void AccountForReward_UnlocksByRunningAndPerGameCounters_AndKeepsTheUnlock()
    {
        // The running counter starts at 8, so two more dunks reach 10.
        GameEngineStorage.Instance.plist.setInt("Dunks", 8);
        RewardManager rm = RewardManager.Instance;
        List<RewardItem> unlocked = new List<RewardItem>();
        Action<RewardItem> onUnlocked = unlocked.Add;
        RewardManager.OnRewardItemUnlocked += onUnlocked;
        try
        {
            // StartNewGame begins the per-game count from zero, which keeps the running and
            // per-game conditions apart.
            rm.StartNewGame();
            rm.AccountForReward(RewardConditionType.Dunks);
            rm.AccountForReward(RewardConditionType.Dunks);

            // 10 dunks in all meet DunkWindmill's running 10; 2 in this game are short of Graveyard's 3
            Assert.Equal(new[] { Item("DunkWindmill") }, unlocked);
            Assert.True(Item("DunkWindmill").active);
            Assert.True(rm.isNewRewardAvailable);
            Assert.False(Item("Graveyard").unlocked);

            // The third dunk makes 3 in this game and unlocks Graveyard, but unlike DunkWindmill
            // it is not made active.
            rm.AccountForReward(RewardConditionType.Dunks);
            Assert.True(Item("Graveyard").unlocked);
            Assert.False(Item("Graveyard").active);
        }
        finally
        {
            RewardManager.OnRewardItemUnlocked -= onUnlocked;
        }

        Restart();
        RewardManager.Instance.StartNewGame();
        // Restart reloads storage, and the running count reads 8 + 3 = 11.
        Assert.Equal(11, RewardManager.Instance.RewardCount(RewardConditionType.Dunks));
        Assert.True(Item("DunkWindmill").unlocked && Item("DunkWindmill").active && Item("Graveyard").unlocked);
        Assert.True(RewardManager.Instance.isNewRewardAvailable);
    }

    [Fact]
    public void StorageReset_ReloadsTheItems()
    {
        RewardManager.Instance.RewardUnlocked(Item("BallStreet"));

        // After a reset, an item unlocked earlier reads as locked and inactive again.
        GameEngineStorage.Instance.ResetStorage();

        Assert.False(Item("BallStreet").unlocked);
        Assert.False(Item("BallStreet").active);
    }

    [Fact]
    public void UnlockTextAndProgress_FollowTheCounter()
    {
        RewardManager rm = RewardManager.Instance;
        GameEngineStorage.Instance.plist.setInt("Points", 25);

        // With 25 of 100 points, the text shows count, target and unit, and the progress is 25
        // percent.
        Assert.Equal("25 / 100 得分", rm.GetUnlockTextForRewardItem(Item("BallStreet")));
        Assert.Equal("Play a Quickgame", rm.GetUnlockTextForRewardItem(Item("DunkSpin")));
        Assert.Equal(25f, rm.GetUnlockProgressForRewardItem(Item("BallStreet")));
        Assert.Equal(100f, rm.GetUnlockProgressForRewardItem(Item("DunkBasic")));
    }

    [Fact]
    public void VideosLikesFollowAndRating_Unlock_AlwaysUnlockedIsUnlocked()
    {
        RewardManager.Instance.StartNewGame();
        RewardItem night = Item("BallNight");
        // BallNight needs 3 videos, so 2 watched leaves 1 and the item stays locked.
        night.videosWatched = 2;
        Assert.False(night.unlocked);
        Assert.Equal(1, night.videosToWatchLeft);
        night.videosWatched = 3;
        Assert.True(night.unlocked);

        Assert.True(Item("BallStar").unlockableByFacebook);
        Item("BallStar").likedFacebook = true;
        Item("DunkTomahawk").likedTwitter = true;
        Item("DunkReverse").rated = true;
        Assert.True(Item("BallStar").unlocked && Item("DunkTomahawk").unlocked && Item("DunkReverse").unlocked);

        // An always-unlocked item still reads as unlocked after being set to false.
        Item("DunkBasic").unlocked = false;
        Assert.True(Item("DunkBasic").unlocked);
    }

    [Fact]
    public void Purchase_OnlyProductZeroReportedByBilling_UnlocksEveryItem()
    {
        RewardManager rm = RewardManager.Instance;
        GameEngineInAppPurchase billing = GameEngineInAppPurchase.Instance;

        // Asking to purchase, or reporting an unknown product, unlocks nothing. Only the "pro"
        // report unlocks every item.
        billing.PurchaseProduct(0);
        billing.ReportPurchase("no such product");
        Assert.All(rm.rewardItems, item => Assert.False(item.unlocked));

        billing.ReportPurchase("pro");
        Assert.NotEmpty(rm.rewardItems);
        Assert.All(rm.rewardItems, item => Assert.True(item.unlocked));
    }

    [Fact]
    public void RewardBubble_ShowsTheItem_SoundsWhenVisible_GoesAfterItsAnimation()
    {
        GameObject go = new GameObject("RewardBubble");
        RewardBubble bubble = go.AddComponent<RewardBubble>();
        AudioSource audio = go.AddComponent<AudioSource>();
        audio.clip = AudioClip.Create("pop", 22050, 1, 44100, false);
        bubble.rewardText = new GameObject("Text").AddComponent<Text>();
        bubble.rewardCondition = new GameObject("Condition").AddComponent<Text>();
        bubble.rewardImage = new GameObject("Image").AddComponent<Image>();

        bubble.Show(Item("DunkWindmill"));
        Assert.Equal("风车灌篮", bubble.rewardText.text);
        Assert.Equal("0 / 10 灌篮", bubble.rewardCondition.text);
        Assert.Same(Item("DunkWindmill").rewardSprite, bubble.rewardImage.sprite);

        bubble.Show(Item("DunkSpin"));
        Assert.Equal("Spin Dunk", bubble.rewardText.text);
        Assert.Equal("Play a Quickgame", bubble.rewardCondition.text);

        // The sound plays only once the bubble is fully visible.
        bubble.OnFullyVisible();
        Assert.True(audio.isPlaying);

        bubble.OnAnimationDone();
        // The bubble outlives the frame in which its animation ends, and is gone within 0.2
        // seconds.
        EngineHost.Frame();
        Assert.True(bubble != null);
        EngineHost.Run(0.2f);
        Assert.True(bubble == null);
    }
}
