// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered by the host, loaded at frame end.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    public string name { get; internal set; }
    public int buildIndex { get; internal set; }
}

public static class SceneManager
{
    internal static readonly List<(string name, Action build)> s_scenes = new();
    static Scene s_active = new() { buildIndex = -1 };
    static (int index, LoadSceneMode mode, AsyncOperation op)? s_pending;
    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => s_active;
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(sceneName, mode, null);
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(sceneName, mode, new AsyncOperation());

    static AsyncOperation Request(string name, LoadSceneMode mode, AsyncOperation op)
    {
        int index = s_scenes.FindIndex(s => s.name == name);
        if (index < 0) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return null; }
        s_pending = (index, mode, op);
        return op;
    }

    internal static void Clear() { s_scenes.Clear(); s_active = new() { buildIndex = -1 }; s_pending = null; sceneLoaded = null; }

    // The old scene's objects go (not those kept by DontDestroyOnLoad), the builder runs (Awake/OnEnable), then
    // sceneLoaded and OnLevelWasLoaded; Start comes in the next frame.
    internal static void Process()
    {
        if (s_pending is not var (index, mode, op)) return;
        // An async load takes ten frames to reach 0.9, and waits there while activation is held back.
        if (op != null && (op.progress < 0.9f || !op.allowSceneActivation)) { op.progress = Math.Min(0.9f, op.progress + 0.09f); return; }
        s_pending = null;
        if (mode == LoadSceneMode.Single)
            foreach (var g in Host.s_objects.ToArray())
                if (g.m_transform.m_parent == null && !g.m_ddol) Host.DestroyNow(g);
        var scene = s_active = new() { name = s_scenes[index].name, buildIndex = index };
        Host.Deferred(s_scenes[index].build);
        Console.WriteLine("Scene loaded: " + scene.name);
        if (op != null) { op.progress = 1f; op.isDone = true; }
        foreach (Action<Scene, LoadSceneMode> h in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            try { h(scene, mode); } catch (Exception e) { Debug.LogException(e); }
        Host.Message(Host.s_objects, "OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
    }
}
