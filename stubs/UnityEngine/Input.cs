// Stand-in for the Unity engine (UnityEngine): Input (set by the host), KeyCode, Cursor.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, RightControl, LeftControl,
    Mouse0 = 323, Mouse1, Mouse2
}

public enum CursorLockMode { None, Locked, Confined }

public static class Cursor
{
    public static bool visible = true;
    public static CursorLockMode lockState;
}

// Keys and buttons held by the host are read once a frame: Down in the first frame held, Up in the first frame after.
public static class Input
{
    static readonly HashSet<KeyCode> s_held = new(), s_now = new(), s_prev = new();
    static readonly Dictionary<string, float> s_axes = new();
    public static Vector3 mousePosition;
    public static void SetKey(KeyCode k, bool held) { if (held) s_held.Add(k); else s_held.Remove(k); }
    public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
    public static void SetAxis(string axis, float v) => s_axes[axis] = v;
    internal static void NextFrame() { s_prev.Clear(); s_prev.UnionWith(s_now); s_now.Clear(); s_now.UnionWith(s_held); }
    internal static void Clear() { s_held.Clear(); s_now.Clear(); s_prev.Clear(); s_axes.Clear(); mousePosition = default; }
    public static bool GetKey(KeyCode k) => s_now.Contains(k);
    public static bool GetKeyDown(KeyCode k) => s_now.Contains(k) && !s_prev.Contains(k);
    public static bool GetKeyUp(KeyCode k) => !s_now.Contains(k) && s_prev.Contains(k);
    public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
    public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
    public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
    /// <summary>
    /// An unknown axis gives 0 here; Unity throws for an axis not set up in its Input Manager.
    /// </summary>
    public static float GetAxis(string axis) => s_axes.TryGetValue(axis, out var v) ? v : 0f;
    /// <summary>
    /// The same value as GetAxis; in Unity GetAxis is smoothed and GetAxisRaw is not.
    /// </summary>
    public static float GetAxisRaw(string axis) => GetAxis(axis);
}
