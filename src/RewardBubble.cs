/*
 * Fills a reward popup's text, unlock condition and image from a RewardItem, plays its sound, and
 * destroys itself shortly after.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardBubble : MonoBehaviour
{
    public Text rewardText;
    public Text rewardCondition;
    public Image rewardImage;

    public void Show(RewardItem item)
    {
        // Chinese text is preferred whenever it is non-empty.
        rewardText.text = (item.rewardText_CN != string.Empty) ? item.rewardText_CN : item.rewardText;
        rewardCondition.text = RewardManager.Instance.GetUnlockTextForRewardItem(item);
        rewardImage.sprite = item.rewardSprite;
    }

    public void OnFullyVisible()
    {
        GetComponent<AudioSource>().Play();
    }

    public void OnAnimationDone()
    {
        Object.Destroy(gameObject, 0.1f);
    }
}
