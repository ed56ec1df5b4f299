// Stand-in for the Unity engine: UnityEngine.QualitySettings (one quality level, 0; nothing is drawn).
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        public static int GetQualityLevel() { return 0; }
    }
}
