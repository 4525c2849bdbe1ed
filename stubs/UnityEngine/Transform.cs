// Stand-in for the Unity engine (part): Transform and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one, le;

        public Transform parent => _parent;
        public int childCount => children.Count;

        // Callers pass worldPositionStays false: the local position is kept.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored, while Unity, given true, changes the local position
            // so that the world position stays the same.
            if (p == _parent) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this); else Engine.Roots.Remove(go);
            _parent = p;
            if (p != null) p.children.Add(this); else if (!go.template) Engine.Roots.Add(go);
            Engine.Changed(go, was);
        }

        // A missing path is a blank placeholder, created on first lookup.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                var c = t.children.Find(x => !x.destroyed && x.name == part);
                if (c == null) { c = new GameObject(part).transform; c.SetParent(t, false); }
                t = c;
            }
            return t;
        }
        internal Transform Search(string n)
        {
            if (!gameObject.activeInHierarchy) return null;
            if (name == n) return this;
            foreach (var c in children) { var r = c.Search(n); if (r != null) return r; }
            return null;
        }

        /// <summary>
        /// Unity throws for an index at or past childCount, whereas this stub adds blank children
        /// until the index exists.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (children.Count <= index) new GameObject("Child" + children.Count).transform.SetParent(this, false);
            return children[index];
        }

        public int GetSiblingIndex() => _parent != null ? _parent.children.IndexOf(this) : Engine.Roots.IndexOf(gameObject);
        public void SetSiblingIndex(int index)
        {
            if (_parent != null) Move(_parent.children, this, index); else Move(Engine.Roots, gameObject, index);
        }
        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Mathf.Clamp(index, 0, list.Count), item);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Positions compose by plain addition (no rotation or scale of the parent).
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 position { get => _parent == null ? lp : _parent.position + lp; set => lp = _parent == null ? value : value - _parent.position; }
        public Vector3 localScale { get => ls; set => ls = value; }
        // As in Unity, read back within 0..360 whatever was set.
        public Vector3 eulerAngles { get => Wrap(_parent == null ? le : _parent.eulerAngles + le); set => le = _parent == null ? value : value - _parent.eulerAngles; }
        static Vector3 Wrap(Vector3 v) => new Vector3((v.x % 360 + 360) % 360, (v.y % 360 + 360) % 360, (v.z % 360 + 360) % 360);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 offsetMin
        {
            // anchorMin and anchorMax take no part in these offsets, unlike in Unity, where the
            // offsets are measured from the anchors' corners in the parent rect.
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
    }
}
