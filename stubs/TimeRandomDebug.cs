// Stand-in for the Unity engine: UnityEngine.Time (simulated, 1/60 s a frame), UnityEngine.Random
// (seeded, System.Random underneath) and UnityEngine.Debug (log kept in Debug.logMessages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double s_Time;
        static double s_UnscaledTime;
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float time { get { return (float)s_Time; } }
        /// <summary>
        /// Counts simulated frame time only, unlike Unity, which follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static int frameCount { get { return s_FrameCount; } }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = (float)EngineHost.FrameTime;
            s_DeltaTime = (float)(EngineHost.FrameTime * timeScale);
            s_UnscaledTime += EngineHost.FrameTime;
            s_Time += EngineHost.FrameTime * timeScale;
        }

        internal static void ResetState()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }

    public static partial class Random
    {
        static System.Random s_Random = new System.Random(1);

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        // max is exclusive; max <= min gives min.
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

        // Both ends inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>
        /// Never reaches 1, since NextDouble excludes it, unlike Unity's value, which can return 1.
        /// </summary>
        public static float value { get { return (float)s_Random.NextDouble(); } }
    }

    public static partial class Debug
    {
        public static readonly List<string> logMessages = new List<string>();
        public static event Action<string> onLog;

        public static void Log(object message) { Write(message); }
        /// <summary>
        /// Stored like a plain message with no log type, unlike Unity, which tags warnings and
        /// errors.
        /// </summary>
        public static void LogWarning(object message) { Write(message); }
        public static void LogError(object message) { Write(message); }

        static void Write(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            logMessages.Add(text);
            if (onLog != null) onLog(text);
        }
    }
}
