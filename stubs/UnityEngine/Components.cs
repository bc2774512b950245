// Stand-in for the Unity engine: renderers, audio, camera and other built-in components. Not Unity
// and not a renderer: they keep their state, and what a player would hear goes to the record.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        int m_state;
        /// <summary>
        /// string.GetHashCode is randomized per process on modern .NET, so these hashes differ
        /// between runs and do not match Unity's stable ones; null gives 0.
        /// </summary>
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }
        public void Play(string stateName) { m_state = StringToHash(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { shortNameHash = m_state }; }
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_volume = 1f;

        public static float volume
        {
            get { return s_volume; }
            set
            {
                if (s_volume == value) return;
                s_volume = value;
                StandIn.Log("listener volume: " + value);
            }
        }
    }

    /// <summary>Plays nothing aloud: each clip started or stopped is one line of the record, marked
    /// muted when the listener or the source is silent.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_playing;
        float m_playedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        public bool isPlaying { get { return m_playing && (loop || Time.time <= m_playedAt + (clip == null ? 0 : clip.length)); } }

        string Muted { get { return AudioListener.volume <= 0 || volume <= 0 || mute ? " (muted)" : ""; } }

        public void Play()
        {
            if (clip == null) return;
            m_playing = true;
            m_playedAt = Time.time;
            StandIn.Log("audio play: " + clip.name + (loop ? " (loop)" : "") + Muted);
        }

        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }

        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            StandIn.Log("audio play: " + c.name + (volumeScale <= 0 ? " (muted)" : Muted));
        }

        public void Stop()
        {
            if (m_playing && clip != null) StandIn.Log("audio stop: " + clip.name);
            m_playing = false;
        }

        /// <summary>
        /// Unlike Unity, pausing stops the source outright and logs a stop, with no position kept
        /// to resume from.
        /// </summary>
        public void Pause() { Stop(); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The orthographic camera tagged MainCamera; one is made at z = -10 if the scene has
        /// none.</summary>
        public static Camera main
        {
            // Unlike Unity, which gives null when no active camera is tagged MainCamera, this
            // getter never returns null.
            get
            {
                foreach (GameObject g in StandIn.AllObjects())
                    if (g.activeInHierarchy && g.tag == "MainCamera")
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null) return c;
                    }
                GameObject made = StandIn.NewPlaceholder("Main Camera", null);
                made.tag = "MainCamera";
                made.transform.position = new Vector3(0, 0, -10);
                return made.AddComponent<Camera>();
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }

        /// <summary>Nothing is drawn: the target is cleared to the background colour.</summary>
        public void Render()
        {
            RenderTexture target = targetTexture;
            if (target != null) target.Allocate(target.width, target.height, backgroundColor);
        }
    }
}
