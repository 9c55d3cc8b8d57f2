// Stand-in for the Unity engine (UnityEngine.dll): Time, advanced by Host.Frame one frame of Host.FrameTime at a time.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance()
        {
            deltaTime = Host.FrameTime * timeScale;
            time += deltaTime;
            // Advances by the fixed frame time, not by the wall clock as in Unity.
            realtimeSinceStartup += Host.FrameTime;
            frameCount++;
        }
    }
}
