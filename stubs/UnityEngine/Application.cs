// Stand-in for the Unity engine (UnityEngine): Application, Screen, Time, PlayerPrefs, Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
    /// <summary>
    /// A writable field starting as LinuxPlayer; Unity's is read-only.
    /// </summary>
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    public static bool isEditor;
    public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static int targetFrameRate = -1;
    /// <summary>
    /// Always true here; in Unity it is false in the editor outside Play mode.
    /// </summary>
    public static bool isPlaying => true;
    public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
    public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    /// <summary>
    /// Only prints and raises Host.QuitRequested, where Unity closes the player.
    /// </summary>
    public static void Quit() { Console.WriteLine("Application.Quit"); Host.QuitRequested = true; }
    [Obsolete] public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
}

public static class Screen
{
    public static int width = 1280, height = 720;
}

public static class Time
{
    internal static double s_time, s_unscaled;
    public static float timeScale = 1f;
    public static float time => (float)s_time;
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float realtimeSinceStartup => (float)s_unscaled;
    public static int frameCount { get; internal set; }
}

public static class PlayerPrefs
{
    internal static readonly Dictionary<string, object> s_prefs = new();
    static T Get<T>(string key, T def) => s_prefs.TryGetValue(key, out var v) && v is T t ? t : def;
    public static int GetInt(string key, int def = 0) => Get(key, def);
    public static float GetFloat(string key, float def = 0f) => Get(key, def);
    public static string GetString(string key, string def = "") => Get(key, def);
    public static void SetInt(string key, int v) => s_prefs[key] = v;
    public static void SetFloat(string key, float v) => s_prefs[key] = v;
    public static void SetString(string key, string v) => s_prefs[key] = v;
    public static bool HasKey(string key) => s_prefs.ContainsKey(key);
    public static void DeleteKey(string key) => s_prefs.Remove(key);
    public static void DeleteAll() => s_prefs.Clear();
    /// <summary>
    /// Does nothing; prefs stay in memory only, while Unity writes them to disk.
    /// </summary>
    public static void Save() { }
}

public static class Debug
{
    static string Text(object m) => m?.ToString() ?? "Null";
    public static void Log(object message) => Console.WriteLine(Text(message));
    public static void Log(object message, Object context) => Log(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
    public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
    // The exception's first line and where it was thrown.
    public static void LogException(Exception e)
    {
        var l = e.ToString().Split('\n');
        Console.WriteLine("Exception: " + l[0].TrimEnd() + (l.Length > 1 ? " " + l[1].Trim() : ""));
    }
    public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0f) { }
}
