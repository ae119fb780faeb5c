// Stand-in for the Unity engine, not the engine itself: objects, components and transforms as the
// game's scripts use them. The frame loop that sends their messages is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool awoken, started, destroying, destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool Gone { get { return destroyed; } }
        static bool IsNull(Object o) { return (object)o == null || o.Gone; }

        // A destroyed object equals null, as in the engine.
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.awoken = copy.started = copy.destroying = copy.destroyed = false;
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be copied here: any other original, such as a component, fails the
        /// cast and throws, where Unity copies the component's whole object and returns the
        /// matching component of the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)(Object)EngineHost.Clone((GameObject)(Object)original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)EngineHost.Clone((GameObject)(Object)original, position, rotation);
        }

        /// <summary>Carried out at the end of the frame; no messages reach the object meanwhile.</summary>
        public static void Destroy(Object obj) { EngineHost.Destroy(obj); }

        public static T FindObjectOfType<T>() where T : Object { return EngineHost.Components<T>().FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isPrefab;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        /// <summary>A RectTransform among the types takes the place of the Transform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transformComponent = (Transform)AddComponent(Array.IndexOf(types, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            EngineHost.objects.Add(this);
            foreach (var type in types)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        public Transform transform { get { return transformComponent; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            if (value) EngineHost.Wake(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake runs at once on an object of the running scene.</summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (transformComponent != null) EngineHost.Wake(this);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
                if (c is T found && !c.destroyed) return found;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            if (!activeInHierarchy) return null;
            T found = GetComponent<T>();
            foreach (var child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>
        /// An undefined tag gives null here, just as a tag no active object carries does, unlike
        /// Unity, which throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineHost.ActiveObjects())
                if (go.tag == tag) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal override bool Gone { get { return destroyed || owner == null || owner.destroyed; } }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: switching it sends no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 position
        {
            // World pose is built from positions and rotations alone, with no scale term, unlike
            // Unity, where a parent's scale also stretches the child's offset.
            get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * localPos; }
            set { localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>A screen rectangle in pixels from the bottom-left, placed by offset from its parent's.</summary>
    public class RectTransform : Transform
    {
        public Vector2 offset;
        public Vector2 size;

        /// <summary>
        /// The rect here is in screen pixels, built up from the parents' offsets, unlike Unity,
        /// whose rect is in the transform's own local space relative to its pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                var p = parent as RectTransform;
                Rect pr = p == null ? new Rect() : p.rect;
                var grid = p == null ? null : p.GetComponent<UI.GridLayoutGroup>();
                if (grid != null) return grid.Cell(this, pr);
                var own = GetComponent<UI.GridLayoutGroup>();
                return new Rect(pr.x + offset.x, pr.y + offset.y, own == null ? size.x : own.Width(size.x), size.y);
            }
        }
    }
}
