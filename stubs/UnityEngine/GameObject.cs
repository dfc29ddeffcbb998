// Stand-in for the Unity engine (UnityEngine): GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public sealed class GameObject : Object
{
    internal readonly List<Component> m_comps = new();
    internal Transform m_transform;
    internal bool m_active = true, m_asset, m_ddol;
    /// <summary>
    /// A plain field taking any string; Unity's tag is a property that throws when set to a tag not
    /// defined.
    /// </summary>
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name = "New Game Object")
    {
        m_name = name; m_asset = Host.s_asset > 0;
        Attach(new Transform());
        if (!m_asset) Host.s_objects.Add(this);
    }
    public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

    public GameObject gameObject => this;
    public Transform transform => m_transform;
    public bool activeSelf => m_active;
    public bool activeInHierarchy { get { for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_active) return false; return true; } }
    public void SetActive(bool value) { if (m_active == value) return; m_active = value; Host.Sync(this, true); }
    public bool CompareTag(string t) => tag == t;

    internal void Attach(Component c) { c.m_go = this; m_comps.Add(c); if (c is Transform t) m_transform = t; }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (type == typeof(RectTransform)) return m_transform as RectTransform ?? ToRect();
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        if (c is MonoBehaviour mb) Host.Sync(mb);
        return c;
    }
    // A RectTransform takes the plain Transform's place (values, parent, children).
    RectTransform ToRect()
    {
        var old = m_transform; var r = new RectTransform { m_go = this, m_parent = old.m_parent };
        r.CopyFrom(old); r.m_children.AddRange(old.m_children);
        foreach (var ch in r.m_children) ch.m_parent = r;
        if (r.m_parent != null) r.m_parent.m_children[r.m_parent.m_children.IndexOf(old)] = r;
        m_comps[0] = m_transform = r; old.m_destroyed = true;
        return r;
    }

    public T GetComponent<T>() => m_comps.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => m_comps.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => m_comps.OfType<T>().ToArray();
    internal IEnumerable<GameObject> Tree(bool inactive)
    {
        if (!inactive && !activeInHierarchy) yield break;
        yield return this;
        foreach (var ch in m_transform.m_children.ToArray()) foreach (var g in ch.m_go.Tree(inactive)) yield return g;
    }
    internal IEnumerable<GameObject> Ancestors() { for (var t = m_transform; t != null; t = t.m_parent) yield return t.m_go; }
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.m_comps.OfType<T>()).ToArray();
    public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_comps.OfType<T>()).ToArray();

    public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Host.Message(new[] { this }, methodName, value, options);
    public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Host.Message(Ancestors(), methodName, value, options);

    static IEnumerable<GameObject> Active => Host.s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy);
    /// <summary>
    /// Matches the name only; Unity's Find also accepts a path such as a parent and child name
    /// joined by '/'.
    /// </summary>
    public static GameObject Find(string name) => Active.FirstOrDefault(g => g.m_name == name);
    public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
    /// <summary>
    /// Unknown tags give null or an empty array here; Unity throws for a tag that is not defined.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();
}
