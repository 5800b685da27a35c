// Stand-in for Unity's Transform: hierarchy, positions (rotation stored, not applied), blank-world Find/GetChild.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity throws for any index at or past childCount; on a scene object this stub instead adds
    /// blank children, each named Child plus its index, up to the one asked for, and throws only
    /// for negative indexes or on objects outside the scene.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 localScl = Vector3.one;
        Vector3 euler;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(Repeat360(euler.x), Repeat360(euler.y), Repeat360(euler.z)); }
            set { euler = value; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.FromEuler(euler); }
            set { euler = value.ToEuler(); }
        }

        internal Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return localScl;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPos;
                Vector3 s = parentTransform.lossyScale;
                return parentTransform.position + new Vector3(s.x * localPos.x, s.y * localPos.y, s.z * localPos.z);
            }
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                localPos = new Vector3(Divide(d.x, s.x), Divide(d.y, s.y), Divide(d.z, s.z));
            }
        }

        // Setting the parent keeps the world position, as Unity does by default.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                SetParentRaw(value);
                position = world;
                EngineHost.SyncTree(gameObject);
            }
        }

        public int childCount { get { return children.Count; } }

        // On a scene object, missing objects along the path are created blank.
        public Transform Find(string n) { return World.Find(this, n, gameObject.scene); }

        public Transform GetChild(int index)
        {
            if (index < 0 || (index >= children.Count && !gameObject.scene))
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            while (children.Count <= index)
                World.NewChild(this, "Child" + children.Count);
            return children[index];
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // The angles are just added to the stored Euler values, whereas Unity composes the
            // rotation as a quaternion in local space.
            euler = euler + new Vector3(xAngle, yAngle, zAngle);
        }

        public void Translate(float x, float y, float z)
        {
            position = position + new Vector3(x, y, z);
        }

        internal void SetParentRaw(Transform p)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        internal void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localScl = from.localScl;
            euler = from.euler;
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        static float Repeat360(float a) { return ((a % 360f) + 360f) % 360f; }
    }
}
