// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// SetParent does not check for cycles. Unity refuses a parent that is the transform itself or one
/// of its descendants, but here such a parent makes root and position recurse without end.
/// </summary>
public class Transform : Component, IEnumerable
{
    internal Vector3 m_pos, m_scale = Vector3.one;
    internal Quaternion m_rot = Quaternion.identity;
    internal Transform m_parent;
    internal readonly List<Transform> m_children = new();
    protected internal Transform() { }
    internal virtual void CopyFrom(Transform s) { m_pos = s.m_pos; m_rot = s.m_rot; m_scale = s.m_scale; }

    public Vector3 localPosition { get => m_pos; set => m_pos = value; }
    public Quaternion localRotation { get => m_rot; set => m_rot = value; }
    public Vector3 localScale { get => m_scale; set => m_scale = value; }
    public Vector3 position { get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    public Quaternion rotation { get => m_parent == null ? m_rot : m_parent.rotation * m_rot; set => m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Transform parent { get => m_parent; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 wp = position, ls = lossyScale; Quaternion wr = rotation; bool was = m_go.activeInHierarchy;
        m_parent?.m_children.Remove(this);
        m_parent = p; p?.m_children.Add(this);
        if (worldPositionStays)
        {
            position = wp; rotation = wr;
            var s = p == null ? Vector3.one : p.lossyScale; m_scale = new(Div(ls.x, s.x), Div(ls.y, s.y), Div(ls.z, s.z));
        }
        if (was != m_go.activeInHierarchy) Host.Sync(m_go, true);
    }
    public Transform root => m_parent == null ? this : m_parent.root;
    public int childCount => m_children.Count;
    public Transform GetChild(int index) => m_children[index];
    public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    // A path of child names separated by '/'; inactive children are found too.
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/')) if ((t = t.m_children.Find(c => c.m_go.m_name == part)) == null) return null;
        return t;
    }
    public void SetAsFirstSibling() { if (m_parent == null) return; m_parent.m_children.Remove(this); m_parent.m_children.Insert(0, this); }

    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }

    static float Div(float a, float b) => b == 0f ? 0f : a / b;
    public Vector3 TransformPoint(Vector3 p) { var v = m_pos + m_rot * Vector3.Scale(m_scale, p); return m_parent == null ? v : m_parent.TransformPoint(v); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (m_parent != null) p = m_parent.InverseTransformPoint(p);
        var v = Quaternion.Inverse(m_rot) * (p - m_pos);
        return new(Div(v.x, m_scale.x), Div(v.y, m_scale.y), Div(v.z, m_scale.z));
    }
    public Vector3 TransformDirection(Vector3 d) => rotation * d;
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta = new(100, 100);
    /// <summary>
    /// Reads and writes localPosition's x and y directly. Unity measures anchoredPosition from the
    /// anchors' reference point, so the two differ whenever anchors and pivot do not line up.
    /// </summary>
    public Vector2 anchoredPosition { get => m_pos; set => m_pos = new(value.x, value.y, m_pos.z); }
    internal override void CopyFrom(Transform s) { base.CopyFrom(s); if (s is RectTransform r) sizeDelta = r.sizeDelta; }
}
