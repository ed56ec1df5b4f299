/*
 * Defines an unlockable reward asset whose unlock, activation, video, social and rating state
 * persists in GameEngineStorage's plist. Each key is a prefix plus the asset's name. Completing an
 * unlock route sets unlocked to true, which is saved too. UpdateFromStorage loads the cached
 * unlocked and active values back from the plist.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardItem : ScriptableObject
{
    [Header("Reward Definition")]
    public bool isRewardable;
    public Sprite rewardSprite;
    [TextArea]
    public string rewardText;
    [TextArea]
    public string rewardText_CN;
    [TextArea]
    public string rewardDescription;
    [TextArea]
    public string rewardDescription_CN;

    public int rewardUnlockableByVideos;		// 0 is no

    public bool rewardIsActivatable;
    public bool rewardActivatedOnUnlock;

    // used for the RewardsController
    public string rewardGroupTag;
    public Color rewardNodeColorOverride;

    /// <summary>
    /// This flag is not written to the plist by this class.
    /// </summary>
    public bool justUnlocked;
    public bool alwaysUnlocked;
    public bool isAmazonUnlocked;

    public RewardCondition[] conditions;

    /// <summary>
    /// These backing fields are cached in memory; the plist copy is written on each set.
    /// </summary>
    private bool unlocked_;
    private bool active_;

    /// <summary>
    /// alwaysUnlocked overrides the stored value, so setting false has no visible effect on such
    /// items.
    /// </summary>
    public bool unlocked
    {
        get
        {
            return alwaysUnlocked || unlocked_;
        }
        set
        {
            unlocked_ = value;
            GameEngineStorage.Instance.plist.setBool("ItemUnlocked_" + name, value);
        }
    }

    public bool active
    {
        get
        {
            return active_;
        }
        set
        {
            active_ = value;
            GameEngineStorage.Instance.plist.setBool("ItemActive_" + name, value);
        }
    }

    /// <summary>
    /// Returns required minus watched, floored at 0. Example: 3 required and 5 watched gives 0, not
    /// -2.
    /// </summary>
    public int videosToWatchLeft
    {
        get
        {
            int watched = GameEngineStorage.Instance.plist.getInt("ItemVideos_" + name, 0);
            watched = rewardUnlockableByVideos - watched;

            if (watched < 0)
            {
                watched = 0;
            }

            return watched;
        }
    }

    public int videosWatched
    {
        get
        {
            return GameEngineStorage.Instance.plist.getInt("ItemVideos_" + name, 0);
        }
        // Unlocks once the count reaches the requirement; a requirement of 0 never unlocks through
        // videos, and a lower count never relocks.
        set
        {
            GameEngineStorage.Instance.plist.setInt("ItemVideos_" + name, value);

            if (value >= rewardUnlockableByVideos && rewardUnlockableByVideos > 0)
            {
                unlocked = true;
            }
        }
    }

    public bool likedFacebook
    {
        get
        {
            return GameEngineStorage.Instance.plist.getBool("ItemFacebook_" + name, false);
        }
        // Only true unlocks; writing false clears the stored flag but leaves the item unlocked.
        set
        {
            GameEngineStorage.Instance.plist.setBool("ItemFacebook_" + name, value);

            if (value)
            {
                unlocked = true;
            }
        }
    }

    public bool likedTwitter
    {
        get
        {
            return GameEngineStorage.Instance.plist.getBool("ItemTwitter_" + name, false);
        }
        set
        {
            GameEngineStorage.Instance.plist.setBool("ItemTwitter_" + name, value);

            if (value)
            {
                unlocked = true;
            }
        }
    }

    public bool rated
    {
        get
        {
            return GameEngineStorage.Instance.plist.getBool("ItemRate_" + name, false);
        }
        set
        {
            GameEngineStorage.Instance.plist.setBool("ItemRate_" + name, value);

            if (value)
            {
                unlocked = true;
            }
        }
    }

    /// <summary>
    /// Goes through the setters, so each loaded value is also written back to the plist under the
    /// same key.
    /// </summary>
    public void UpdateFromStorage()
    {
        unlocked = GameEngineStorage.Instance.plist.getBool("ItemUnlocked_" + name, false);
        active = GameEngineStorage.Instance.plist.getBool("ItemActive_" + name, false);
    }

    /// <summary>
    /// Only the first condition is checked; a missing or empty array means the item cannot unlock
    /// this way.
    /// </summary>
    public bool unlockableByFacebook
    {
        get
        {
            if (conditions == null || conditions.Length == 0)
            {
                return false;
            }

            return conditions[0].rewardConditionType == RewardConditionType.LikeFacebook;
        }
    }

    public bool unlockableByTwitter
    {
        get
        {
            if (conditions == null || conditions.Length == 0)
            {
                return false;
            }

            return conditions[0].rewardConditionType == RewardConditionType.LikeTwitter;
        }
    }

    public bool unlockableByRating
    {
        get
        {
            if (conditions == null || conditions.Length == 0)
            {
                return false;
            }

            return conditions[0].rewardConditionType == RewardConditionType.RateApp;
        }
    }
}
