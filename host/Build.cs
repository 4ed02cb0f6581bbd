// Shared helpers of the scene builders: objects and children, components with their inspector fields,
// UI pieces, blank art and prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

static class B
{
    /// <summary>The game's scripts (src/).</summary>
    public static readonly Assembly Game = typeof(Services).Assembly;

    /// <summary>A new GameObject, a child of parent when one is given.</summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adds a component, lets set wire its fields (project objects, prefabs, array sizes), then fills the
    /// fields still unset with plain objects (Fill). Fields named in keepEmpty stay null.
    /// </summary>
    public static T Add<T>(GameObject go, Action<T> set = null, params string[] keepEmpty) where T : Component
    {
        T c = go.AddComponent<T>();
        int placed = go.transform.childCount;
        set?.Invoke(c);
        var buttons = new List<Transform>();
        for (int i = placed; i < go.transform.childCount; i++)
            if (go.transform.GetChild(i).GetComponent<Button>() != null) buttons.Add(go.transform.GetChild(i));
        Fill(c, keepEmpty);
        // The buttons that set placed are drawn over the pictures and texts that Fill adds, so a press reaches them.
        foreach (Transform b in buttons) b.SetAsLastSibling();
        return c;
    }

    /// <summary>A new child object carrying that component (see Add).</summary>
    public static T Child<T>(GameObject parent, string name, Action<T> set = null, bool active = true) where T : Component
    {
        return Add(Obj(name, parent, active), set);
    }

    /// <summary>
    /// What the inspector would hold for every unset serialized field of the component: a child object named
    /// after the field for a GameObject or an engine component (Image, TextMeshProUGUI, Button, ...), a blank
    /// placeholder for art, and the same for the empty slots of arrays that already have a size; unset strings,
    /// arrays and lists become empty ones. Fields of project types are left to the builder.
    /// </summary>
    public static void Fill(Component c, params string[] keepEmpty)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(flags))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || Array.IndexOf(keepEmpty, f.Name) >= 0) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                object value = f.GetValue(c);
                // Unity never leaves a serialized string, array or list null: unset, it is empty.
                if (value == null && f.FieldType == typeof(string))
                {
                    f.SetValue(c, "");
                    continue;
                }
                Type element = f.FieldType.IsArray ? f.FieldType.GetElementType()
                    : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
                if (value == null && element != null && Serialized(element))
                {
                    value = f.FieldType.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(f.FieldType);
                    f.SetValue(c, value);
                }
                if (value is Array array)
                {
                    for (int i = 0; i < array.Length; i++)
                        if (IsUnset(array.GetValue(i)))
                            array.SetValue(Plain(f.FieldType.GetElementType(), c.gameObject, f.Name + i), i);
                }
                else if (IsUnset(value))
                {
                    object plain = Plain(f.FieldType, c.gameObject, f.Name);
                    if (plain != null) f.SetValue(c, plain);
                }
            }
        }
    }

    static bool Serialized(Type type)
    {
        return typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsValueType || type == typeof(string);
    }

    static bool IsUnset(object value) { return value == null || (value is UnityEngine.Object o && !o); }

    static readonly MethodInfo addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

    static object Plain(Type type, GameObject owner, string name)
    {
        if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material)) return Art(type);
        if (type == typeof(GameObject)) return Obj(name, owner);
        if (type == typeof(Button)) return Button(owner, name);
        if (!typeof(Component).IsAssignableFrom(type) || type.Assembly == Game || type.IsAbstract) return null;
        GameObject child = Obj(name, owner);
        if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
        object component = addComponent.MakeGenericMethod(type).Invoke(child, null);
        // Scripts reach for these on their labels (level.GetComponent<I18N>().setKey(...), the Outline of a
        // card's level, the Shadow of a price).
        if (type == typeof(TextMeshProUGUI) || type == typeof(Text)) Label(child);
        return component;
    }

    /// <summary>A blank placeholder (art is not in the repository).</summary>
    static UnityEngine.Object Art(Type type)
    {
        if (type == typeof(AudioClip)) return Resources.Load<AudioClip>("Host/blank");
        if (type == typeof(Material)) return Resources.Load<Material>("Host/blank");
        return Resources.Load<Sprite>("Host/blank");
    }

    public static Sprite Blank { get { return Resources.Load<Sprite>("Host/blank"); } }

    /// <summary>An array of that many blank sprites.</summary>
    public static Sprite[] Blanks(int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Blank;
        return sprites;
    }

    /// <summary>An array of that many new children carrying T (filled).</summary>
    public static T[] Children<T>(GameObject parent, string name, int count) where T : Component
    {
        var list = new T[count];
        for (int i = 0; i < count; i++) list[i] = Child<T>(parent, name + i);
        return list;
    }

    /// <summary>What a translated label of the scene carries besides its text.</summary>
    static void Label(GameObject go)
    {
        go.AddComponent<I18N>();
        go.AddComponent<Outline>();
    }

    /// <summary>A text child showing that string.</summary>
    public static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
    {
        TextMeshProUGUI t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        Label(t.gameObject);
        t.text = text;
        return t;
    }

    /// <summary>A button child with an image and a label; click runs when it is pressed.</summary>
    public static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction click = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        Text(go, "Label", name);
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    /// <summary>
    /// A layout group on the holder, as many cells of 100 a row as columns: the rows that the game instantiates
    /// into it are placed apart, in their order.
    /// </summary>
    public static GameObject Grid(GameObject holder, int columns, float spacing = 20f)
    {
        ((RectTransform)holder.transform).sizeDelta = new Vector2(columns * (100f + spacing) - spacing, 100f);
        holder.AddComponent<GridLayoutGroup>().spacing = new Vector2(spacing, spacing);
        return holder;
    }

    /// <summary>A root Canvas object (the scripts look some of them up by name, e.g. "CanvasOverlay").</summary>
    public static GameObject Canvas(string name)
    {
        GameObject go = Obj(name);
        go.AddComponent<Canvas>();
        return go;
    }

    /// <summary>
    /// A prefab under construction: built under an inactive holder, so no Awake runs until it is instantiated.
    /// Finish it with Keep.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        return Obj(name, Obj("prefab holder", null, false));
    }

    /// <summary>Takes the prefab out of the scene (loadable as Resources.Load(path)) and returns it.</summary>
    public static GameObject Keep(GameObject prefab, string path = null)
    {
        GameObject holder = prefab.transform.parent != null ? prefab.transform.parent.gameObject : null;
        StandInEngine.RegisterPrefab(path ?? "Host/Prefabs/" + prefab.name, prefab);
        if (holder != null) UnityEngine.Object.DestroyImmediate(holder);
        return prefab;
    }

    /// <summary>A prefab carrying T on its root (filled; set wires the rest).</summary>
    public static GameObject Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        GameObject go = Prefab(name);
        Add(go, set);
        return Keep(go);
    }
}

/// <summary>Host only: what a clip does to the objects it animates in or out (a clip event's Show or Hide).</summary>
class Clip : MonoBehaviour
{
    void Show(GameObject shown) { shown.SetActive(true); }
    void Hide(GameObject hidden) { hidden.SetActive(false); }
}
