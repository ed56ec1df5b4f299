/*
 * Checks the engine layer's basic rules and error paths. It covers singletons that are found in
 * the scene, built from prefabs or rebuilt after being destroyed; property-list loads that fail
 * without touching stored values; clamped value scaling and percent-based random bools; per-player
 * input and controller loss; platform-dependent app-config file names; and screen-change events.
 * Each test calls Engine.Start first. Tests that subscribe to static events, or change static
 * build settings, undo that in a finally block so the next test sees the engine unchanged.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and error paths that the engine layer's jobs rest on.
public class EngineRuleTests
{
    [Fact]
    public void SingletonFindsTheSceneInstanceBuildsPrefabsAndReplacesDestroyedOnes()
    {
        Engine.Start();
        // The component is added before Instance is read, so the singleton must return this scene
        // object rather than create a second one.
        GameEngineQuality placed = new GameObject("Quality").AddComponent<GameEngineQuality>();
        Assert.Same(placed, GameEngineSingleton<GameEngineQuality>.Instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameEngineQuality>());

        // No GameEngineAudio exists yet, so Instance builds one from its prefab, with the
        // background source as a child and the click clip already set.
        GameEngineAudio audio = GameEngineSingleton<GameEngineAudio>.Instance;
        Assert.Same(audio.transform, audio.audioSourceBackground.transform.parent);
        Assert.Equal("click", audio.clickSound.name);

        // Unity's Destroy only takes effect at the end of the frame, so a frame runs before
        // Instance is read again.
        UnityEngine.Object.Destroy(audio.gameObject);
        EngineHost.Frame();
        GameEngineAudio next = GameEngineSingleton<GameEngineAudio>.Instance;
        // The next read must build a fresh object and not hand back the destroyed reference.
        Assert.True(next != null && next != audio);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameEngineAudio>());
    }

    [Fact]
    public void PropertyListErrorsLeaveTheListAndReadsFallBackToDefaults()
    {
        Engine.Start();
        GameEnginePropertyList plist = new GameEnginePropertyList();
        plist.setInt("Count", 2);
        plist.setString("Name", "text");
        // Each failed load (bad markup, null arguments, a missing file) must return false and keep
        // the two values already set.
        Assert.False(plist.LoadFromString("<html>not a plist</html>"));
        Assert.False(plist.LoadFromFile(null, null));
        Assert.False(plist.LoadFromFile(Path.Combine(Engine.Folder(), "missing.plist"), "key"));
        Assert.Equal(2, plist.getInt("Count", 0));
        // Reading "Name" as an int falls back to the default because the stored value is a string.
        Assert.Equal(7, plist.getInt("Name", 7));
        // A path through a non-dictionary value, and a path through a missing key, both give the
        // default.
        Assert.Equal(7, plist.getInt("Count/Deeper", 7));
        Assert.Equal(7, plist.getInt("Missing/Deeper", 7));
        Assert.Null(GameEngineStorage.GetAbsoluteExistingStoragePath("missing.plist"));

        // The storage file is corrupted before the storage singleton is first read, so that first
        // load must survive bad content.
        File.WriteAllText(GameEngineStorage.GetAbsoluteStoragePath(GameEngineStorage.storageFileName), "broken");
        Assert.Equal(0, GameEngineStorage.Instance.plist.getInt("Count", 0));
        // With nothing readable in storage, the install type falls back to FREE.
        Assert.Equal(GameEngineStorage.InstallType.FREE, GameEngineStorage.Instance.appFirstInstallType);
    }

    [Fact]
    public void CrowdVolumeScaleIsClampedAndRandomBoolFollowsItsPercent()
    {
        Engine.Start();
        // Source range 7..25 maps inverted onto 0.75..0.2. The value 3 clamps to 7, which gives
        // 0.75.
        Assert.Equal(0.75f, GameEngineMath.ScaleValueInvertedWithSourceClamped(3, 7, 25, 0.75f, 0.2f));
        // For 16, (16-7)/(25-7) = 0.5, and 0.75 - 0.5*(0.75-0.2) = 0.475.
        Assert.Equal(0.475f, GameEngineMath.ScaleValueInvertedWithSourceClamped(16, 7, 25, 0.75f, 0.2f), 4);
        Assert.Equal(0.2f, GameEngineMath.ScaleValueInvertedWithSourceClamped(25, 7, 25, 0.75f, 0.2f), 4);
        // 40 clamps to 25, the far end, so the result is 0.2.
        Assert.Equal(0.2f, GameEngineMath.ScaleValueInvertedWithSourceClamped(40, 7, 25, 0.75f, 0.2f), 4);

        // At 20 percent, 2000 draws should give about 400 trues. The range 320..480 allows ±20
        // percent for chance.
        bool[] twenty = Enumerable.Range(0, 2000).Select(i => GameEngineMath.GetRandomBool(20)).ToArray();
        Assert.InRange(twenty.Count(b => b), 320, 480);
        // 0 percent must never give true, and 100 percent must always give true.
        Assert.DoesNotContain(Enumerable.Range(0, 200), i => GameEngineMath.GetRandomBool(0));
        Assert.All(Enumerable.Range(0, 200), i => Assert.True(GameEngineMath.GetRandomBool(100)));
    }

    [Fact]
    public void InputReadsControllerSlotsAndReportsAControllerGoingAway()
    {
        Engine.Start();
        int disconnects = 0;
        GameEngineInput.ControllerDisconnectedDelegate handler = () => disconnects++;
        GameEngineInput.onControllerDisconnected += handler;
        try
        {
            // Two pads are connected so that the controller name and disconnect counting have
            // something to change.
            Input.SetJoystickNames("Pad A", "Pad B");
            GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
            Input.SetButton("Pause_P2", true);
            Input.SetAxis("Horizontal", 0.2f);
            Input.SetAxis("Horizontal_P3", -0.7f);
            EngineHost.Frame();
            // A button suffixed _P2 is seen by player index 1 and by -1, which reads any player,
            // but not by index 0.
            Assert.True(input.GetButtonDown("Pause", 1) && input.GetButtonDown("Pause", -1));
            Assert.False(input.GetButtonDown("Pause", 0));
            // Index -1 reports -0.7 from the _P3 axis. Index 0 is expected to read 0 even though
            // the unsuffixed axis is set to 0.2.
            Assert.Equal(-0.7f, input.GetAxis("Horizontal", -1));
            Assert.Equal(0f, input.GetAxis("Horizontal", 0));
            // The button is still held, so on the second frame it is no longer "down" but is still
            // "pressed".
            EngineHost.Frame();
            Assert.False(input.GetButtonDown("Pause", -1));
            Assert.True(input.GetButton("Pause", -1));
            // Pressing the unsuffixed button while _P2 is held gives a new down edge for index -1.
            Input.SetButton("Pause", true);
            EngineHost.Frame();
            Assert.True(input.GetButtonDown("Pause", -1));
            // With both pads present, the first name is reported.
            Assert.Equal("Pad A", input.GetControllerName());

            // Blanking the first pad counts as one disconnect, and the name moves on to the
            // remaining pad.
            Input.SetJoystickNames("", "Pad B");
            EngineHost.Run(0.1f);
            Assert.Equal(1, disconnects);
            Assert.Equal("Pad B", input.GetControllerName());
            Input.SetJoystickNames("Pad C", "Pad B");
            EngineHost.Frame();
            // Pad C and Pad B vanish in the same frame, yet the count rises by only one, to 2.
            // After this no controller is connected and the name is empty.
            Input.SetJoystickNames("", "");
            EngineHost.Frame();
            Assert.Equal(2, disconnects);
            Assert.False(input.IsControllerConnected());
            Assert.Equal("", input.GetControllerName());
        }
        finally
        {
            GameEngineInput.onControllerDisconnected -= handler;
        }
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon, "appconfig_v1.amazon.plist")]
    [InlineData(RuntimePlatform.OSXPlayer, GameEngineBuildConfiguration.ZendatorBuildTarget.MacOS, "appconfig_v1.macos.plist")]
    [InlineData(RuntimePlatform.LinuxPlayer, GameEngineBuildConfiguration.ZendatorBuildTarget.Windows10, "appconfig_v1.plist")]
    public void AppConfigFileFollowsThePlatform(RuntimePlatform platform, GameEngineBuildConfiguration.ZendatorBuildTarget target, string file)
    {
        Engine.Start();
        // Platform and build target together pick the config file name. The third case shows Linux
        // with Windows10 using the plain name.
        Application.platform = platform;
        GameEngineBuildConfiguration.ZendatorBuildTarget before = GameEngine.buildConfiguration.buildTarget;
        GameEngine.buildConfiguration.buildTarget = target;
        try
        {
            GameEngineAppConfig config = GameEngineSingleton<GameEngineAppConfig>.Instance;
            Assert.EndsWith(".s3.amazonaws.com/" + file, config.appConfigFile);
            // The download runs offline, so it has to end with a logged failure rather than stay
            // pending.
            Assert.True(Engine.Await(() => !config.isDownloading));
            Assert.Contains(Debug.logMessages, m => m.Contains("Appconfig Failed") && m.Contains("offline"));
        }
        finally
        {
            GameEngine.buildConfiguration.buildTarget = before;
        }
    }

    [Fact]
    public void ScreenChangeIsReportedOncePerChange()
    {
        Engine.Start();
        int changes = 0;
        GameEngine.ScreenPropertiesChangedDelegate handler = () => changes++;
        GameEngine.screenPropertiesChanged += handler;
        try
        {
            // Running frames with an unchanged screen must raise no event.
            GameEngineSingleton<GameEngine>.Initialize();
            EngineHost.Run(0.1f);
            Assert.Equal(0, changes);
            // One resolution change gives exactly one event, and a later orientation change gives
            // one more.
            Screen.SetResolution(800, 600, false);
            EngineHost.Run(0.1f);
            Assert.Equal(1, changes);
            Screen.orientation = ScreenOrientation.Portrait;
            EngineHost.Run(0.1f);
            Assert.Equal(2, changes);
        }
        finally
        {
            GameEngine.screenPropertiesChanged -= handler;
        }
    }
}
