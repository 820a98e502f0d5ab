// Stand-in for what the engine draws and plays: Animator, Material, SpriteRenderer, Canvas,
// CanvasGroup, SphereCollider and audio. Nothing is drawn or heard: what a player would notice is printed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>
        /// An empty body: this stub drops the value, whereas Unity's Animator stores the bool
        /// parameter for its controller's transitions.
        /// </summary>
        public void SetBool(string name, bool value) { }

        /// <summary>
        /// Only prints the name here; Unity's SetTrigger sets the trigger parameter that the
        /// controller's transitions consume.
        /// </summary>
        public void SetTrigger(string name) => Engine.Log(this.name + " animates " + name);
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(string name) => this.name = name;

        public void SetFloat(string name, float value) => _floats[name] = value;

        public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>A screen: enabling or disabling it shows or hides it.</summary>
    public class Canvas : Behaviour
    {
        protected override void OnEnabledChanged() => Engine.Log("screen " + name + (enabled ? " shown" : " hidden"));
    }

    public class CanvasGroup : Component
    {
        private float _alpha = 1;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }
    }

    public class Collider : Behaviour { }

    /// <summary>Touches another when the distance between their positions is at most the two radii.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool loop, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones;
        public int priority = 128;
        public float volume = 1, pitch = 1, panStereo, spatialBlend, reverbZoneMix = 1, dopplerLevel = 1, spread, minDistance = 1, maxDistance = 500;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying => _playing && (loop || (Time.time - _startTime) * pitch < clip.length);

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            Engine.Log("plays " + clip.name);
        }

        public void Stop() => _playing = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
