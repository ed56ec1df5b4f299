using UnityEngine;

/// <summary>
/// Shrinks this RectTransform so the ad banner does not cover it, from whichever edge the banner is
/// on.
/// </summary>
public class GameEngineBannerAffectedArea : MonoBehaviour
{
    public float x = 0.0f, y = 0.0f;

    void Start()
    {
        GameEngineAds.OnAdBannerChanged += OnBannerChanged;
        GameEngine.screenPropertiesChanged += OnBannerChanged;
        OnBannerChanged();
    }

    public void OnBannerChanged()
    {
        // calculate the offset from the banner, if necessary
        float minOffset = 0;
        RectTransform area_RT = GetComponent<RectTransform>();
        Rect rc;
        if (GameEngineSingleton<GameEngineAds>.Instance.GetCurrentBannerDimensions(out rc) == true)
        {
            // Converts banner pixels into this area's units: a 1080-unit-tall area on a 1920-pixel
            // screen with a 100-pixel banner gets a 56.25 offset.
            minOffset = (area_RT.rect.height / (float)Screen.height) * rc.height;
        }

        // if no offset, all is fine
        if (minOffset == 0)
        {
            // Both edges are reset so an offset left from an earlier banner position is cleared.
            area_RT.offsetMin = new Vector2(area_RT.offsetMin.x, 0);
            area_RT.offsetMax = new Vector2(area_RT.offsetMax.x, 0);
            return;
        }

        // else, assign the offset
        // When bannerOnTop, we assign the negated offset to the offsetMax (moves the top edge down)
        if (GameEngineSingleton<GameEngineAds>.Instance.bannerOnTop == false)
        {
            // if banner at bottom, we assign to the offsetMin (to the left & bottom edge)
            area_RT.offsetMin = new Vector2(area_RT.offsetMin.x, minOffset);
            area_RT.offsetMax = new Vector2(area_RT.offsetMax.x, 0);
        }
        else
        {
            area_RT.offsetMin = new Vector2(area_RT.offsetMin.x, 0);
            area_RT.offsetMax = new Vector2(area_RT.offsetMax.x, -minOffset);
        }
    }

    /// <summary>
    /// Unsubscribes from the static events so they do not keep calling a destroyed object.
    /// </summary>
    public void OnDestroy()
    {
        GameEngineAds.OnAdBannerChanged -= OnBannerChanged;
        GameEngine.screenPropertiesChanged -= OnBannerChanged;
    }
}
