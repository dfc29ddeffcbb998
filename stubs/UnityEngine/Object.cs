// Stand-in for the Unity engine (UnityEngine): Object, Instantiate (Unity's clone), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

/// <summary>
/// Imitates Unity's Object lifetime and cloning. A destroyed object compares equal to null, and
/// Destroy only queues the object with a due time. Instantiate copies a whole hierarchy by
/// reflection, remaps references that point into it onto the copies, and copies only the fields
/// that Serializable and CopyFields accept.
/// </summary>
public class Object
{
    static int s_ids;
    internal int m_id = ++s_ids;
    internal string m_name = "";
    internal bool m_destroyed;

    public string name
    {
        get => this is Component c ? c.m_go.m_name : m_name;
        set { if (this is Component c) c.m_go.m_name = value; else m_name = value; }
    }
    public int GetInstanceID() => m_id;
    public override string ToString() => name + " (" + GetType().FullName + ")";
    // A destroyed object compares equal to null, as in Unity.
    internal static bool IsNull(Object o) => o is null || o.m_destroyed;
    public static implicit operator bool(Object o) => !IsNull(o);
    public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
    public override int GetHashCode() => m_id;

    public static void Destroy(Object obj, float t = 0f) { if (obj) Host.s_destroys.Add((obj, Time.s_time + t)); }
    public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        // Unity honours DontDestroyOnLoad only for root GameObjects and warns when given a child.
        // This stub instead marks the root of the target's hierarchy.
        if (go) go.transform.root.gameObject.m_ddol = true;
    }
    static IEnumerable<Object> Live(Type t) => Host.s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy)
        .SelectMany(g => t == typeof(GameObject) ? new Object[] { g } : g.m_comps.Where(t.IsInstanceOfType).ToArray());
    public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();
    public static T FindObjectOfType<T>() where T : Object => (T)Live(typeof(T)).FirstOrDefault();

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, default);
    public static T Instantiate<T>(T original, Transform parent, bool worldSpace = false) where T : Object => (T)Clone(original, parent, worldSpace, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => (T)Clone(original, parent, false, position, rotation);

    internal Object CloneShallow() { var c = (Object)MemberwiseClone(); c.m_id = ++s_ids; return c; }

    // Copies the hierarchy and its components' serialized fields; references into the copied hierarchy point at the
    // copies. The copy then wakes (Awake/OnEnable) before this returns, unless a scene is being built.
    static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot)
    {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
        var created = new List<GameObject>();
        var pairs = new List<(Component, Component)>();
        GameObject root;
        Host.s_defer++;
        try
        {
            root = CopyTree(src, map, created, pairs);
            root.m_name = src.m_name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                if (s is Behaviour b) ((Behaviour)d).m_enabled = b.m_enabled;
                CopyFields(s, d, s.GetType(), map);
            }
            var t = root.transform;
            if (pos.HasValue) { if (parent) t.SetParent(parent, false); t.position = pos.Value; t.rotation = rot; }
            else if (!parent || worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; if (parent) t.SetParent(parent, true); }
            else t.SetParent(parent, false);
        }
        finally { Host.s_defer--; }
        if (Host.s_defer == 0) foreach (var g in created) Host.Sync(g, false);
        return original is Component ? map[original] : root;
    }

    static GameObject CopyTree(GameObject s, Dictionary<object, Object> map, List<GameObject> created, List<(Component, Component)> pairs)
    {
        var g = new GameObject(s.m_name) { tag = s.tag, layer = s.layer, m_active = s.m_active };
        created.Add(g); map[s] = g;
        if (s.transform is RectTransform) g.AddComponent<RectTransform>();
        g.transform.CopyFrom(s.transform); map[s.transform] = g.transform;
        foreach (var c in s.m_comps.Skip(1))
        {
            var cc = (Component)Activator.CreateInstance(c.GetType(), true);
            g.Attach(cc); map[c] = cc; pairs.Add((c, cc));
        }
        foreach (var ch in s.transform.m_children)
        {
            var cg = CopyTree(ch.gameObject, map, created, pairs);
            cg.transform.m_parent = g.transform; g.transform.m_children.Add(cg.transform);
        }
        return g;
    }

    // Unity serializes public or [SerializeField] fields that are not static, readonly or [NonSerialized].
    static readonly Type[] s_stop = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
    static void CopyFields(object src, object dst, Type t, Dictionary<object, Object> map)
    {
        for (; t != null && Array.IndexOf(s_stop, t) < 0; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
    }

    static bool Serializable(Type t)
    {
        if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        // Arrays and Lists pass whenever their element type passes, so fields such as int[][] or
        // List<int[]> are copied here. Unity does not serialize nested arrays or lists.
        if (t.IsArray) return Serializable(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
        if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
        for (var b = t; b != null; b = b.BaseType) if (b.IsDefined(typeof(SerializableAttribute), false)) return true;
        return false;
    }

    // Containers and [Serializable] objects are copied anew; state machine behaviours are cloned per copy.
    static object CopyValue(object v, Dictionary<object, Object> map)
    {
        if (v is Object o) return !o ? null : map.TryGetValue(o, out var m) ? m : o is StateMachineBehaviour ? map[o] = o.CloneShallow() : o;
        // A null field of a [Serializable] class type stays null in the copy. Unity's serializer
        // gives such a field a new default instance after Instantiate.
        if (v == null || v is string || v.GetType().IsValueType) return v;
        var t = v.GetType();
        if (v is Array a)
        {
            var n = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
            return n;
        }
        if (v is IList l)
        {
            var n = (IList)Activator.CreateInstance(t);
            foreach (var e in l) n.Add(CopyValue(e, map));
            return n;
        }
        var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, c, t, map);
        return c;
    }
}

public static class Resources
{
    internal static readonly Dictionary<string, GameObject> s_assets = new();
    public static Object Load(string path) => s_assets.GetValueOrDefault(path);
    public static T Load<T>(string path) where T : Object => As<T>(s_assets.GetValueOrDefault(path));
    // Every prefab registered below the folder, in name order.
    public static T[] LoadAll<T>(string path) where T : Object =>
        s_assets.Where(kv => kv.Key.StartsWith(path.TrimEnd('/') + "/")).Select(kv => kv.Value).OrderBy(g => g.m_name, StringComparer.Ordinal)
            .Select(As<T>).Where(t => t != null).ToArray();
    static T As<T>(GameObject g) where T : Object => g == null ? null : g as T ?? g.GetComponent<T>();
    /// <summary>
    /// Completes at once and unloads nothing. Unity's operation runs asynchronously and frees
    /// assets that nothing references.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new() { isDone = true, progress = 1f };
}
