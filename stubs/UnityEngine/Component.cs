// Stand-in for the Unity engine (UnityEngine.dll): Component, Behaviour, MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized]
        private GameObject owner;
        internal GameObject go { get { return owner; } set { owner = value; } }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Camera camera { get { return go.camera; } }
        public AudioSource audio { get { return go.audio; } }
        public GUIText guiText { get { return go.guiText; } }
        public Animation animation { get { return go.animation; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

        internal void DestroyComponent()
        {
            // Destroying a Transform does nothing here, unlike Unity, which refuses it with a
            // logged error.
            if (this is Transform)
            {
                return;
            }
            MonoBehaviour script = this as MonoBehaviour;
            if (script != null)
            {
                script.StopAllCoroutines();
                if (script.awoken && script.enabled && go.activeInHierarchy)
                {
                    Host.Send(script, "OnDisable");
                }
                if (script.awoken)
                {
                    Host.Send(script, "OnDestroy");
                }
            }
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue)
                {
                    return;
                }
                enabledValue = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null && script.awoken && go.activeInHierarchy)
                {
                    Host.Send(script, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        private List<Coroutine> coroutineList = new List<Coroutine>();
        internal List<Coroutine> coroutines { get { return coroutineList; } }

        // Awake once, then OnEnable when enabled: when the script is added to an active object or its object turns active.
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Host.Send(this, "Awake");
            }
            if (enabled && !destroyed && go.activeInHierarchy)
            {
                Host.Send(this, "OnEnable");
            }
        }

        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Host.Call(this, methodName, null) as IEnumerator;
            Coroutine coroutine = routine == null ? null : StartCoroutine(routine);
            if (coroutine != null)
            {
                coroutine.methodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.methodName == methodName)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        // Resumes the coroutines whose wait is over (called once a frame, after Update).
        internal void StepCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.IsReady())
                {
                    coroutine.Step();
                }
            }
        }

        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;
        private float resumeTime;
        private int stepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool IsReady()
        {
            if (stepFrame == Time.frameCount)
            {
                return false;
            }
            if (waitFor is WaitForSeconds)
            {
                return Time.time >= resumeTime;
            }
            if (waitFor is Coroutine)
            {
                return ((Coroutine)waitFor).done;
            }
            // Any other yield, WaitForEndOfFrame included, resumes in the next frame's coroutine
            // step after Update, unlike Unity, which resumes WaitForEndOfFrame at the end of the
            // current frame.
            return true;
        }

        internal void Step()
        {
            stepFrame = Time.frameCount;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (done)
                    {
                        return;
                    }
                    if (top.Current is IEnumerator)
                    {
                        stack.Push((IEnumerator)top.Current);
                        continue;
                    }
                    waitFor = top.Current;
                    if (waitFor is WaitForSeconds)
                    {
                        resumeTime = Time.time + ((WaitForSeconds)waitFor).seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Stop();
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }
    }
}
