// Stand-in for Unity's engine: Transform and RectTransform (hierarchy, positions; rotation kept simply).
// World position = parent's world position + parent's lossy scale * localPosition (rotation ignored).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;
        internal Vector3 _localEulerAngles;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localEulerAngles; } set { _localEulerAngles = value; } }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(_localEulerAngles); }
            set { _localEulerAngles = value.eulerAngles; }
        }

        public Vector3 position
        {
            // Rotation is ignored in this stub, whereas Unity rotates localPosition by the
            // parent's rotation before adding the parent's position.
            get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
            set { _localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale, _localPosition); }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            // Throws ArgumentOutOfRangeException in this stub, whereas Unity throws a
            // UnityException with this message.
            if (index < 0 || index >= _children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return _children[index];
        }

        /// <summary>The child with that name; a path "a/b" goes down level by level.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in t._children)
                    if (child._go._name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (_destroyed || _parent == parent) return;
            for (var p = parent; p != null; p = p._parent)
                if (p == this)
                {
                    Debug.LogError("SetParent: a transform cannot become a child of itself or of its descendants");
                    return;
                }
            Link(parent, worldPositionStays);
            World.RefreshTree(_go);
        }

        /// <summary>Re-parents without sending any message.</summary>
        internal void Link(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                _localScale = parent == null ? scale : Divide(scale, parent.lossyScale, _localScale);
            }
        }

        static Vector3 Divide(Vector3 v, Vector3 by, Vector3 fallback)
        {
            return new Vector3(by.x != 0f ? v.x / by.x : fallback.x, by.y != 0f ? v.y / by.y : fallback.y, by.z != 0f ? v.z / by.z : fallback.z);
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            var t = (Transform)src;
            _localPosition = t._localPosition;
            _localScale = t._localScale;
            _localEulerAngles = t._localEulerAngles;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are plain stored values in this stub, not tied to localPosition or to anchors as
        /// Unity's RectTransform keeps them.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            if (src is RectTransform r)
            {
                anchoredPosition = r.anchoredPosition;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
