// Stand-in for the Unity engine (UnityEngine.dll): the Host, the Unity player's part: it runs the frames, loads scenes,
// feeds input and keeps the live objects. Used by player/ and tests/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        // Builds the scene of the given name (registered by the player); called by LoadScene / Application.LoadLevel.
        public static Action<string> SceneBuilder;
        // Prefabs Resources.Load builds in code, by resource path.
        public static Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        public static Action<string> Output = Console.WriteLine;
        public static string PrefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        public static string ResourcesPath = FindResources();
        public static bool QuitRequested;
        // What the last OnGUI pass drew.
        public static List<GuiItem> GuiItems = new List<GuiItem>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static string pendingLevel;
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        private static string FindResources()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "src", "Assets", "Resources");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources");
        }

        #region Scenes and frames

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.DestroyTree();
            }
            objects.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            QuitRequested = false;
            Application.loadedLevelName = null;
            Time.Reset();
            Input.Reset();
            GUI.BeginPass();
            GUI.BeginScript();
            Physics.ResetTriggers();
            Resources.loaded.Clear();
            PlayerPrefs.Load();
        }

        // Destroys every object not kept by DontDestroyOnLoad, then has the SceneBuilder build the scene.
        public static void LoadScene(string name)
        {
            pendingLevel = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                {
                    go.DestroyTree();
                }
            }
            Physics.ResetTriggers();
            Application.loadedLevelName = name;
            if (SceneBuilder != null)
            {
                SceneBuilder(name);
            }
        }

        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            for (bool more = true; more; )
            {
                more = false;
                foreach (MonoBehaviour script in Scripts())
                {
                    if (!script.started && IsRunning(script))
                    {
                        script.started = more = true;
                        Send(script, "Start");
                    }
                }
            }
            SendToStarted("Update");
            foreach (MonoBehaviour script in Scripts())
            {
                if (!script.destroyed && script.gameObject.activeInHierarchy)
                {
                    script.StepCoroutines();
                }
            }
            // Physics steps no longer than a frame at normal speed (as Unity's fixed steps, whatever the time scale).
            int steps = (int)Math.Ceiling(Time.deltaTime / FrameTime - 0.001f);
            // Physics runs here, after Update and the coroutines, unlike the Unity player, whose
            // fixed steps and physics come before Update in each frame.
            for (int i = 0; i < steps; i++)
            {
                Physics.Step(Time.deltaTime / steps);
            }
            SendToStarted("LateUpdate");
            GUI.BeginPass();
            // OnGUI is sent once per script per frame, unlike Unity, which calls it several times
            // a frame, once for each GUI event such as layout and repaint.
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && IsRunning(script))
                {
                    GUI.BeginScript();
                    Send(script, "OnGUI");
                }
            }
            DestroyDue();
            if (pendingLevel != null)
            {
                LoadScene(pendingLevel);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour)
                        {
                            scripts.Add((MonoBehaviour)c);
                        }
                    }
                }
            }
            return scripts;
        }

        private static bool IsRunning(MonoBehaviour script)
        {
            return script.awoken && script.enabled && !script.destroyed && script.gameObject.activeInHierarchy;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && IsRunning(script))
                {
                    Send(script, message);
                }
            }
        }

        // Destroy calls whose delay (scaled time) is over, including those made by OnDestroy on the way.
        private static void DestroyDue()
        {
            for (bool more = true; more; )
            {
                more = false;
                foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
                {
                    if (pending.Value <= Time.time)
                    {
                        pendingDestroys.Remove(pending);
                        Object.DestroyImmediate(pending.Key);
                        more = true;
                    }
                }
            }
        }

        #endregion

        #region Messages

        // Calls the script's method of that name (private ones too, with the argument if it takes one); a returned
        // IEnumerator runs as a coroutine. An exception is logged and the frame goes on, as in Unity.
        internal static object Send(MonoBehaviour target, string message, object argument = null)
        {
            object result = Call(target, message, argument);
            if (result is IEnumerator)
            {
                target.StartCoroutine((IEnumerator)result);
            }
            return result;
        }

        internal static object Call(MonoBehaviour target, string message, object argument)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        #endregion

        #region Input, in screen pixels with the origin top-left

        // A frame with the left button pressed at (x, y), then a frame with it released there.
        public static void Click(float x, float y)
        {
            Input.mouse = new Vector3(x, Screen.height - y, 0);
            Input.buttons[0] = true;
            Frame();
            Input.buttons[0] = false;
            Frame();
        }

        // Pressed at the start, ten frames moving to the end, released there.
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            Input.mouse = new Vector3(x1, Screen.height - y1, 0);
            Input.buttons[0] = true;
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                Input.mouse = new Vector3(x1 + (x2 - x1) * i / steps, Screen.height - (y1 + (y2 - y1) * i / steps), 0);
                Frame();
            }
            Input.buttons[0] = false;
            Frame();
        }

        // Two fingers about the screen's center, their distance going from `from` to `to` pixels over ten frames.
        public static void Pinch(float from, float to)
        {
            const int steps = 10;
            Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2[] previous = null;
            for (int i = 0; i <= steps + 1; i++)
            {
                float distance = from + (to - from) * Math.Min(i, steps) / steps;
                Vector2[] now = { center - new Vector2(distance / 2, 0), center + new Vector2(distance / 2, 0) };
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
                Input.touchList.Clear();
                for (int f = 0; f < 2; f++)
                {
                    Input.touchList.Add(new Touch
                    {
                        fingerId = f,
                        position = now[f],
                        deltaPosition = previous == null ? Vector2.zero : now[f] - previous[f],
                        phase = phase
                    });
                }
                previous = now;
                Frame();
            }
            Input.touchList.Clear();
        }

        // A frame in which GetKeyDown(key) is true.
        public static void Key(KeyCode key)
        {
            Input.keys.Add(key);
            Frame();
            Input.keys.Remove(key);
        }

        #endregion
    }
}
