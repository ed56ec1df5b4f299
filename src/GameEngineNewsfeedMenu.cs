/*
 * Shows a full-screen newsfeed image with a close button that fades in after a delay, and handles
 * taps on the image and the button. Awake blocks navigation input, reads the close-button delay,
 * fade and side from app config, and turns on the portrait or landscape controls to match the
 * screen orientation. Start sets the image, logs the show event, hides banner ads, subscribes to
 * screen changes and prepares interstitial ads. Update then fades in the chosen close button.
 * Close undoes each of these steps and destroys the menu after a half-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineNewsfeedMenu : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start and played on both close and image taps.
    /// </summary>
    AudioSource audioSource;
    public Image newsFeedImage;

    public GameEngineNewsfeedFeed feed;

    public CanvasGroup canvasGroupCloseButtonLeftLandscape;
    public Button buttonCloseButtonLeftLandscape;
    public CanvasGroup canvasGroupCloseButtonRightLandscape;
    public Button buttonCloseButtonRightLandscape;

    public CanvasGroup canvasGroupCloseButtonLeftPortrait;
    public Button buttonCloseButtonLeftPortrait;
    public CanvasGroup canvasGroupCloseButtonRightPortrait;
    public Button buttonCloseButtonRightPortrait;

    public Image imageHeaderLandscape;
    public Image imageHeaderPortrait;

    /// <summary>
    /// Awake points these at one of the four close buttons. Update enables and fades only this
    /// pair.
    /// </summary>
    public CanvasGroup canvasGroupCloseButton;
    public Button buttonCloseButton;

    /// <summary>
    /// Unscaled seconds counted since the menu opened. Update reads it to time the close-button
    /// delay and fade.
    /// </summary>
    public float time;

    public GameEngineMenuManager menuManager;

    /// <summary>
    /// Both values are in seconds. App config stores them in milliseconds.
    /// </summary>
    public float timeCloseButtonDelay = 2.0f;
    public float timeCloseButtonFadeIn = 1.0f;

    public void Awake()
    {
        // Always block input if this screen is open
        GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(false);

        // This zeroes whichever group the inspector assigned, before Awake switches the reference
        // to the chosen button below.
        canvasGroupCloseButton.alpha = 0;
        time = 0;

        // Random.value falls in [0, 1] and anything above 0.5 picks the right side, so each side
        // comes up about half the time unless config forces one.
        float side = Random.value;

        if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig != null)
        {
            // The default goes in as milliseconds and the result is scaled back to seconds. A
            // config value of 1500 gives 1.5 s, and a missing key gives back 2000, which becomes 2
            // s again.
            timeCloseButtonDelay = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonDelay", timeCloseButtonDelay * 1000) / 1000;
            timeCloseButtonFadeIn = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonFade", timeCloseButtonFadeIn * 1000) / 1000;

            // Only "Left" or "Right", in any letter case, overrides the side. Any other value
            // keeps the random choice.
            string closeButtonPosition = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getString("Newsfeed/CloseButtonPosition", null);
            if (!string.IsNullOrEmpty(closeButtonPosition))
            {
                if (closeButtonPosition.Equals("Left", System.StringComparison.OrdinalIgnoreCase))
                {
                    side = 0;
                }
                else if (closeButtonPosition.Equals("Right", System.StringComparison.OrdinalIgnoreCase))
                {
                    side = 1;
                }
            }
        }

        // Orientation is read only once, here. A later rotation swaps only the image, through
        // OnScreenPropertiesChanged, and never the set of buttons.
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            if (side > 0.5f)
            {
                buttonCloseButton = buttonCloseButtonRightPortrait;
                canvasGroupCloseButton = canvasGroupCloseButtonRightPortrait;
            }
            else
            {
                buttonCloseButton = buttonCloseButtonLeftPortrait;
                canvasGroupCloseButton = canvasGroupCloseButtonLeftPortrait;
            }
            // Both buttons of the current orientation stay active but start transparent and
            // disabled. Update reveals only the chosen one, so the other stays at alpha 0.
            buttonCloseButtonRightLandscape.gameObject.SetActive(false);
            canvasGroupCloseButtonRightLandscape.gameObject.SetActive(false);
            buttonCloseButtonLeftLandscape.gameObject.SetActive(false);
            canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(false);

            buttonCloseButtonRightPortrait.gameObject.SetActive(true);
            canvasGroupCloseButtonRightPortrait.gameObject.SetActive(true);
            buttonCloseButtonLeftPortrait.gameObject.SetActive(true);
            canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(true);

            buttonCloseButtonRightPortrait.interactable = false;
            buttonCloseButtonLeftPortrait.interactable = false;
            canvasGroupCloseButtonRightPortrait.alpha = 0;
            canvasGroupCloseButtonLeftPortrait.alpha = 0;

            imageHeaderLandscape.gameObject.SetActive(false);
            imageHeaderPortrait.gameObject.SetActive(true);
        }
        else
        {
            if (side > 0.5f)
            {
                buttonCloseButton = buttonCloseButtonRightLandscape;
                canvasGroupCloseButton = canvasGroupCloseButtonRightLandscape;
            }
            else
            {
                buttonCloseButton = buttonCloseButtonLeftLandscape;
                canvasGroupCloseButton = canvasGroupCloseButtonLeftLandscape;
            }
            buttonCloseButtonRightLandscape.gameObject.SetActive(true);
            canvasGroupCloseButtonRightLandscape.gameObject.SetActive(true);
            buttonCloseButtonLeftLandscape.gameObject.SetActive(true);
            canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(true);

            buttonCloseButtonRightPortrait.gameObject.SetActive(false);
            canvasGroupCloseButtonRightPortrait.gameObject.SetActive(false);
            buttonCloseButtonLeftPortrait.gameObject.SetActive(false);
            canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(false);

            buttonCloseButtonRightLandscape.interactable = false;
            buttonCloseButtonLeftLandscape.interactable = false;
            canvasGroupCloseButtonRightLandscape.alpha = 0;
            canvasGroupCloseButtonLeftLandscape.alpha = 0;

            imageHeaderLandscape.gameObject.SetActive(true);
            imageHeaderPortrait.gameObject.SetActive(false);
        }
    }

    public void Start()
    {
        audioSource = GetComponent<AudioSource>();
        OnScreenPropertiesChanged();
        // Moving to the last sibling draws the menu above the other children of the same parent.
        transform.SetAsLastSibling();

        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Show", new Dictionary<string, object> {{"Campagin", feed.name}});

        // This will hide banner ads where non pro feeds try to show
        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(true);
        // This static event subscription must be removed in Close.
        GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;

        // Refresh interstitial ad when newsfeed closes, when it may show an ad
        GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();
        // Keeps the chosen button unclickable until Update passes the delay.
        buttonCloseButton.interactable = false;
    }

    /// <summary>
    /// In portrait the portrait texture is used, falling back to the landscape texture when it is
    /// missing. In landscape only the landscape texture is used. With no usable texture, or no
    /// feed, the current sprite stays.
    /// </summary>
    public void OnScreenPropertiesChanged()
    {
        if (feed != null) {
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                if (feed.imageTexturePortrait != null)
                {
                    // The sprite covers the whole texture with a centred pivot, and a new sprite
                    // is built on every call.
                    newsFeedImage.sprite = Sprite.Create(feed.imageTexturePortrait, new Rect(0, 0, feed.imageTexturePortrait.width, feed.imageTexturePortrait.height), new Vector2(0.5f, 0.5f)); 
                    return;
                }
            }
            if (feed.imageTextureLandscape != null)
            {
                newsFeedImage.sprite = Sprite.Create(feed.imageTextureLandscape, new Rect(0, 0, feed.imageTextureLandscape.width, feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void Update()
    {
        // Unscaled time keeps the delay running even when Time.timeScale is 0.
        time += Time.unscaledDeltaTime;
        if (time > timeCloseButtonDelay)
        {
            buttonCloseButton.interactable = true;
            // Alpha climbs linearly from 0 at the delay to 1 after the fade time; e.g. delay 2 s,
            // fade 0.5 s, time 2.25 s gives (2.25 - 2) / 0.5 = 0.5.
            canvasGroupCloseButton.alpha = (time - timeCloseButtonDelay) / timeCloseButtonFadeIn;
            // A fade time of 0 divides a positive number by zero, which gives +Infinity. The clamp
            // turns that into 1, so the button appears at once.
            if (canvasGroupCloseButton.alpha > 1) {
                canvasGroupCloseButton.alpha = 1;
            }
        }
    }

    /// <summary>
    /// Reverses the setup done in Awake and Start: interstitial timing, banner hiding, the
    /// screen-change subscription and navigation input. Then it removes the menu.
    /// </summary>
    private void Close()
    {
        // Sleep delayed interstitial ads
        GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
        GameEngineSingleton<GameEngineNewsfeed>.Instance.OnCloseNewsfeed();
        // This will hide banner ads where non pro feeds try to show
        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(false);
        // Unsubscribing before Destroy stops the static event from calling into a destroyed
        // component.
        GameEngine.screenPropertiesChanged -= OnScreenPropertiesChanged;
        GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(true);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Waits half a second of real time, so the click sound started in OnCloseClicked can play
    /// before the object and its AudioSource are destroyed. Time.timeScale does not affect this
    /// wait.
    /// </summary>
    IEnumerator callOnCloseDelayed()
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + 0.5f)
        {
            yield return null;
        }
        Close();
    }

    public void OnCloseClicked()
    {
        audioSource.Play();
        StartCoroutine(callOnCloseDelayed());
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Close");
    }

    /// <summary>
    /// Requests the tracking URL and ignores the response. The using block disposes of the request
    /// once it completes.
    /// </summary>
    private IEnumerator OpenAnalyticsURL(string url) 
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
        }
    }

    public void OnImageClicked()
    {
        audioSource.Play();

        // The tracking request runs alongside opening the link and only when a tracking URL is
        // set.
        if (feed.linkAnalyticsUrl != null)
        {
            StartCoroutine(OpenAnalyticsURL(feed.linkAnalyticsUrl));
        }

        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Click");
        // The feed link goes through MakeAffiliateLink before it is opened outside the app.
        Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(feed.linkUrl));
    }
}
