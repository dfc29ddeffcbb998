// Stand-in for the Unity engine (UnityEngine): cameras with a perspective projection onto the screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;
        [SerializeField] float[] m_LayerCullDistances = new float[32];

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        public float[] layerCullDistances
        {
            get => (float[])m_LayerCullDistances.Clone();
            set { m_LayerCullDistances = new float[32]; Array.Copy(value, m_LayerCullDistances, Math.Min(32, value.Length)); }
        }

        float Focal => 1f / MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Pixels from the bottom-left corner; z is the depth in world units in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = transform.InverseTransformPoint(position);
            return new Vector3((l.x * Focal / aspect / l.z + 1) * 0.5f * pixelWidth, (l.y * Focal / l.z + 1) * 0.5f * pixelHeight, l.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var d = transform.TransformDirection(new Vector3((position.x / pixelWidth * 2 - 1) * aspect / Focal, (position.y / pixelHeight * 2 - 1) / Focal, 1));
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }
}
