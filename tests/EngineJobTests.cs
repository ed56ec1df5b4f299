/*
 * xUnit tests that each drive one part of the game's engine layer through its own singletons and
 * components, starting from Engine.Start. Time moves only when a test calls EngineHost.Frame or
 * EngineHost.Run, so every timing below is checked against simulated seconds, not the wall clock.
 * EngineHost.Reset is used as a restart: whatever a test reads after it has come back from saved
 * storage. Singletons, static events and the GAME_REMOTE_ROOT environment variable are shared by
 * the whole process, so the tests remove their handlers and clear the variable in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// One test per job of the engine layer, each through the game's own code.
public class EngineJobTests
{
    [Fact]
    public void AudioSettingsApplyPersistSurviveResetAndMusicFades()
    {
        Engine.Start();
        GameEngineAudio audio = GameEngineSingleton<GameEngineAudio>.Instance;
        // A muted music channel must refuse to start playback, so the check right after sees
        // nothing playing.
        audio.muteMusic = true;
        audio.PlayBackgroundMusic();
        Assert.False(audio.IsBackgroundMusicPlaying());
        audio.muteAllAudio = true;
        // Saving here is what lets both mute flags come back after the reset below.
        GameEngineStorage.Instance.Save();

        // A fresh GameEngineAudio is fetched after the reset; it must read the saved flags, and
        // muting all audio shows up as a listener volume of 0.
        EngineHost.Reset();
        audio = GameEngineSingleton<GameEngineAudio>.Instance;
        Assert.True(audio.muteAllAudio && audio.muteMusic);
        Assert.Equal(0f, AudioListener.volume);
        GameEngineStorage.Instance.ResetStorage();
        // The false defaults make these checks meaningful: true can only come from the mute flags
        // being written into the new storage after ResetStorage.
        Assert.True(GameEngineStorage.Instance.plist.getBool("MuteAllAudio", false));
        Assert.True(GameEngineStorage.Instance.plist.getBool("MuteMusic", false));

        audio.muteAllAudio = false;
        audio.muteMusic = false;
        // Unmuting both brings the listener back to full volume.
        Assert.Equal(1f, AudioListener.volume);
        audio.PlayBackgroundMusic();
        Assert.True(audio.IsBackgroundMusicPlaying());
        audio.SetBackGroundMusicVolume(0.5f, 2f);
        EngineHost.Run(1f);
        // A two-second fade to 0.5; at 1 s a straight fade from 1 stands at 1 + (0.5 - 1) * 0.5 =
        // 0.75, checked to two places because time advances in whole frames.
        Assert.Equal(0.75f, audio.audioSourceBackground.volume, 2);
        EngineHost.Run(1.05f);
        // After 2.05 s in all the fade has ended, with the extra 0.05 s covering the last partial
        // frame, so the value must be exactly 0.5.
        Assert.Equal(0.5f, audio.audioSourceBackground.volume);
        audio.StopBackgroundMusic();
        Assert.False(audio.IsBackgroundMusicPlaying());

        GameObject listenerObject = new GameObject("Listener");
        AudioListener listener = listenerObject.AddComponent<AudioListener>();
        listenerObject.AddComponent<GameEngineAudioSetAudioListener>();
        // Adding GameEngineAudioSetAudioListener next to a listener is expected to hand that
        // listener to the audio singleton.
        Assert.Same(listener, audio.audioListener);
        // Click(true) plays at once through AudioSource.clipsPlayedAtPoint, while Click() only
        // queues the sound on the UI source, which plays it on the next frame.
        audio.Click(true);
        Assert.Equal(new[] { audio.clickSound }, AudioSource.clipsPlayedAtPoint);
        audio.Click();
        Assert.Empty(audio.audioSourceUI.playedClips);
        EngineHost.Frame();
        Assert.Equal(new[] { audio.clickSound }, audio.audioSourceUI.playedClips);
    }

    /// <summary>
    /// With Android as the platform, the config is expected to load from appconfig.txt in
    /// streamingAssetsPath; the file holds one value nested in an Ads dict.
    /// </summary>
    [Fact]
    public void AppConfigOnAndroidLoadsBundledFileAtMostHourly()
    {
        Engine.Start();
        Application.platform = RuntimePlatform.Android;
        string file = Path.Combine(Application.streamingAssetsPath, "appconfig.txt");
        File.WriteAllText(file, Engine.Plist("<key>Ads</key><dict><key>AskBecomeAProDialogSkips</key><integer>3</integer></dict>"));
        // Counts appConfigDownloadedEvent firings; the event is static, so the finally block
        // removes the handler before other tests run.
        int heard = 0;
        GameEngineAppConfig.AppConfigDownloadedDelegate handler = () => heard++;
        GameEngineAppConfig.appConfigDownloadedEvent += handler;
        try
        {
            GameEngineAppConfig config = GameEngineSingleton<GameEngineAppConfig>.Instance;
            Assert.True(Engine.Await(() => !config.isDownloading));
            // The slash path reaches into the Ads dict, and getting 3 rather than the default 5
            // proves the file was read.
            Assert.Equal(3, config.appConfig.getInt("Ads/AskBecomeAProDialogSkips", 5));
            Assert.Equal(1, heard);
            Assert.True(File.Exists(GameEngineStorage.GetAbsoluteStoragePath(GameEngineStorage.storageFileName)));
            Assert.Contains(Debug.logMessages, m => m.Contains("Appconfig Success"));

            // A second check within the hour starts nothing.
            config.CheckForDownload("Again");
            Assert.False(config.isDownloading);

            // Moving the last load two hours back lets the next check run, and deleting the file
            // makes it fail: the earlier value 3 stays, the event does not fire again and a
            // failure is logged.
            GameEngineStorage.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now.AddHours(-2));
            File.Delete(file);
            config.CheckForDownload("Later");
            Assert.True(Engine.Await(() => !config.isDownloading));
            Assert.Equal(3, config.appConfig.getInt("Ads/AskBecomeAProDialogSkips", 5));
            Assert.Equal(1, heard);
            Assert.Contains(Debug.logMessages, m => m.Contains("Appconfig Failed"));
        }
        finally
        {
            GameEngineAppConfig.appConfigDownloadedEvent -= handler;
        }
    }

    /// <summary>
    /// Counts ApplyPatch calls; the method is private, so only a call by name can reach it.
    /// </summary>
    class PatchReceiver : MonoBehaviour
    {
        public int patches;
        void ApplyPatch() { patches++; }
    }

    [Fact]
    public void PatchLoadsItsCacheAndDownloadsFromTheRemoteHost()
    {
        Engine.Start();
        // A cached patch at Version 1 is written first, encrypted with that key, so the singleton
        // must start from the cache before any download.
        string cache = GameEngineStorage.GetAbsoluteStoragePath("patch_v1.plist");
        GameEnginePropertyList cached = new GameEnginePropertyList();
        cached.setInt("Version", 1);
        cached.SaveToFile(cache, "PATCH_CACHE_ENCRYPTION_KEY");
        string remote = Engine.Folder();
        // WWW maps a non-local host to <root>/<host>/<path>, so once GAME_REMOTE_ROOT points at
        // this folder it answers requests for the bucket's S3 host name.
        string bucket = Path.Combine(remote, GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com");
        Directory.CreateDirectory(bucket);
        File.WriteAllText(Path.Combine(bucket, "patch_v1.plist"), Engine.Plist("<key>Version</key><integer>2</integer>"));
        Environment.SetEnvironmentVariable("GAME_REMOTE_ROOT", remote);
        PatchReceiver receiver = new GameObject("Receiver").AddComponent<PatchReceiver>();
        int heard = 0;
        GameEnginePatch.PatchDownloadedDelegate handler = () => heard++;
        GameEnginePatch.patchDownloadedDelegate += handler;
        try
        {
            GameEnginePatch patch = GameEngineSingleton<GameEnginePatch>.Instance;
            Assert.Equal(1, patch.plist.getInt("Version", 0));
            Assert.True(Engine.Await(() => !patch.isDownloading));
            // After the download, Version 2 replaces the cached value, the receiver is patched
            // once and the static event fires once.
            Assert.True(patch.hasDownloaded);
            Assert.Equal(2, patch.plist.getInt("Version", 0));
            Assert.Equal(1, receiver.patches);
            Assert.Equal(1, heard);

            // With the variable unset every remote request fails as offline; after the reset the
            // cache must already hold Version 2, while hasDownloaded stays false.
            Environment.SetEnvironmentVariable("GAME_REMOTE_ROOT", null);
            EngineHost.Reset();
            patch = GameEngineSingleton<GameEnginePatch>.Instance;
            Assert.True(Engine.Await(() => !patch.isDownloading));
            Assert.False(patch.hasDownloaded);
            Assert.Equal(2, patch.plist.getInt("Version", 0));
        }
        finally
        {
            GameEnginePatch.patchDownloadedDelegate -= handler;
            // The variable is process-wide, so it is cleared even when an assertion fails.
            Environment.SetEnvironmentVariable("GAME_REMOTE_ROOT", null);
        }
    }

    [Fact]
    public void StorageKeepsValuesEncryptsWithKeyAndHandsListsOnReset()
    {
        Engine.Start();
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;
        DateTime when = new DateTime(2020, 5, 6, 7, 8, 9);
        plist.setInt("Season/Round/Played", 4);
        // addInt adds to the stored 4, giving the 5 read back after the reset; slashes in a key
        // address nested dicts, as with the app config's Ads path.
        plist.addInt("Season/Round/Played", 1);
        plist.setBool("Seen", true);
        plist.setFloat("Volume", 0.25f);
        plist.setString("Name", "A B");
        plist.setDate("When", when);
        GameEngineStorage.Instance.Save();

        EngineHost.Reset();
        GameEnginePropertyList old = GameEngineStorage.Instance.plist;
        Assert.Equal(5, old.getInt("Season/Round/Played", 0));
        Assert.True(old.getBool("Seen", false));
        Assert.Equal(0.25f, old.getFloat("Volume", 0));
        Assert.Equal("A B", old.getString("Name", null));
        // DateTime equality is exact, so the saved date must keep every field down to the second.
        Assert.Equal(when, old.getDate("When", DateTime.MinValue));

        string file = Path.Combine(Engine.Folder(), "secret.plist");
        old.SaveToFile(file, "key one");
        // The plain key name must not appear in the saved text, and a wrong or null key must make
        // LoadFromFile return false.
        Assert.DoesNotContain("Season", File.ReadAllText(file));
        Assert.False(new GameEnginePropertyList().LoadFromFile(file, "key two"));
        Assert.False(new GameEnginePropertyList().LoadFromFile(file, null));
        GameEnginePropertyList loaded = new GameEnginePropertyList();
        Assert.True(loaded.LoadFromFile(file, "key one"));
        Assert.Equal(5, loaded.getInt("Season/Round/Played", 0));

        GameEnginePropertyList handedNew = null, handedOld = null;
        // ResetStorage hands listeners the new list and the old one; the old one is the list
        // loaded after the reset, and the new one starts empty, so the counter reads its default
        // 0.
        GameEngineStorage.ResetStorageDelegate handler = (n, o) => { handedNew = n; handedOld = o; };
        GameEngineStorage.onResetStorage += handler;
        GameEngineStorage.Instance.ResetStorage();
        GameEngineStorage.onResetStorage -= handler;
        Assert.Same(old, handedOld);
        Assert.Same(GameEngineStorage.Instance.plist, handedNew);
        Assert.Equal(0, handedNew.getInt("Season/Round/Played", 0));
    }

    /// <summary>
    /// Creates a named child of parent and puts a T on it, so each part gets its own object in the
    /// hierarchy.
    /// </summary>
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent.transform);
        return part.AddComponent<T>();
    }

    /// <summary>
    /// The CanvasGroup and the Button share one child; the group is passed out so the caller can
    /// set the menu's matching field.
    /// </summary>
    static Button CloseButton(GameObject parent, string name, out CanvasGroup group)
    {
        group = Part<CanvasGroup>(parent, name);
        return group.gameObject.AddComponent<Button>();
    }

    [Fact]
    public async Task NewsfeedScreenFadesInItsCloseButtonAndClosesAfterHalfASecond()
    {
        Engine.Start();
        GameEngineSingleton<GameEngine>.Initialize();
        EventSystem events = new GameObject("EventSystem").AddComponent<EventSystem>();
        // The timings below show the delay and fade are in milliseconds: the close button works
        // only after 1 s, then fades in over 0.5 s, on the right side.
        GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.LoadFromString(Engine.Plist("<key>Newsfeed</key><dict><key>CloseButtonDelay</key><integer>1000</integer><key>CloseButtonFade</key><integer>500</integer><key>CloseButtonPosition</key><string>right</string></dict>"));
        HttpListener http = new HttpListener();
        // Binding port 0 lets the operating system pick a free port, which is read and released
        // for HttpListener; a loopback URL also makes WWW fetch it directly.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string server = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        http.Prefixes.Add(server);
        http.Start();
        try
        {
            GameEngineNewsfeedFeed feed = ScriptableObject.CreateInstance<GameEngineNewsfeedFeed>();
            feed.name = "Campaign";
            feed.imageTexturePortrait = new Texture2D(10, 20);
            feed.imageTextureLandscape = new Texture2D(20, 10);
            // A .invalid host never resolves; OpenURL only records the link here.
            feed.linkUrl = "https://example.invalid/game";
            feed.linkAnalyticsUrl = server + "ping";
            GameObject root = new GameObject("Newsfeed");
            // The object stays inactive while its fields are wired, so the menu sees them all set
            // when it is turned on.
            root.SetActive(false);
            root.AddComponent<AudioSource>();
            GameEngineNewsfeedMenu menu = root.AddComponent<GameEngineNewsfeedMenu>();
            menu.feed = feed;
            menu.newsFeedImage = Part<Image>(root, "Image");
            menu.imageHeaderLandscape = Part<Image>(root, "HeaderLandscape");
            menu.imageHeaderPortrait = Part<Image>(root, "HeaderPortrait");
            menu.buttonCloseButtonLeftLandscape = CloseButton(root, "LL", out menu.canvasGroupCloseButtonLeftLandscape);
            menu.buttonCloseButtonRightLandscape = CloseButton(root, "RL", out menu.canvasGroupCloseButtonRightLandscape);
            menu.buttonCloseButtonLeftPortrait = CloseButton(root, "LP", out menu.canvasGroupCloseButtonLeftPortrait);
            menu.buttonCloseButtonRightPortrait = CloseButton(root, "RP", out menu.canvasGroupCloseButtonRightPortrait);
            menu.canvasGroupCloseButton = menu.canvasGroupCloseButtonLeftLandscape;
            Screen.orientation = ScreenOrientation.Portrait;
            root.SetActive(true);
            Assert.False(events.sendNavigationEvents);
            // With portrait orientation and the right position, turning the menu on switches it
            // from the preset left-landscape group to the right-portrait button and header.
            Assert.Same(menu.buttonCloseButtonRightPortrait, menu.buttonCloseButton);
            Assert.True(menu.imageHeaderPortrait.gameObject.activeSelf);
            Assert.False(menu.imageHeaderLandscape.gameObject.activeSelf || menu.buttonCloseButtonRightLandscape.gameObject.activeSelf);

            // Scaled time stands still at timeScale 0, so a fade that keeps its schedule shows the
            // menu runs on unscaled time.
            Time.timeScale = 0f;
            EngineHost.Run(0.95f);
            GameEngineAds ads = GameEngineSingleton<GameEngineAds>.Instance;
            Assert.True(ads.bannerForcedHidden && ads.interstitialExpected);
            Assert.Same(feed.imageTexturePortrait, menu.newsFeedImage.sprite.texture);
            Assert.False(menu.buttonCloseButton.interactable);
            Assert.Equal(0f, menu.canvasGroupCloseButton.alpha);
            EngineHost.Run(0.3f);
            Assert.True(menu.buttonCloseButton.interactable);
            // At 1.25 s the button is 0.25 s into its 0.5 s fade, so its alpha is 0.25 / 0.5 =
            // 0.5.
            Assert.Equal(0.5f, menu.canvasGroupCloseButton.alpha, 2);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            EngineHost.Frame();
            Assert.Same(feed.imageTextureLandscape, menu.newsFeedImage.sprite.texture);

            // Listening starts before the click so the ping cannot be missed; WhenAny returns the
            // ping only if it arrives within 5 s.
            var ping = http.GetContextAsync();
            menu.OnImageClicked();
            Assert.Same(ping, await Task.WhenAny(ping, Task.Delay(5000)));
            Assert.Equal("/ping", (await ping).Request.Url.AbsolutePath);
            (await ping).Response.Close();
            Assert.Equal(new[] { feed.linkUrl }, Application.openedURLs);
            Assert.Contains(Debug.logMessages, m => m.Contains("Newsfeed Click"));

            menu.OnCloseClicked();
            // The menu closes 0.5 s after the click: it still exists at 0.45 s and is gone by 0.55
            // s, which == null reports through the engine's Object equality for destroyed objects.
            EngineHost.Run(0.45f);
            Assert.True(menu != null);
            EngineHost.Run(0.1f);
            Assert.True(menu == null);
            Assert.False(ads.bannerForcedHidden || ads.interstitialExpected);
            // Closing undoes what opening did: the ads flags are cleared, navigation events are
            // back on and the close time is recorded.
            Assert.True(events.sendNavigationEvents);
            Assert.True(GameEngineSingleton<GameEngineNewsfeed>.Instance.lastCloseTime > 0);
        }
        finally
        {
            http.Stop();
        }
    }

    [Fact]
    public void BannerAreaMakesRoomForTheBannerAndCanvasStaysOnTop()
    {
        Engine.Start();
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineAds ads = GameEngineSingleton<GameEngineAds>.Instance;
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        RectTransform area = Part<RectTransform>(canvas, "Area");
        // The area covers the bottom half of the canvas with no size offset, so only the banner
        // code moves its edges.
        area.anchorMin = Vector2.zero;
        area.anchorMax = new Vector2(1f, 0.5f);
        area.sizeDelta = Vector2.zero;
        area.gameObject.AddComponent<GameEngineBannerAffectedArea>();
        GameEngineBannerCanvas banner = Part<GameEngineBannerCanvas>(canvas, "Banner");
        ads.ShowBanner(new Rect(0, 0, 1280, 100), false);
        EngineHost.Frame();
        // After one frame, a 100-high banner shown with false raises the area's bottom edge by 50,
        // and the banner stays last among the canvas children, at index 1.
        Assert.Equal(new Vector2(0, 50), area.offsetMin);
        Assert.Equal(1, banner.transform.GetSiblingIndex());

        ads.HideBanner();
        // Hiding restores the offsets at once, without a frame; showing with true moves the top
        // edge down instead.
        Assert.Equal(Vector2.zero, area.offsetMin);
        ads.ShowBanner(new Rect(0, 0, 1280, 100), true);
        Assert.Equal(new Vector2(0, -50), area.offsetMax);
        ads.HideBanner();
        // The fields are set directly, the resolution changes and a late child is added, all
        // without a Show call: within 0.2 s the layout updates by itself, the top edge drops by
        // 100 and the banner moves back to last, after Late.
        ads.bannerShown = true;
        ads.bannerDimensions = new Rect(0, 0, 1280, 200);
        Screen.SetResolution(1280, 800, false);
        new GameObject("Late").transform.SetParent(canvas.transform);
        EngineHost.Run(0.2f);
        Assert.Equal(new Vector2(0, -100), area.offsetMax);
        Assert.Equal(2, banner.transform.GetSiblingIndex());

        UnityEngine.Object.Destroy(area.gameObject);
        EngineHost.Frame();
        // Once Area is destroyed a hide no longer touches it, so its old offset stays.
        ads.HideBanner();
        Assert.Equal(new Vector2(0, -100), area.offsetMax);
    }

    /// <summary>
    /// 1136 by 640 at 60 degrees is the design: keeping the same horizontal view at 1024 by 768
    /// gives 2 * atan(tan 30 * (1136/640) / (1024/768)) = 2 * atan(0.7686), about 75.09 degrees.
    /// </summary>
    [Fact]
    public void CameraKeepsTheDesignHorizontalFieldOfView()
    {
        Engine.Start();
        Camera first = new GameObject("First").AddComponent<Camera>();
        Camera second = new GameObject("Second").AddComponent<Camera>();
        GameEngineCamera engineCamera = GameEngineSingleton<GameEngineCamera>.Instance;
        Screen.SetResolution(1024, 768, false);
        engineCamera.UpdateCameraFOV_VerticalMinus(first);
        Assert.Equal(75.09f, first.fieldOfView, 1);
        // Given one camera, only that camera changes; with no argument every camera is updated.
        Assert.NotEqual(first.fieldOfView, second.fieldOfView);
        Screen.SetResolution(1136, 640, false);
        engineCamera.UpdateCameraFOV_VerticalMinus();
        Assert.Equal(60f, first.fieldOfView, 3);
        Assert.Equal(60f, second.fieldOfView, 3);
    }

    /// <summary>
    /// Records the forwarded calls in order.
    /// </summary>
    class DragTarget : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public string calls = "";
        public void OnBeginDrag(PointerEventData eventData) { calls += "begin "; }
        public void OnDrag(PointerEventData eventData) { calls += "drag "; }
        public void OnEndDrag(PointerEventData eventData) { calls += "end "; }
    }

    [Fact]
    public void DragIsForwardedOnlyPastTheThresholds()
    {
        Engine.Start();
        GameEngineOnDragPropagator propagator = new GameObject("Drag").AddComponent<GameEngineOnDragPropagator>();
        DragTarget target = new GameObject("Target").AddComponent<DragTarget>();
        propagator.targets = new Component[] { target };
        propagator.thresholdHorizonal = 10;
        propagator.threshold = 15;
        // The press is at the origin; at (5, 0) and at (12, 0) nothing is forwarded, even though
        // 12 is past the horizontal threshold of 10.
        PointerEventData drag = new PointerEventData(null) { pressPosition = Vector2.zero, position = new Vector2(5, 0) };
        propagator.OnBeginDrag(drag);
        propagator.OnDrag(drag);
        drag.position = new Vector2(12, 0);
        propagator.OnDrag(drag);
        Assert.Equal("", target.calls);
        // (12, 10) is about 15.6 from the press, past 15, so begin and drag are forwarded
        // together, then one more drag; only the first of the two end calls is forwarded.
        drag.position = new Vector2(12, 10);
        propagator.OnDrag(drag);
        propagator.OnDrag(drag);
        propagator.OnEndDrag(drag);
        propagator.OnEndDrag(drag);
        Assert.Equal("begin drag drag end ", target.calls);
    }

    [Fact]
    public void BuildSettingsGiveTheActiveConfigurationAndCopyFiltersTvFlags()
    {
        Engine.Start();
        GameEngineBuildConfiguration active = GameEngineBuildSettings.getPrefab().GetActiveConfiguration();
        Assert.Same(active, GameEngine.buildConfiguration);
        GameEngineBuildConfiguration from = new GameEngineBuildConfiguration { appName = "Copied", appConfigBucket = "bucket", bundleVersionCode = "7", buildDefines = "X", inAppProducts = new GameEngineInAppProductDefinition[0] };
        from.inAppSupported = from.touchSupported = from.keyboardSupported = from.leaderboardsSupported = true;
        GameEngineBuildConfiguration to = new GameEngineBuildConfiguration();
        string defines = active.buildDefines;
        Application.platform = RuntimePlatform.Android;
        // With ANDROID_TV on the active configuration and Android as the platform, Copy clears the
        // touch, keyboard and leaderboard flags; the defines are put back in finally because the
        // active configuration is shared.
        active.buildDefines = "ANDROID_TV";
        try
        {
            to.Copy(from);
        }
        finally
        {
            active.buildDefines = defines;
        }
        Assert.Equal(new[] { "Copied", "bucket", "7" }, new[] { to.appName, to.appConfigBucket, to.bundleVersionCode });
        // buildDefines and inAppProducts are not copied, and the source keeps its own flags.
        Assert.Null(to.buildDefines);
        Assert.Null(to.inAppProducts);
        Assert.True(to.inAppSupported && from.touchSupported);
        Assert.False(to.touchSupported || to.keyboardSupported || to.leaderboardsSupported);
    }

    [Fact]
    public void OwnedObjectGetsAnUprightMarkerAndRegionsParse()
    {
        Engine.Start();
        GameObject player = new GameObject("Player");
        HighlightOwnedGameObj highlight = player.AddComponent<HighlightOwnedGameObj>();
        highlight.PointerPrefab = new GameObject("Pointer");
        player.transform.position = new Vector3(1, 2, 3);
        // Adding HighlightOwnedGameObj is expected to bring a PhotonView; marking the view as ours
        // makes the next frame spawn the marker as a child named Pointer(Clone), 0.5 above the
        // player.
        player.GetComponent<PhotonView>().isMine = true;
        EngineHost.Frame();
        Transform marker = player.transform.Find("Pointer(Clone)");
        Assert.Equal(new Vector3(1, 2.5f, 3), marker.position);
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Frame();
        // The marker keeps an identity world rotation when the player turns 90 degrees, and is
        // destroyed once the view is no longer ours.
        Assert.Equal(Quaternion.identity, marker.rotation);
        player.GetComponent<PhotonView>().isMine = false;
        EngineHost.Frame();
        Assert.True(marker == null);

        // Parse ignores case and gives none for an unknown name; the private ParseFlag is reached
        // by reflection and gives 0 for an unknown name.
        Assert.Equal(CloudRegionCode.eu, Region.Parse("EU"));
        Assert.Equal(CloudRegionCode.none, Region.Parse("mars"));
        MethodInfo parseFlag = typeof(Region).GetMethod("ParseFlag", BindingFlags.Static | BindingFlags.NonPublic);
        Assert.Equal(CloudRegionFlag.us, parseFlag.Invoke(null, new object[] { "Us" }));
        Assert.Equal((CloudRegionFlag)0, parseFlag.Invoke(null, new object[] { "mars" }));
        // ToString gives the quoted code, the ping in ms and the host, each pair separated by a
        // space and a tab.
        Assert.Equal("'jp' \t42ms \thost:5055", new Region { Code = CloudRegionCode.jp, Ping = 42, HostAndPort = "host:5055" }.ToString());
    }

    [Fact]
    public void RecorderWrapsNormalisesAndPlaysBackWithSoundAndPhysics()
    {
        Engine.Start();
        Recorder recorder = new GameObject("Recorder").AddComponent<Recorder>();
        GameObject ball = new GameObject("Ball");
        Rigidbody body = ball.AddComponent<Rigidbody>();
        recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.SavePhysics);
        AudioClip bounce = AudioClip.Create("bounce", 4410, 1, 44100, false);
        // The loop records ten more frames than the buffer holds, with x equal to the frame index
        // and a bounce at every hundredth frame, so the first 10 frames and the bounce at frame 0
        // are overwritten.
        for (int i = 0; i < Defs.recordFrames + 10; i++)
        {
            ball.transform.position = new Vector3(i, 0, 0);
            if (i % 100 == 0)
            {
                recorder.RecordAudioClip(bounce, 0.5f);
            }
            recorder.Record(i * 0.1f, 0.1f);
            recorder.RecordNextFrame();
        }
        Assert.Equal(Defs.recordFrames, recorder.RecordSize());
        ball.transform.position = new Vector3(-1, 0, 0);
        body.velocity = new Vector3(0, 5, 0);
        // SaveObjects keeps the current position of -1 and the velocity, which RestoreObjects puts
        // back at the end.
        recorder.SaveObjects();

        recorder.PlaybackNormalize();
        recorder.PlaybackRewind();
        // After normalising, playback starts at the oldest kept frame, recorded at i = 10 with
        // time 10 * 0.1 = 1.
        Assert.Equal(10f, ball.transform.position.x);
        Assert.Equal(1f, recorder.PlaybackGameTime(), 3);
        // Seek(89) lands on i = 99; the next frame is i = 100, where the recorded bounce plays at
        // volume 0.5, and PlaybackNext returns false there, unlike at the last frame.
        recorder.PlaybackSeek(89);
        Assert.False(recorder.PlaybackNext(true));
        Assert.Equal(100f, ball.transform.position.x);
        AudioSource sound = recorder.audioSources.Single();
        Assert.Equal(new[] { bounce }, sound.playedClips);
        Assert.Equal(0.5f, sound.volume);
        recorder.PlaybackPrev();
        Assert.Equal(99f, ball.transform.position.x);
        float delay;
        Assert.False(recorder.PlaybackGetDelayOfFrame(out delay));
        Assert.Equal(0.1f, delay);
        // A seek past the end stops at the last frame, i = recordFrames + 9, and PlaybackNext then
        // returns true.
        recorder.PlaybackSeek(Defs.recordFrames * 2);
        Assert.Equal(Defs.recordFrames + 9f, ball.transform.position.x);
        Assert.True(recorder.PlaybackNext(true));

        body.velocity = Vector3.zero;
        recorder.RestoreObjects();
        Assert.Equal(-1f, ball.transform.position.x);
        Assert.Equal(new Vector3(0, 5, 0), body.velocity);
    }
}
