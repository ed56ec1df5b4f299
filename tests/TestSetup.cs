using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Engine
{
    /// <summary>
    /// A fresh scene with empty data folders and no remote host (downloads fail as offline).
    /// </summary>
    public static void Start()
    {
        Environment.SetEnvironmentVariable("GAME_REMOTE_ROOT", null);
        EngineHost.Reset();
        Application.persistentDataPath = Folder();
        Application.streamingAssetsPath = Folder();
    }

    /// <summary>
    /// Runs frames until done; downloads finish on other threads, so each frame waits a little.
    /// </summary>
    public static bool Await(Func<bool> done)
    {
        return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return done(); }, 10f);
    }

    public static string Folder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string Plist(string body)
    {
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" + body + "</dict></plist>";
    }
}
