// Stand-in for Unity's device and rendering side as far as the game uses it: Camera (an orthographic projection),
// Collider/BoxCollider, Renderer, ParticleSystem (timed on simulated time), TrailRenderer, Animator, Input (touches fed by the
// host), SystemInfo (settings). Nothing is drawn: each keeps the state the game sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>The screen: settings UNITY_SCREEN_WIDTH and UNITY_SCREEN_HEIGHT, default 1280 x 720.</summary>
        public int pixelWidth { get { return int.Parse(Settings.Get("UNITY_SCREEN_WIDTH", "1280")); } }
        public int pixelHeight { get { return int.Parse(Settings.Get("UNITY_SCREEN_HEIGHT", "720")); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var local = new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>Plays for its duration on simulated time (not looping unless set so), from activation when it plays
    /// on awake; Play, Stop and Simulate also act on the particle systems below it, as Unity's do by default.</summary>
    public sealed class ParticleSystem : MonoBehaviour
    {
        [SerializeField] float lengthInSec = 5f;
        [SerializeField] bool looping;
        [SerializeField] bool playOnAwake = true;
        bool playing;
        float startedAt, pausedAt = -1f;

        public float duration { get { return lengthInSec; } }
        public float startSize { get; set; } = 1f;
        public bool isPlaying { get { return playing && (looping || Time.time - startedAt < lengthInSec); } }

        void OnEnable() { if (playOnAwake) PlayOne(); }
        void OnDisable() { playing = false; pausedAt = -1f; }

        IEnumerable<ParticleSystem> All() { return GetComponentsInChildren<ParticleSystem>(true); }

        public void Play() { foreach (ParticleSystem ps in All()) ps.PlayOne(); }
        void PlayOne()
        {
            if (isPlaying) return;
            startedAt = Time.time - Math.Max(pausedAt, 0f);
            pausedAt = -1f;
            playing = true;
        }

        public void Stop() { foreach (ParticleSystem ps in All()) ps.OnDisable(); }

        /// <summary>Runs it from the start for t seconds, then pauses it there.</summary>
        public void Simulate(float t) { foreach (ParticleSystem ps in All()) { ps.playing = false; ps.pausedAt = t; } }
    }

    public class Renderer : Component
    {
        Material own;
        public Material[] sharedMaterials { get; set; } = new Material[0];

        /// <summary>The renderer's own copy of its first material, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (own != null) return own;
                Material shared = sharedMaterials.FirstOrDefault();
                own = new Material(shared != null ? shared.shader : null);
                if (shared != null) { own.renderQueue = shared.renderQueue; own.mainTexture = shared.mainTexture; }
                sharedMaterials = new[] { own }.Concat(sharedMaterials.Skip(1)).ToArray();
                return own;
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class Animator : Behaviour
    {
        int stateHash, layer;
        float normalizedTime;
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            this.layer = layer;
            this.normalizedTime = normalizedTime;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly List<KeyValuePair<int, Touch>> pending = new List<KeyValuePair<int, Touch>>();

        /// <summary>For the host: a touch at this screen point, held during the next frame.</summary>
        public static void AddTouch(Vector2 position)
        {
            pending.Add(new KeyValuePair<int, Touch>(Time.frameCount + 1, new Touch { position = position }));
        }

        static readonly List<Touch> held = new List<Touch>();

        /// <summary>For the host: a finger held down at this screen point (in every frame) until ReleaseTouches.</summary>
        public static void HoldTouch(Vector2 position) { held.Add(new Touch { position = position }); }
        public static void ReleaseTouches() { held.Clear(); }

        public static Touch[] touches
        {
            get
            {
                pending.RemoveAll(p => p.Key < Time.frameCount);
                return pending.Where(p => p.Key == Time.frameCount).Select(p => p.Value).Concat(held).ToArray();
            }
        }

        internal static void Reset() { pending.Clear(); held.Clear(); }
    }

    public static class SystemInfo
    {
        /// <summary>Setting UNITY_DEVICE_ID; by default a hash of this machine's name.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 sha = SHA1.Create())
                {
                    string byName = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
                    return Settings.Get("UNITY_DEVICE_ID", byName);
                }
            }
        }
        /// <summary>Setting UNITY_DEVICE_MODEL, default "PC".</summary>
        public static string deviceModel { get { return Settings.Get("UNITY_DEVICE_MODEL", "PC"); } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }
}
