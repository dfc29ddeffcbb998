// Stand-in for the Unity engine (UnityEngine): the host's API (the editor's part), the frame loop and the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Host
{
    public static string[] LayerNames = NewLayers();
    public static bool RealTime, QuitRequested;
    static string[] NewLayers() => new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(Enumerable.Repeat("", 26)).ToArray();

    internal static readonly List<GameObject> s_objects = new();
    internal static readonly List<Coroutine> s_coroutines = new();
    internal static readonly List<Invocation> s_invokes = new();
    internal static readonly List<(Object obj, double at)> s_destroys = new();
    internal static int s_defer, s_asset;
    internal static bool s_endPhase;
    /// <summary>
    /// Every frame advances by exactly this step (scaled by timeScale), whatever real time passed;
    /// Unity measures each frame's real duration.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static void RegisterScene(string name, Action build) => SceneManager.s_scenes.Add((name, build));

    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        GameObject root;
        s_asset++;
        try { root = new GameObject(path == null ? "Prefab" : path.Substring(path.LastIndexOf('/') + 1)); build(root); }
        finally { s_asset--; }
        if (path != null) Resources.s_assets[path] = root;
        return root;
    }

    // Time and input; Start; Update; coroutines; invokes; animators; triggers; LateUpdate; end-of-frame coroutines;
    // destroys that are due; a requested scene load.
    public static void Frame()
    {
        Time.frameCount++;
        Time.unscaledDeltaTime = FrameTime; Time.s_unscaled += FrameTime;
        Time.deltaTime = FrameTime * Time.timeScale; Time.s_time += Time.deltaTime;
        Input.NextFrame();
        foreach (var mb in Live()) if (!mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
        foreach (var mb in Live()) if (mb.m_started) Call(mb, "Update");
        RunCoroutines();
        foreach (var inv in s_invokes.ToArray())
        {
            if (!s_invokes.Contains(inv) || Time.s_time + 1e-7 < inv.at) continue;
            if (inv.repeat) inv.at += inv.rate; else s_invokes.Remove(inv);
            // A missing method is skipped silently, and a one-parameter method may be called with
            // null; Unity's Invoke needs a parameterless method and reports an error otherwise.
            Call(inv.owner, inv.name);
        }
        Guard(Animator.StepAll);
        Guard(Physics.StepTriggers);
        foreach (var mb in Live()) if (mb.m_started) Call(mb, "LateUpdate");
        s_endPhase = true; RunCoroutines(); s_endPhase = false;
        for (int pass = 0; pass < 8; pass++)
        {
            var due = s_destroys.Where(d => d.at <= Time.s_time + 1e-7).ToList();
            s_destroys.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.obj);
        }
        SceneManager.Process();
    }

    public static void Run(float seconds)
    {
        var sw = Stopwatch.StartNew();
        for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++)
        {
            var wait = i * FrameTime * 1000.0 - sw.Elapsed.TotalMilliseconds;
            if (RealTime && wait > 0) Thread.Sleep((int)wait);
            Frame();
        }
    }

    public static void Focus(bool focused) => Message(s_objects, "OnApplicationFocus", focused, SendMessageOptions.DontRequireReceiver);

    public static void Reset()
    {
        foreach (var g in s_objects.ToArray()) if (g.m_transform.m_parent == null) DestroyNow(g);
        s_objects.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear();
        s_defer = s_asset = Time.frameCount = 0;
        Time.s_time = Time.s_unscaled = 0; Time.timeScale = 1f; Time.deltaTime = Time.unscaledDeltaTime = 0;
        SceneManager.Clear(); Resources.s_assets.Clear(); PlayerPrefs.DeleteAll(); Input.Clear();
        Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
        Application.platform = RuntimePlatform.LinuxPlayer; Application.isEditor = false; Application.targetFrameRate = -1;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Random.InitState(1); RealTime = QuitRequested = false; LayerNames = NewLayers();
    }

    static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

    static IEnumerable<MonoBehaviour> Live()
    {
        foreach (var g in s_objects.ToArray())
            if (!g.m_destroyed && g.activeInHierarchy)
                for (int i = 0; i < g.m_comps.Count; i++)
                    if (g.m_comps[i] is MonoBehaviour mb && mb.m_live) yield return mb;
    }

    static void RunCoroutines()
    {
        foreach (var co in s_coroutines.ToArray())
            if (!co.m_done && co.Ready(s_endPhase)) co.Step();
        s_coroutines.RemoveAll(c => c.m_done);
    }

    // A scene builder runs like Unity's scene load: Awake/OnEnable of what it made come when it returns.
    internal static void Deferred(Action build)
    {
        s_defer++;
        try { build(); }
        catch (Exception e) { Debug.LogException(e); }
        finally { s_defer--; }
        if (s_defer == 0) foreach (var g in s_objects.ToArray()) Sync(g, false);
    }

    internal static void Sync(GameObject go, bool recurse)
    {
        if (s_defer > 0 || go.m_asset || go.m_destroyed) return;
        foreach (var c in go.m_comps.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
        if (recurse) foreach (var t in go.m_transform.m_children.ToArray()) Sync(t.m_go, true);
    }

    // Brings a behaviour's lifecycle in line with its state: Awake once active, OnEnable/OnDisable as it goes live
    // or not; its coroutines stop when its object goes inactive.
    internal static void Sync(MonoBehaviour mb)
    {
        var go = mb.m_go;
        if (s_defer > 0 || go.m_asset || mb.m_destroyed) return;
        if (!mb.m_awoken && go.activeInHierarchy) { mb.m_awoken = true; Call(mb, "Awake"); }
        bool live = mb.m_awoken && !mb.m_destroyed && mb.m_enabled && go.activeInHierarchy;
        if (live == mb.m_live) return;
        mb.m_live = live;
        if (live) { Call(mb, "OnEnable"); return; }
        Call(mb, "OnDisable");
        if (!go.activeInHierarchy) mb.StopAllCoroutines();
    }

    internal static void DestroyNow(Object o)
    {
        if (!o) return;
        // Destroying a Transform changes nothing here; Unity refuses it and logs an error.
        if (o is GameObject go) { go.m_transform.m_parent?.m_children.Remove(go.m_transform); Kill(go); }
        else if (o is Component c and not Transform) { KillComponent(c); c.m_go.m_comps.Remove(c); }
        else if (o is not Component) o.m_destroyed = true;
    }

    static void Kill(GameObject go)
    {
        foreach (var c in go.m_comps.ToArray()) KillComponent(c);
        foreach (var t in go.m_transform.m_children.ToArray()) Kill(t.m_go);
        go.m_destroyed = true;
        s_objects.Remove(go);
    }

    static void KillComponent(Component c)
    {
        if (c is MonoBehaviour mb)
        {
            if (mb.m_live) { mb.m_live = false; Call(mb, "OnDisable"); }
            if (mb.m_awoken) Call(mb, "OnDestroy");
            mb.StopAllCoroutines(); mb.CancelInvoke();
        }
        c.m_destroyed = true;
    }

    static readonly Dictionary<(Type, string), (MethodInfo zero, MethodInfo[] ones)> s_methods = new();
    // A method of that name with no parameter or one, of any visibility, on the type or its bases.
    internal static MethodInfo FindMethod(Type type, string name, object value)
    {
        if (!s_methods.TryGetValue((type, name), out var e))
        {
            var l = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                l.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
            s_methods[(type, name)] = e = (l.FirstOrDefault(m => m.GetParameters().Length == 0), l.Where(m => m.GetParameters().Length == 1).ToArray());
        }
        if (value == null) return e.zero ?? e.ones.FirstOrDefault();
        return e.ones.FirstOrDefault(m => m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? e.ones.FirstOrDefault() ?? e.zero;
    }

    // Calls it with the value if it takes one; an IEnumerator result runs as a coroutine; exceptions are printed.
    internal static bool Call(MonoBehaviour mb, string name, object value = null)
    {
        var m = FindMethod(mb.GetType(), name, value);
        if (m == null) return false;
        try
        {
            var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { value } : null, null);
            // Any message here may return an IEnumerator and run as a coroutine; Unity allows that
            // for Start and some event messages but not for Awake or Update.
            if (r is IEnumerator e) mb.StartCoroutine(e);
        }
        catch (Exception e) { Debug.LogException(e); }
        return true;
    }

    // Messages reach every MonoBehaviour (enabled or not) of the active objects among the targets.
    internal static void Message(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
    {
        bool found = false;
        foreach (var go in targets.ToArray())
            if (!go.m_destroyed && go.activeInHierarchy)
                foreach (var c in go.m_comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed) found |= Call(mb, name, value);
        if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {name} has no receiver!");
    }
}
