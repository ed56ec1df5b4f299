/*
 * Every 0.1 seconds moves this object to the last sibling, so it draws above its siblings.
 */
using UnityEngine;

public class GameEngineBannerCanvas : MonoBehaviour
{
    public float updateTime = 0;

    void Update()
    {
        updateTime -= Time.deltaTime;
        if (updateTime < 0)
        {
            updateTime = 0.1f;
            transform.SetAsLastSibling();
        }
    }
}
