// Stand-in for the Unity engine (UnityEngine.dll): GameObject, its components, activation and lookup by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        // Objects made while Resources builds a prefab stay out of the scene.
        internal static bool buildingPrefab;
        internal bool isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            isPrefab = buildingPrefab;
            if (!isPrefab)
            {
                Host.objects.Add(this);
            }
            Attach(new Transform());
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// Any tag string is accepted here, unlike Unity, which throws for a tag not defined in the
        /// project; layer likewise takes any value, where Unity allows only 0 to 31.
        /// </summary>
        public string tag { get; set; }
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }

        #region Activation

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy { get { return IsActiveInTree && !isPrefab; } }

        // Active up the parents, a prefab's objects too.
        private bool IsActiveInTree
        {
            get
            {
                Transform parent = transform.parent;
                return activeSelfValue && !destroyed && (parent == null || parent.gameObject.IsActiveInTree);
            }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            if (!value)
            {
                Deactivate();
            }
            activeSelfValue = value;
            if (value)
            {
                Activate();
            }
        }

        // Awake (once) and OnEnable for the scripts of this tree that are now active.
        internal void Activate()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour script = component as MonoBehaviour;
                if (script != null)
                {
                    script.Wake();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Activate();
            }
        }

        // OnDisable and the end of coroutines for the scripts of this tree that were active.
        private void Deactivate()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Deactivate();
            }
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour script = component as MonoBehaviour;
                if (script != null)
                {
                    script.StopAllCoroutines();
                    if (script.awoken && script.enabled)
                    {
                        Host.Send(script, "OnDisable");
                    }
                }
            }
        }

        #endregion

        #region Components

        internal Component Attach(Component component)
        {
            component.go = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types)
                {
                    if (GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            if (component is MonoBehaviour && activeInHierarchy)
            {
                ((MonoBehaviour)component).Wake();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] found = GetComponentsInChildren(type, false);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectComponents(type, includeInactive, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), false), c => (T)c);
        }

        private void CollectComponents(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !IsActiveInTree)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectComponents(type, includeInactive, found);
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Host.objects.Find(o => o.activeInHierarchy && o.transform.parent == null && o.name == path[0]);
                Transform found = root == null ? null : root.transform.Find(path[1]);
                return found == null ? null : found.gameObject;
            }
            return Host.objects.Find(o => o.activeInHierarchy && o.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.objects.FindAll(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Host.objects.Find(o => o.activeInHierarchy && o.tag == tag);
        }

        #endregion

        #region Destroy

        internal void DestroyTree()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            bool wasActive = activeInHierarchy;
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour script = component as MonoBehaviour;
                if (script != null)
                {
                    script.StopAllCoroutines();
                    if (script.awoken && script.enabled && wasActive)
                    {
                        Host.Send(script, "OnDisable");
                    }
                    if (script.awoken)
                    {
                        Host.Send(script, "OnDestroy");
                    }
                }
                component.destroyed = true;
            }
            Transform parent = transform.parent;
            if (parent != null)
            {
                parent.children.Remove(transform);
            }
            destroyed = true;
            Host.objects.Remove(this);
        }

        #endregion
    }
}
