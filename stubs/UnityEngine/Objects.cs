// Stands in for the Unity engine (plain, no rendering): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with Unity's "destroyed equals null", a live-object
// registry, activation messages and the Transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;

        [NonSerialized] internal int instanceId = ++lastInstanceId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : objectName; }
            set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value ?? ""; }
        }

        /// <summary>A shallow copy of an asset (Sprite, Material, ...) with its own identity.</summary>
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastInstanceId;
            copy.destroyed = false;
            return copy;
        }

        internal static bool Alive(Object o) { return !(o is null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = Alive(a), bAlive = Alive(b);
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Uses the short type name, as in "Player (GameObject)"; Unity's own ToString gives the
        /// full one, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Removes the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) { StandInEngine.QueueDestroy(obj); }

        public static void DestroyObject(Object obj) { StandInEngine.QueueDestroy(obj); }

        public static void DestroyImmediate(Object obj) { StandInEngine.DestroyNow(obj); }

        /// <summary>Keeps a root GameObject (and its children) through single scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go == null) return;
            if (go.tr.parentTransform != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.dontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in StandInEngine.FindLive(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Object o in StandInEngine.FindLive(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return StandInEngine.Clone(original, null, false, null, null); }

        public static T Instantiate<T>(T original) where T : Object { return (T)StandInEngine.Clone(original, null, false, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)StandInEngine.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)StandInEngine.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)StandInEngine.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)StandInEngine.Clone(original, parent, false, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal RectTransform tr;
        [NonSerialized] internal bool selfActive = true;
        [NonSerialized] internal bool dontDestroyOnLoad;
        /// <summary>False for prefab hierarchies kept out of the scene.</summary>
        [NonSerialized] internal bool inWorld;
        /// <summary>For a registered prefab: whether it was active before registration (copies start so).</summary>
        [NonSerialized] internal bool? prefabActive;

        /// <summary>Creates an active root GameObject with a (Rect)Transform in the current scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            StandInEngine.AddToWorld(this);
        }

        /// <summary>For clones: no registration yet.</summary>
        internal GameObject(string name, bool register)
        {
            this.name = name;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            if (register) StandInEngine.AddToWorld(this);
        }

        /// <summary>The object's tag ("Untagged" by default).</summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any string is accepted here and by the tag property, so an unknown tag just fails to
        /// match; Unity logs an error for a tag not defined in its tag list, and its tag setter
        /// throws.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentTransform)
                    if (!t.go.selfActive || t.go.destroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) StandInEngine.Activate(this);
            else StandInEngine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)StandInEngine.AddComponent(this, typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            foreach (T t in Collect<T>(false)) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return Collect<T>(false).ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(includeInactive).ToArray(); }

        /// <summary>Depth-first, self first; inactive objects only when asked.</summary>
        internal List<T> Collect<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInto(list, includeInactive);
            return list;
        }

        void CollectInto<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in tr.children.ToArray()) child.go.CollectInto(list, includeInactive);
        }

        public static GameObject Find(string name) { return StandInEngine.FindByPath(name); }

        /// <summary>
        /// Tags are compared as plain strings, so an undefined tag gives null here, where Unity
        /// throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in StandInEngine.LiveObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tr; } }

        public T GetComponent<T>() { return go == null ? default(T) : go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go == null ? default(T) : go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go == null ? new T[0] : go.GetComponentsInChildren<T>(); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            if (go != null) result.AddRange(go.Collect<T>(includeInactive));
        }

        /// <summary>
        /// Each object upwards is checked whether or not it is active, unlike Unity, which skips
        /// components on inactive GameObjects unless asked.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get { return enabledSelf; }
            set { StandInEngine.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled { get { return enabledSelf && go != null && !destroyed && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        /// <summary>OnEnable has run and OnDisable has not run since.</summary>
        [NonSerialized] internal bool running;

        public Coroutine StartCoroutine(IEnumerator routine) { return StandInEngine.StartRoutine(this, routine, null); }

        /// <summary>Starts the named IEnumerator method of this behaviour (parameterless).</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = StandInEngine.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StandInEngine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { StandInEngine.StopRoutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { StandInEngine.StopRoutines(this, c => c == routine); }
        /// <summary>Stops only the coroutines that were started by that name.</summary>
        public void StopCoroutine(string methodName) { StandInEngine.StopRoutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { StandInEngine.StopRoutines(this, c => true); }
    }

    public class ScriptableObject : Object { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Carries no data, unlike Unity's, which holds the state's hash, time and length.
    /// </summary>
    public struct AnimatorStateInfo { }

    /// <summary>
    /// Position, rotation and scale with a parent/children hierarchy. World position = parent's world position
    /// plus the local position scaled by the parent's world scale (rotation does not move children).
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.euler; } set { localRot = new Quaternion(value); } }

        public Vector3 position
        {
            // Unlike Unity, rotation never enters the world position: a child at local (2, 0, 0)
            // under a parent at (10, 0, 0) with scale 3 sits at (16, 0, 0) however the parent is
            // turned.
            get { return parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos); }
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
                localPos = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : Quaternion.Combine(parentTransform.rotation, localRot); }
            set { localRot = parentTransform == null ? value : Quaternion.Combine(Quaternion.Inverse(parentTransform.rotation), value); }
        }

        /// <summary>
        /// Write-only here; Unity's eulerAngles can also be read.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = new Quaternion(value); } }

        /// <summary>Turns the object in the x/y plane so its up axis points along the value.</summary>
        public Vector3 up { set { rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg); } }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRot = Quaternion.Combine(localRot, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform) return;
            for (Transform t = parent; t != null; t = t.parentTransform)
                if (t == this) return; // no cycles
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            StandInEngine.Reparented(go, parent == null ? null : parent.go);
            bool nowActive = go.activeInHierarchy;
            if (wasActive && !nowActive) StandInEngine.Deactivate(go);
            else if (!wasActive && nowActive) StandInEngine.Activate(go);
        }

        internal List<Transform> Siblings { get { return parentTransform != null ? parentTransform.children : StandInEngine.RootList(go); } }

        public int GetSiblingIndex()
        {
            int i = Siblings.IndexOf(this);
            return i < 0 ? 0 : i;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            if (!list.Remove(this)) return;
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    /// <summary>
    /// Every GameObject's transform. Plain layout: pivot and anchors in the middle, so the rectangle is the
    /// position plus or minus half of sizeDelta (default 100 x 100).
    /// </summary>
    public class RectTransform : Transform
    {
        Vector2 size = new Vector2(100f, 100f);
        Vector2 minAnchor = new Vector2(0.5f, 0.5f), maxAnchor = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 anchorMin { get { return minAnchor; } set { minAnchor = value; } }
        public Vector2 anchorMax { get { return maxAnchor; } set { maxAnchor = value; } }
        public Vector3 anchoredPosition3D { get { return localPos; } set { localPos = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector2 offsetMin
        {
            // Anchors are ignored: the offsets are the rectangle's edges around localPos, whereas
            // Unity measures them from anchorMin and anchorMax.
            get { return new Vector2(localPos.x - size.x / 2f, localPos.y - size.y / 2f); }
            set { SetOffsets(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(localPos.x + size.x / 2f, localPos.y + size.y / 2f); }
            set { SetOffsets(offsetMin, value); }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            size = new Vector2(max.x - min.x, max.y - min.y);
            localPos = new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, localPos.z);
        }

        public Rect rect { get { return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y); } }

        /// <summary>Bottom-left, top-left, top-right, bottom-right in local space.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            float w = size.x / 2f, h = size.y / 2f;
            fourCornersArray[0] = new Vector3(-w, -h, 0f);
            fourCornersArray[1] = new Vector3(-w, h, 0f);
            fourCornersArray[2] = new Vector3(w, h, 0f);
            fourCornersArray[3] = new Vector3(w, -h, 0f);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            Vector3 p = position, s = lossyScale;
            // Corners are scaled and moved but not rotated, unlike Unity, so a turned rectangle
            // keeps an axis-aligned box for Contains.
            for (int i = 0; i < 4; i++) fourCornersArray[i] = p + Vector3.Scale(fourCornersArray[i], s);
        }

        /// <summary>World-space hit test of a screen/world point against the rectangle.</summary>
        internal bool Contains(Vector2 point)
        {
            var c = new Vector3[4];
            GetWorldCorners(c);
            float minX = Math.Min(c[0].x, c[2].x), maxX = Math.Max(c[0].x, c[2].x);
            float minY = Math.Min(c[0].y, c[2].y), maxY = Math.Max(c[0].y, c[2].y);
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>
    /// Holds one required type; Unity's also takes two or three (m_Type1, m_Type2).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
