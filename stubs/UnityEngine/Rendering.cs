// Stand-in for the Unity engine (UnityEngine): renderers, materials, sprites, line renderers, particle systems.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// ParticleSystem.Play and Stop only set the flag that isPlaying reads; no particles exist, so
    /// a system never stops on its own as a Unity one can.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, float> m_Floats;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; if (source.m_Floats != null) m_Floats = new Dictionary<string, float>(source.m_Floats); }
        public void SetFloat(string name, float value) { if (name != null) (m_Floats ??= new Dictionary<string, float>())[name] = value; }
        public float GetFloat(string name) => name != null && m_Floats != null && m_Floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material m_Instance;
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (m_Instance == null || m_Instance != sharedMaterial) sharedMaterial = m_Instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return m_Instance; }
            set => sharedMaterial = m_Instance = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying => m_Playing;
        public void Play(bool withChildren = true) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.m_Playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.m_Playing = false; }
    }
}
