// Stand-in for the Unity engine (UnityEngine): scriptable objects, render and quality settings, system info, gizmos.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        public static int antiAliasing;
        public static AnisotropicFiltering anisotropicFiltering;
    }

    // Settable by the host to pose as another device.
    public static class SystemInfo
    {
        public static int graphicsMemorySize = 1024, processorCount = 4;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // Runs an engine-raised game callback; an exception is printed and the frame goes on.
    internal static class SafeCall
    {
        internal static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
