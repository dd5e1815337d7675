// Stand-in for Unity's built-in components and assets (Camera, colliders, CharacterController, Animator,
// ParticleSystem, AudioSource, AudioClip, TextAsset, Resources): plain behaviour, printed where a player would see or hear it.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect = 16f / 9f;
    }

    /// <summary>An axis-aligned box around the transform's position plus center.</summary>
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        internal virtual Vector3 HalfSize() => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 HalfSize() => size / 2;
    }

    /// <summary>Moves its transform, standing on the ground at y = 0, without colliding with anything else.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 velocity { get; private set; }

        public CharacterController() { center = new Vector3(0, 1, 0); }
        internal override Vector3 HalfSize() => new Vector3(radius, height / 2, radius);

        public void Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            if (to.y < 0) to.y = 0;
            transform.position = to;
            velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// Keeps its parameters and a current state: "Normal" when enabled, or the state a trigger names. A state's
    /// clip is the events added for it, called on the object's scripts in scaled time; at its last event a
    /// triggered state goes back to "Normal".
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] private List<(string state, float time, string function, object argument)> events = new List<(string, float, string, object)>();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private string state;
        private float clipTime = -1;

        /// <summary>The stand-in's own: an event of the clip that the state plays.</summary>
        public void AddEvent(string state, float time, string function, object argument = null) => events.Add((state, time, function, argument));

        public void SetTrigger(string name)
        {
            Engine.Print($"{Engine.PathOf(gameObject)} animator {name}");
            if (events.Any(e => e.state == name)) Play(name);
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };

        internal override void Enabled() => Play("Normal");

        void Play(string name)
        {
            state = name;
            clipTime = -1;
        }

        internal override void Tick()
        {
            var clip = events.Where(e => e.state == state).ToList();
            if (clip.Count == 0) return;
            float from = clipTime;
            clipTime = from < 0 ? 0 : from + Time.deltaTime;
            foreach (var e in clip)
            {
                if (e.time > from && e.time <= clipTime)
                    Engine.SendAll(gameObject, e.function, e.argument == null ? new object[0] : new[] { e.argument });
                if (state != clip[0].state) return;
            }
            if (clipTime >= clip.Max(e => e.time) && state != "Normal") { state = "Normal"; clipTime = float.MaxValue; }
        }
    }

    public class ParticleSystem : Component
    {
        private float rate = -1;

        public EmissionModule emission => new EmissionModule { system = this };
        public void Play() => Engine.Print($"{Engine.PathOf(gameObject)} particles play");
        public void Stop() => Engine.Print($"{Engine.PathOf(gameObject)} particles stop");

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public float rateOverTime
            {
                get => system.rate;
                set
                {
                    if (system.rate != value) Engine.Print($"{Engine.PathOf(system.gameObject)} emission {value}");
                    system.rate = value;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays in real time, as sound does under a slowed timeScale.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake;
        [SerializeField] private float sourceVolume = 1;
        private float startedAt = float.NaN;

        public float volume
        {
            get => sourceVolume;
            set
            {
                if (isPlaying && value != sourceVolume) Engine.Print($"{clip.name} volume {value:0.##}");
                sourceVolume = value;
            }
        }

        public bool isPlaying => !float.IsNaN(startedAt) && (loop || Time.unscaledTime - startedAt < clip.length);

        public void Play()
        {
            if (clip == null) return;
            startedAt = Time.unscaledTime;
            Engine.Print($"sound {clip.name} volume {volume:0.##}{(loop ? " looping" : "")}");
        }

        internal override void Enabled()
        {
            if (playOnAwake) Play();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Assets are files under Resources/ beside the program; a text asset is a .txt file.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }
}
