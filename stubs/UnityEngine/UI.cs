// Stands in for the Unity engine (plain, no rendering): UnityEngine.UI, UnityEngine.EventSystems and
// UnityEngine.Events. UI components hold their values; the UI raycast is a plain 2D hit test.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        /// <summary>
        /// For Instantiate: listeners on objects of the cloned hierarchy move to their copies, and so do the
        /// objects that a listener's closure holds (a call with an argument, e.g. () => item.SetSelected(true)).
        /// </summary>
        internal UnityEvent CloneRemapped(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction call in listeners)
            {
                if (call.Target is Object target && map.TryGetValue(target, out Object mapped))
                    copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method));
                else if (call.Target != null && !(call.Target is Object))
                    copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), Remapped(call.Target, map), call.Method));
                else copy.listeners.Add(call);
            }
            return copy;
        }

        static object Remapped(object closure, Dictionary<Object, Object> map)
        {
            const System.Reflection.BindingFlags fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            object copy = typeof(object).GetMethod("MemberwiseClone", fields).Invoke(closure, null);
            foreach (System.Reflection.FieldInfo f in closure.GetType().GetFields(fields))
                if (f.GetValue(copy) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        static GameObject selected;

        /// <summary>The scene's EventSystem, or a default one when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (Object o in StandInEngine.FindLive(typeof(EventSystem))) return (EventSystem)o;
                return fallback ?? (fallback = (EventSystem)Activator.CreateInstance(typeof(EventSystem), true));
            }
        }

        /// <summary>The selectable (e.g. a Button) under the last pointer press, or null.</summary>
        public GameObject currentSelectedGameObject { get { return Alive(selected) ? selected : null; } }

        /// <summary>
        /// Every active, enabled Graphic whose rectangle (world position ± sizeDelta/2, scaled) holds the
        /// pointer, topmost (drawn last) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in HitsUnder(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
        }

        static List<GameObject> HitsUnder(Vector2 point)
        {
            var hits = new List<GameObject>();
            foreach (Object o in StandInEngine.FindLive(typeof(Graphic)))
            {
                var g = (Graphic)o;
                if (g.isActiveAndEnabled && !hits.Contains(g.gameObject) && g.gameObject.tr.Contains(point)) hits.Add(g.gameObject);
            }
            Dictionary<GameObject, int> order = StandInEngine.DrawOrder();
            hits.Sort((a, b) => order[b].CompareTo(order[a]));
            return hits;
        }

        /// <summary>A press selects the interactable Selectable on or above the topmost UI object under it.</summary>
        internal static void SelectUnderPointer(Vector2 point)
        {
            selected = SelectableUnder(point);
        }

        /// <summary>A release over the Button that the press selected clicks it; as in Unity, an exception thrown by
        /// a listener is logged and the frame goes on.</summary>
        internal static void ClickUnderPointer(Vector2 point)
        {
            GameObject released = SelectableUnder(point);
            Button button = released != null && released == selected ? released.GetComponent<Button>() : null;
            try { if (button != null) button.onClick.Invoke(); }
            catch (Exception e) { StandInEngine.LogException(e); }
        }

        static GameObject SelectableUnder(Vector2 point)
        {
            List<GameObject> hits = HitsUnder(point);
            if (hits.Count == 0) return null;
            for (Transform t = hits[0].transform; t != null; t = t.parent)
            {
                var s = t.gameObject.GetComponent<Selectable>();
                if (s != null && s.isActiveAndEnabled && s.interactable) return t.gameObject;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public int resizeTextMinSize { get; set; } = 10;
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        Image targetImage;

        public bool interactable { get; set; } = true;

        /// <summary>The target graphic: the one set, else the Image on the same object.</summary>
        public Image image
        {
            get { return targetImage != null ? targetImage : GetComponent<Image>(); }
            set { targetImage = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    /// <summary>
    /// Places its active children in cells by their order, in rows from the upper left of its rectangle, as many
    /// cells a row as its width holds (Unity's flexible constraint); each frame, as Unity rebuilds a layout.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }

        void Update()
        {
            Vector2 size = ((RectTransform)transform).sizeDelta;
            float stepX = cellSize.x + spacing.x, stepY = cellSize.y + spacing.y;
            int columns = Math.Max(1, (int)((size.x + spacing.x) / stepX)), cell = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3((cellSize.x - size.x) / 2f + stepX * (cell % columns), (size.y - cellSize.y) / 2f - stepY * (cell / columns), 0f);
                cell++;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;

        public Vector2 normalizedPosition
        {
            set { verticalNormalizedPosition = value.y; }
        }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
    }

    public enum VerticalWrapMode { Truncate = 0 }
}
