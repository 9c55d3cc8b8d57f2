// Stand-in for the Unity engine (UnityEngine.dll): Application, Screen and Debug.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        // The Assets folder: the one holding Host.ResourcesPath.
        public static string dataPath { get { return System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Host.ResourcesPath)); } }

        // Carried out at the end of the frame, as in Unity.
        public static void LoadLevel(string name)
        {
            Host.pendingLevel = name;
        }

        // The player saves PlayerPrefs when it quits.
        public static void Quit()
        {
            Host.QuitRequested = true;
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            Host.Output("OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 800; } }
        public static float dpi { get { return 96; } }  // a desktop monitor
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogException(Exception exception) { Host.Output(exception.ToString()); }

        // Nothing is drawn: no renderer.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
