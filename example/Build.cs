/*
 * Builds test scenes in code the way a scene file loads: each root object is made inactive and
 * recorded, children are parented under it, and buttons record their listeners in static tables by
 * name. Done then fills the scripts' unset public references by reflection and activates the
 * recorded roots in creation order. Hide keeps chosen objects out of that activation. Done clears
 * the recorded roots, so each scene is built and finished before the next one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects as a scene file would: made inactive, wired, then activated in order.
/// </summary>
public static class Build
{
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>The listeners that each button's onClick holds, by the button's name.</summary>
    public static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    /// <summary>Pointer down and up listeners of buttons that act while held.</summary>
    public static readonly Dictionary<string, Action> downs = new Dictionary<string, Action>(), ups = new Dictionary<string, Action>();

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name, parent != null && parent.GetComponent<RectTransform>() != null);
        // A root starts inactive and is recorded so that Done can wire it before activating it; a
        // child follows its root's active state instead.
        if (parent == null) { go.SetActive(false); roots.Add(go); }
        else go.transform.parent = parent;
        // Set after parenting, so a child's coordinates are relative to its parent, and a root's
        // are world coordinates.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>An object that cameras and raycasts see: a box of the given size.</summary>
    public static GameObject Box(string name, Transform parent, float x, float y, float z, float size = 1)
    {
        GameObject go = Obj(name, parent, x, y, z);
        go.AddComponent<BoxCollider>().size = Vector3.one * size;
        return go;
    }

    /// <summary>A UI button: clickable, with an Image, and the listener its onClick would call.</summary>
    public static GameObject Button(string name, Transform parent, Action onClick, float x = 0, float y = 0)
    {
        GameObject go = Box(name, parent, x, y, 0, 0.5f);
        go.AddComponent<Image>();
        // Keyed by name, so a later button with the same name replaces the earlier listener.
        buttons[name] = onClick;
        return go;
    }

    /// <summary>A button whose listener is handed the button itself, as the scripts' OnClick(GameObject) expect.</summary>
    public static GameObject Button(string name, Transform parent, Action<GameObject> onClick, float x = 0, float y = 0)
    {
        GameObject go = null;
        // The lambda captures the variable, not its value, so by the time a click runs it, go
        // already holds the built button.
        go = Button(name, parent, () => onClick(go), x, y);
        return go;
    }

    public static Text Label(string name, Transform parent) => Obj(name, parent).AddComponent<Text>();

    static readonly HashSet<GameObject> hiddenRoots = new HashSet<GameObject>();

    /// <summary>Objects the scene holds inactive.</summary>
    public static void Hide(params GameObject[] objects)
    {
        foreach (GameObject go in objects)
        {
            go.SetActive(false);
            // Only roots are tracked; a hidden child simply stays inactive when Done activates its
            // root, because activating a parent does not change a child's own flag.
            if (roots.Contains(go)) hiddenRoots.Add(go);
        }
    }

    /// <summary>
    /// The mesh has no vertices; only its bounds, centred on the origin, carry the size.
    /// </summary>
    public static Mesh Mesh(string name, float x = 1, float y = 1, float z = 1) =>
        new Mesh { name = name, bounds = new Bounds(Vector3.zero, new Vector3(x, y, z)) };

    /// <summary>
    /// For example, Many(3, i =&gt; i * 2) yields [0, 2, 4].
    /// </summary>
    public static T[] Many<T>(int count, Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    public static Camera Cam(string name, Transform parent, Vector3 position, Vector3 euler, bool orthographic, float size = 5)
    {
        GameObject go = Obj(name, parent);
        // World position and rotation, unlike the local coordinates Obj sets.
        go.transform.position = position;
        go.transform.eulerAngles = euler;
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = orthographic;
        cam.orthographicSize = size;
        return cam;
    }

    /// <summary>Fills every unset inspector reference of the scene's objects (templates are wired by
    /// hand) with a new object named after the field, then activates the scene's root objects in the
    /// order they were made.</summary>
    public static void Done()
    {
        // Roots named with a leading "Prefab" are templates and are left unfilled. Filling happens
        // while every root is still inactive, so references are set before the scripts are
        // enabled.
        foreach (GameObject root in roots.Where(r => !r.name.StartsWith("Prefab")).ToList())
            foreach (MonoBehaviour mb in root.GetComponentsInChildrenAll<MonoBehaviour>())
                Fill(mb);
        // Prefab roots and hidden roots stay inactive; the others are enabled in the order they
        // were created.
        foreach (GameObject root in roots.Where(r => !r.name.StartsWith("Prefab") && !hiddenRoots.Contains(r)))
            root.SetActive(true);
        roots.Clear();
        hiddenRoots.Clear();
    }

    static T[] GetComponentsInChildrenAll<T>(this GameObject go)
    {
        var found = new List<T>();
        // A manual walk over the transform tree finds components on inactive objects, which every
        // object here still is.
        void Walk(Transform t)
        {
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t) Walk(child);
        }
        Walk(go.transform);
        return found.ToArray();
    }

    static T[] GetComponents<T>(this GameObject go) =>
        go.GetComponentsInChildren<T>().Where(c => (c as Component).gameObject == go).ToArray();

    static void Fill(MonoBehaviour mb)
    {
        foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Fields hidden from the inspector, or already holding a value, are left as they are.
            if (f.GetCustomAttribute<HideInInspector>() != null || f.GetValue(mb) != null) continue;
            Type t = f.FieldType;
            object value = null;
            // Strings become empty, arrays zero-length, and lists new and empty; GameObject and
            // Transform fields get a child named after the field.
            if (t == typeof(string)) value = string.Empty;
            else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
            else if (typeof(IList).IsAssignableFrom(t)) value = Activator.CreateInstance(t);
            else if (t == typeof(GameObject)) value = Obj(f.Name, mb.transform);
            else if (t == typeof(Transform)) value = Obj(f.Name, mb.transform).transform;
            else if (typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
            else if (typeof(Component).IsAssignableFrom(t))
            {
                // Renderer and Collider fields are given MeshRenderer and BoxCollider, so
                // AddComponent receives a concrete type.
                Type made = t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t;
                GameObject go = new GameObject(f.Name, made == typeof(RectTransform)) { };
                go.transform.parent = mb.transform;
                // A RectTransform field takes the new child's own transform. For other component
                // types, known only at run time, AddComponent<T> is built by reflection.
                value = made == typeof(RectTransform) ? go.transform : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(made).Invoke(go, null);
            }
            else if (t == typeof(Material)) value = new Material((Shader)null) { name = f.Name };
            else if (t == typeof(Mesh)) value = Mesh(f.Name);
            else if (t == typeof(Texture2D) || t == typeof(Texture)) value = new Texture2D(8, 8) { name = f.Name };
            else if (t == typeof(AudioClip)) value = new AudioClip { name = f.Name };
            else if (t == typeof(Sprite)) value = new Sprite { name = f.Name };
            else if (t == typeof(PhysicMaterial)) value = new PhysicMaterial { name = f.Name };
            else if (t.IsClass && t.IsSerializable && t.Assembly == mb.GetType().Assembly) value = Activator.CreateInstance(t);
            // Types that match no case, such as other script references, stay null.
            if (value != null) f.SetValue(mb, value);
        }
    }
}
