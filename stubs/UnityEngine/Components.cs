// Stand-in for the Unity engine: plain built-in components and assets (Camera, Renderer, Material, Light, particles,
// audio, Sprite, Canvas, CanvasGroup). No rendering or sound: state only, plus camera projection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Perspective camera looking along its local +z; screen pixels from the bottom-left, Screen.width x Screen.height.
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_All = new List<Camera>();

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        internal override void OnAttach() => s_All.Add(this);

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_All)
                    if (!c.m_Destroyed && c.m_Enabled && c.m_GameObject.m_ActiveInHierarchy && c.m_GameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;
        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // x, y in pixels; z = depth in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float tan = TanHalf;
            return new Vector3((l.x / (z * tan * aspect) + 1f) * 0.5f * Screen.width, (l.y / (z * tan) + 1f) * 0.5f * Screen.height, l.z);
        }

        // The ray from the near plane through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = TanHalf;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * tan * aspect, (position.y / Screen.height * 2f - 1f) * tan, 1f);
            Transform t = transform;
            Vector3 dir = t.rotation * local;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        internal bool Sees(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return s.z >= nearClipPlane && s.z <= farClipPlane && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
        }
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public Material sharedMaterial { get => material; set => material = value; }

        // Active, enabled and its position inside the main camera's view.
        public bool isVisible
        {
            get
            {
                if (m_Destroyed || !m_Enabled || !m_GameObject.m_ActiveInHierarchy) return false;
                Camera cam = Camera.main;
                return cam != null && cam.Sees(transform.position);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            m_Name = source.m_Name;
            foreach (KeyValuePair<string, Color> kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => m_Colors[propertyName] = value;
        public Color GetColor(string propertyName) => m_Colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
        public bool HasProperty(string propertyName) => m_Colors.ContainsKey(propertyName);
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        public Color startColor = Color.white;

        public bool isPlaying => m_Playing && m_GameObject != null && m_GameObject.m_ActiveInHierarchy;
        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }

    // Legacy particle emitter: only its emit switch.
    public sealed class EllipsoidParticleEmitter : Component
    {
        public bool emit = true;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name, float length = 1f) { m_Name = name; this.length = length; }

        public float length { get; set; } = 1f;
    }

    // isPlaying stays true while the clip's length has not run out (on the unscaled clock), or while it loops.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float minDistance = 1f;
        public AudioRolloffMode rolloffMode;
        [SerializeField] float m_Volume = 1f;
        bool m_Playing;
        double m_Started;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        public bool isPlaying =>
            m_Playing && clip != null && m_Enabled && m_GameObject != null && m_GameObject.m_ActiveInHierarchy
            && (loop || Time.s_Unscaled - m_Started < clip.length);

        public void Play()
        {
            m_Playing = true;
            m_Started = Time.s_Unscaled;
        }

        public void Stop() => m_Playing = false;

        internal override void OnEngineDisable() => m_Playing = false;
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { m_Name = name; }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
}
