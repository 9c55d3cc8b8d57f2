// Stand-in for the Unity engine (UnityEngine.dll): Object, the base of every engine object: Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized]
        internal bool destroyed;
        private string nameValue = "";

        public virtual string name
        {
            get { return nameValue; }
            set { nameValue = value; }
        }

        /// <summary>
        /// The ID is the runtime hash of the reference; unlike Unity's instance IDs, two live
        /// objects can get the same value in this stub.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // A copy of an asset (Mesh, Material, ...): subclasses copy what they hold by reference.
        internal virtual Object Copy() { return (Object)MemberwiseClone(); }

        #region Instantiate

        /// <summary>
        /// In this stub a null original is not caught: it reaches original.Copy() and throws
        /// NullReferenceException, where Unity throws ArgumentException.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject go = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (go == null)
            {
                Object copy = original.Copy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = CloneHierarchy(go, position, rotation);
            return original is Component ? clone.components[go.components.IndexOf((Component)original)] : clone;
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original is Component ? ((Component)original).gameObject : original as GameObject;
            return go == null ? Instantiate(original, Vector3.zero, Quaternion.identity) : Instantiate(original, go.transform.position, go.transform.rotation);
        }

        // Copies the hierarchy, then its fields (references inside the hierarchy point to the copies), then wakes it.
        private static GameObject CloneHierarchy(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.name = original.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            root.transform.localScale = original.transform.lossyScale;
            root.Activate();
            return root;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.name);
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.activeSelfValue = original.activeSelfValue;
            clone.keepOnLoad = original.keepOnLoad;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    map[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType(), true));
                }
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentValue = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        // Engine components copy every field but the [NonSerialized] ones; scripts (and their [Serializable] classes)
        // copy the fields Unity serializes: public or [SerializeField], of a type Unity can serialize.
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = source.GetType(); type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || (!engine && (!(field.IsPublic
                        || field.IsDefined(typeof(SerializeField), true)) || !IsSerializable(field.FieldType))))
                    {
                        continue;
                    }
                    field.SetValue(target, Remap(field.GetValue(source), map, depth));
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
        }

        private static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            Object mapped;
            if (value is Object)
            {
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Remap(array.GetValue(i), map, depth), i);
                }
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map, depth));
                }
                return list;
            }
            Type type = value == null ? null : value.GetType();
            if (type != null && !type.IsPrimitive && type != typeof(string) && type.Assembly != typeof(Object).Assembly
                && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false) && depth < 7)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null)
            {
                Host.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                ((GameObject)obj).DestroyTree();
            }
            else if (obj is Component)
            {
                ((Component)obj).DestroyComponent();
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                // Called on a child, this stub marks the whole root hierarchy to be kept; Unity
                // only acts on root objects, or components on them, and logs a warning otherwise.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        #endregion

        #region Find

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Host.objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
            }
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        #endregion

        #region Null semantics: a destroyed object equals null, as in Unity

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !((object)o == null || o.destroyed);
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o) || (o == null && destroyed);
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        #endregion
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            types = new[] { requiredComponent, requiredComponent2 };
        }
    }
}
