// Stand-in for the Unity engine (part): UnityEvent, Canvas and the UI components (UnityEngine.UI).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners run in the order added; a listener added during Invoke takes effect next time.
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    /// <summary>
    /// This stub has seven members where Unity has nine, so the numbers behind the names differ
    /// from Unity's: MiddleCenter is 3 here but 4 in Unity.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleCenter, MiddleRight, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
    }

    public class Text : Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        // The text's mesh: a quad per character (the '\n' too), each a cell fontSize wide laid left to right,
        // a line fontSize lower per '\n'; then each mesh effect on the object changes it.
        public VertexHelper BuildMesh()
        {
            var vh = new VertexHelper();
            float x = 0, y = 0, s = fontSize;
            foreach (char ch in text ?? "")
            {
                int i = vh.currentVertCount;
                vh.AddVert(new Vector3(x, y));
                vh.AddVert(new Vector3(x + s, y));
                vh.AddVert(new Vector3(x + s, y - s));
                vh.AddVert(new Vector3(x, y - s));
                vh.AddTriangle(i, i + 1, i + 2);
                vh.AddTriangle(i + 2, i + 3, i);
                if (ch == '\n') { x = 0; y -= s; } else x += s;
            }
            foreach (var e in GetComponents<BaseMeshEffect>()) e.ModifyMesh(vh);
            return vh;
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void AddVert(Vector3 position) => verts.Add(new UIVertex { position = position });
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
        // The triangle list as a stream: each index's vertex in turn (6 a quad).
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        string value = "";
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
        public string text { get => value; set => this.value = value ?? ""; }
    }
}
