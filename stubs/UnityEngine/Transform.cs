// Stand-in for the Unity engine (UnityEngine.dll): Transform, position, rotation and scale down a parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's Transform is here: there is no SetParent, LookAt or TransformDirection,
    /// for example.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;
        [NonSerialized]
        internal Transform parentValue;
        [NonSerialized]
        internal List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // The world scale, leaving out the skew a rotated parent may give.
        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        #region Hierarchy

        // Setting the parent keeps the world position, rotation and scale, as in Unity.
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                bool wasActive = go.activeInHierarchy;
                if (parentValue != null)
                {
                    parentValue.children.Remove(this);
                }
                parentValue = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                if (!wasActive)
                {
                    go.Activate();
                }
            }
        }

        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // A child by name, or by a path of names ("Body/Muzzle").
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            // The children are copied first, so reparenting them inside a foreach still visits
            // each one; Unity walks the live list by index and can skip some.
            return children.ToArray().GetEnumerator();
        }

        #endregion

        #region Points and moves

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = (parentValue == null ? p : parentValue.InverseTransformPoint(p)) - localPositionValue;
            local = Quaternion.Inverse(localRotationValue) * local;
            return new Vector3(Divide(local.x, localScaleValue.x), Divide(local.y, localScaleValue.y), Divide(local.z, localScaleValue.z));
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                localRotationValue = localRotationValue * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles, Space.Self);
        }

        private static float Divide(float a, float b)
        {
            return Math.Abs(b) < 1e-12f ? 0 : a / b;
        }

        #endregion
    }

    public enum Space
    {
        World,
        Self
    }
}
