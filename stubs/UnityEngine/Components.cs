// Stand-in for UnityEngine's built-in components: audio, animation, particles, meshes, renderers,
// lights, cameras and text meshes. Unity can't run here; nothing is drawn or heard, and each keeps
// the state that the scripts and the start program read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend;
        float playingUntil = -1;
        /// <summary>The last clip PlayOneShot was given, and its volume scale.</summary>
        public AudioClip lastOneShot;
        public float lastOneShotVolume;
        /// <summary>True from Play until the clip's length has passed in real time.</summary>
        public bool isPlaying => clip && isActiveAndEnabled && Time.unscaledTime < playingUntil;
        public void Play() { playingUntil = clip ? Time.unscaledTime + clip.length : -1; }
        public void Stop() { playingUntil = -1; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { lastOneShot = clip; lastOneShotVolume = volumeScale; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetFloat(string name, float v) { parameters[name] = v; }
        public void SetInteger(string name, int v) { parameters[name] = v; }
        public void SetBool(string name, bool v) { parameters[name] = v; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
    }

    public class Animation : Behaviour
    {
        /// <summary>The name of the clip last played ("" for the default clip, null until one plays).</summary>
        public string lastPlayed { get; private set; }
        public bool Play() { lastPlayed = ""; return true; }
        public bool Play(string clip) { lastPlayed = clip; return true; }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection, normal;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, rotation3D;
            public float startSize;
            public Color startColor;
        }
        public bool isPlaying { get; private set; }
        public Particle[] particles = new Particle[0];
        /// <summary>Set by Play to the colliders it starts in or on, which its particles pass through; null once they have flown.</summary>
        internal Collider[] startedIn;
        RaycastHit hit;
        public void Play(bool withChildren = true) { isPlaying = true; startedIn = Physics.OverlapSphere(transform.position, 1e-3f, ~0); }
        public void Stop() { isPlaying = false; }
        public void SetParticles(Particle[] ps, int size) { particles = ps.Take(size).ToArray(); }

        /// <summary>The particles fly along the system's forward up to 5 units; the first solid collider met gets the hit.</summary>
        internal void Fly()
        {
            Physics.ParticleCast(transform.position, transform.forward, 5, startedIn, out hit);
            startedIn = null;
            if (!hit.collider) return;
            foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Call(mb, "OnParticleCollision", hit.collider.gameObject);
        }

        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> events)
        {
            if (!hit.collider || hit.collider.gameObject != other) return 0;
            events.Clear();
            events.Add(new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal });
            return 1;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Bounds bounds;
        /// <summary>Appends each instance's vertices, moved through its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
        {
            vertices = combine.SelectMany(c => c.mesh.vertices.Select(v => useMatrices ? c.transform.MultiplyPoint3x4(v) : v)).ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh ? sharedMesh : sharedMesh = new Mesh(); set => sharedMesh = value; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public LightShadows shadows = LightShadows.Soft; }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Matrix4x4 projectionMatrix = Matrix4x4.identity;
    }

    public class TextMesh : Component { public string text = ""; }

    public class Sprite : Object { }
}
