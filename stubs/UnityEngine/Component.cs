// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_go;
    public GameObject gameObject => m_go;
    public Transform transform => m_go.m_transform;
    public string tag { get => m_go.tag; set => m_go.tag = value; }
    /// <summary>
    /// Any string just compares here; Unity reports an error for a tag not defined in its tag list.
    /// </summary>
    public bool CompareTag(string t) => m_go.tag == t;
    public T GetComponent<T>() => m_go.GetComponent<T>();
    public Component GetComponent(Type type) => m_go.GetComponent(type);
    public T[] GetComponents<T>() => m_go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => m_go.GetComponentInParent<T>(includeInactive);
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_go.GetComponentsInParent<T>(includeInactive);
    public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, null, options);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessage(methodName, value, options);
    public void SendMessageUpwards(string methodName, SendMessageOptions options) => m_go.SendMessageUpwards(methodName, null, options);
    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessageUpwards(methodName, value, options);
}

public class Behaviour : Component
{
    internal bool m_enabled = true;
    public bool enabled { get => m_enabled; set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Host.Sync(mb); } }
    public bool isActiveAndEnabled => m_enabled && m_go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool m_awoken, m_live, m_started;

    // Runs the routine up to its first yield now; the frame loop resumes it.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!m_go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
        var co = new Coroutine { m_owner = this, m_root = routine };
        co.m_stack.Push(routine);
        Host.s_coroutines.Add(co);
        co.Step();
        return co;
    }
    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        var m = Host.FindMethod(GetType(), methodName, value);
        var co = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        if (co != null) co.m_name = methodName;
        return co;
    }
    void Stop(Func<Coroutine, bool> which) { foreach (var c in Host.s_coroutines) if (c.m_owner == this && which(c)) c.m_done = true; }
    public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
    public void StopCoroutine(IEnumerator routine) => Stop(c => c.m_root == routine);
    public void StopCoroutine(string methodName) => Stop(c => c.m_name == methodName);
    public void StopAllCoroutines() => Stop(c => true);

    // Invokes run on game time, also while disabled; they end with the object.
    public void Invoke(string methodName, float time) => Host.s_invokes.Add(new Invocation { owner = this, name = methodName, at = Time.s_time + time });
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.s_invokes.Add(new Invocation { owner = this, name = methodName, at = Time.s_time + time, rate = repeatRate, repeat = true });
    public void CancelInvoke() => Host.s_invokes.RemoveAll(i => i.owner == this);
    public void CancelInvoke(string methodName) => Host.s_invokes.RemoveAll(i => i.owner == this && i.name == methodName);
}
