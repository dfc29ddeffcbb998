// Stand-in for the Unity engine (UnityEngine): Color, Bounds, Ray, LayerMask, AnimationCurve, Random.
using System;
using System.Linq;

namespace UnityEngine;

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color blue => new(0, 0, 1);
    public static Color white => new(1, 1, 1);
    public static Color yellow => new(1, 0.92156863f, 0.015686275f);
    public static Color gray => new(0.5f, 0.5f, 0.5f);
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object o) => o is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 size => extents * 2f;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Contains(Vector3 p) => ClosestPoint(p) == p;
    public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
}

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new() { value = v };
    public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Host.LayerNames, name);
    public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Host.LayerNames[layer] ?? "" : "";
    public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
}

[Serializable]
public struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

// Evaluate interpolates linearly between keys and holds the end values outside them.
[Serializable]
public class AnimationCurve
{
    public Keyframe[] keys;
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
    public float Evaluate(float t)
    {
        var k = keys; if (k.Length == 0) return 0f;
        if (t <= k[0].time) return k[0].value;
        for (int i = 1; i < k.Length; i++)
            if (t <= k[i].time) return Mathf.Lerp(k[i - 1].value, k[i].value, (t - k[i - 1].time) / (k[i].time - k[i - 1].time));
        return k[^1].value;
    }
}

public static class Random
{
    /// <summary>
    /// The generator is seeded with 1, so every run draws the same numbers until InitState is
    /// called; Unity instead starts its generator from a seed that differs between runs.
    /// </summary>
    static System.Random s_rng = new(1);
    public static void InitState(int seed) { s_rng = new(seed); }
    public static int Range(int min, int max) => max > min ? s_rng.Next(min, max) : min;
    public static float Range(float min, float max) => min + (max - min) * value;
    public static float value => (float)(s_rng.Next(0, 0x1000001) / (double)0x1000000);
    public static Vector3 onUnitSphere { get { Vector3 v; do v = new(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-4f); return v.normalized; } }
    public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
}
