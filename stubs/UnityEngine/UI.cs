// Stand-in for the Unity engine, not the engine itself: UI components, the event system's screen
// raycast, animation state kept for the host to show, lights, and the analytics service (which only logs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer, StopAll }

    public enum AnimationPlayMode { Mix }

    /// <summary>No clips exist: Play keeps the name of the clip asked for.</summary>
    public class Animation : Behaviour
    {
        public string playing;
        public bool Play() { return Play("default"); }
        public bool Play(string animation) { playing = animation; return true; }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public bool Play(string animation, AnimationPlayMode mode) { return Play(animation); }
        public void Stop(string name) { if (playing == name) playing = null; }
    }

    /// <summary>Keeps the parameters that were set; a trigger stays set.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public class CanvasRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public void SetColor(Color color) { this.color = color; }
    }

    public class Light : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
    }

    /// <summary>Lays its active children out left to right in cells from its own left edge, and widens itself to hold them.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);

        List<Transform> Cells() { return transform.children.Where(t => t.gameObject.activeSelf).ToList(); }

        internal Rect Cell(RectTransform child, Rect own) { return new Rect(own.x + Cells().IndexOf(child) * cellSize.x, own.y, cellSize.x, cellSize.y); }

        internal float Width(float width) { return System.Math.Max(width, Cells().Count * cellSize.x); }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        float position;

        /// <summary>p puts the content's left edge at viewport x − p × (content width − viewport width).</summary>
        public float horizontalNormalizedPosition
        {
            get { return position; }
            set
            {
                position = value;
                Rect view = viewport.rect;
                var parent = content.parent as RectTransform;
                content.offset.x = view.x - value * (content.rect.width - view.width) - (parent == null ? 0 : parent.rect.x);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

        /// <summary>Every active UI object whose rectangle holds the pointer, the top-most (drawn last) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var drawn = new List<GameObject>();
            void Draw(GameObject go)
            {
                if (!go.activeSelf) return;
                if (go.transform is RectTransform rt && rt.rect.Contains(eventData.position)) drawn.Add(go);
                foreach (var child in go.transform.children) Draw(child.gameObject);
            }
            foreach (var go in EngineHost.objects.Where(go => go.transform.parent == null && !go.destroying)) Draw(go);
            drawn.Reverse();
            raycastResults.AddRange(drawn.Select(go => new RaycastResult { gameObject = go }));
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Stand-in for the analytics service: the event goes to the log.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
