/*
 * Plays random clips from a fixed pool of AudioSources, each a child object copying settings from
 * an origin source. PrepareAndPlay takes the first idle element or, if every element is busy,
 * drops, queues or steals one. It then picks a clip, applies per-play randomization and, unless
 * the source loops without clip randomization, starts PlayingSound to release the element when the
 * clip ends. A natural release then starts a queued play or the next clip of a clip-randomized
 * loop. Pitch and volume can be randomized once at creation, on each play or every frame.
 */
using System.Collections;
using System.Linq;
using NaughtyAttributes;
using UnityEngine; 
using UnityEngine.Audio;

public class SoundPlayer : MonoBehaviour
{
    /// <summary>
    /// Number of pooled sources created in Awake; the inspector limits it to 1..16.
    /// </summary>
    [SerializeField] [Range(1, 16)] private int _audioSourcesPoolCount = 4;
    /// <summary>
    /// Each play indexes a random entry, so at least one clip is needed.
    /// </summary>
    [SerializeField] private AudioClip[] _audioClips;
    /// <summary>
    /// Looping sources start the PlayingSound coroutine only with _loopWithClipRandomization, so
    /// otherwise Playtime randomization and automatic release never happen for them.
    /// </summary>
    [SerializeField][Tooltip("Pitch Randomization Type in Runtime will not be enabled in loops without clip randomization")] private bool _loopSounds;
    
    [Header("Pool")]
    [SerializeField] private AudioSource _audioSourcePoolOrigin;
    /// <summary>
    /// Decides what PrepareAndPlay does when every element is playing.
    /// </summary>
    [SerializeField] private EmptyPoolBehaviour _playWhenEmptyPoolBehaviour;

    [Header("Randomization")]
    [SerializeField] private AudioRandomizationType _pitchRandomizationType;
    /// <summary>
    /// Range as (min, max); a randomized pitch lands between x and y.
    /// </summary>
    [SerializeField] [HideIf("_pitchRandomizationType", AudioRandomizationType.None)] private Vector2 _pitchRandomization = Vector2.one;
    [SerializeField] private AudioRandomizationType _volumeRandomizationType;
    [SerializeField] [HideIf("_volumeRandomizationType", AudioRandomizationType.None)] private Vector2 _volumeRandomization = Vector2.one;
    [SerializeField] [ShowIf("_loopSounds")] private bool _loopWithClipRandomization;
    
    /// <summary>
    /// An element stays IsPlaying until Stop runs, either from PlayingSound once the clip has
    /// played through at its pitch or from an external call.
    /// </summary>
    private AudioSourcePoolElement[] _audioSources;
    /// <summary>
    /// Plays requested while the pool was full under Queue; each natural finish of an element
    /// starts one of them.
    /// </summary>
    private int _queuedPlayCount;

    /// <summary>
    /// Pool slot state: PlayTime is the Time.time the slot started playing (0 when idle) and is
    /// used to find the oldest playing element, and PlayingRoutine is the coroutine that will
    /// release the slot.
    /// </summary>
    [System.Serializable]
    private class AudioSourcePoolElement
    {
        public AudioSource AudioSource;
        public bool IsPlaying;
        public float PlayTime;
        public Coroutine PlayingRoutine;
    }

    /// <summary>
    /// Sets when pitch or volume is randomized: never, once at pool creation, at each play, or
    /// every frame during playback.
    /// </summary>
    private enum AudioRandomizationType
    {
        None,
        Init,
        AudioPlay,
        Playtime
    }
    
    /// <summary>
    /// ForcePlay steals the oldest element, Queue defers the play until an element finishes on its
    /// own, and Ignore drops it.
    /// </summary>
    private enum EmptyPoolBehaviour
    {
        ForcePlay,
        Queue,
        Ignore
    }

    /// <summary>
    /// Builds the pool; Init randomization happens here once per source and is not repeated at
    /// play.
    /// </summary>
    private void Awake()
    {
        _audioSources = new AudioSourcePoolElement[_audioSourcesPoolCount];

        for (int i = 0; i < _audioSourcesPoolCount; i++)
        {
            var copy = CreateAudioSourceCopy(_audioSourcePoolOrigin, new GameObject("AudioPoolElement"));
            copy.transform.parent = transform;
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
            copy.playOnAwake = false;
            copy.loop = _loopSounds;

            _audioSources[i] = new AudioSourcePoolElement
            {
                AudioSource = copy, 
                IsPlaying  = false, 
                PlayTime = 0f
            };

            if (_pitchRandomizationType == AudioRandomizationType.Init)
                RandomizePitch(_audioSources[i].AudioSource);
            if (_volumeRandomizationType == AudioRandomizationType.Init)
                RandomizeVolume(_audioSources[i].AudioSource);
        }
    }

    public void Play()
    {
        PrepareAndPlay();
    }
    
    public void Play(Transform point)
    {
        Play(point.position);
    }
    
    /// <summary>
    /// Moves the source only after it starts; a null result (pool full under Ignore or Queue)
    /// leaves nothing to move, and a queued play later starts at the pool's local origin.
    /// </summary>
    public void Play(Vector3 position)
    {
        var element = PrepareAndPlay();
        
        if (element != null)
            element.AudioSource.transform.position = position;
    }

    /// <summary>
    /// Stops the earliest-started playing element. Idle elements have PlayTime 0 and sort first, so
    /// the IsPlaying filter skips them.
    /// </summary>
    public void Stop()
    {
        var element = _audioSources.OrderBy(source => source.PlayTime).FirstOrDefault(source => source.IsPlaying);
        
        if (element != null)
            Stop(element, true);
    }
    
    /// <summary>
    /// Each stop is external, so no queued play or looped clip starts in response.
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < _audioSources.Length; i++)
        {
            if (_audioSources[i].IsPlaying)
                Stop(_audioSources[i], true);
        }
    }

    private AudioSourcePoolElement PrepareAndPlay()
    {
        // Takes the first idle element in pool order, so lower slots are reused first.
        var element = _audioSources.FirstOrDefault(source => source.IsPlaying == false);

        if (element == null)
        {
            switch(_playWhenEmptyPoolBehaviour)
            {
                case EmptyPoolBehaviour.Ignore:
                    return null;
                case EmptyPoolBehaviour.Queue:
                    // The request is only counted; it plays later when a PlayingSound finishes,
                    // not on a public Stop.
                    _queuedPlayCount++;
                    return null;
                case EmptyPoolBehaviour.ForcePlay:
                    // Steals the source started earliest, stopping it and its old PlayingSound
                    // coroutine first.
                    element = _audioSources.OrderBy(source => source.PlayTime).First();
                    Stop(element, true);
                    break;
            }
        }

        // The start time orders elements for Stop and for ForcePlay stealing.
        element.PlayTime = Time.time;
        element.IsPlaying = true;
        
        var clip = _audioClips[Random.Range(0, _audioClips.Length)];
        
        element.AudioSource.clip = clip;
        
        if (_pitchRandomizationType == AudioRandomizationType.AudioPlay)
            RandomizePitch(element.AudioSource);
        if (_volumeRandomizationType == AudioRandomizationType.AudioPlay)
            RandomizeVolume(element.AudioSource);
        
        element.AudioSource.Play();
        
        // Non-looping sounds and clip-randomized loops need PlayingSound to release the element,
        // and in the loop case to start the next clip; plain loops play until stopped.
        if (!_loopSounds || _loopWithClipRandomization)
            element.PlayingRoutine = StartCoroutine(PlayingSound(element, clip.length));

        return element;
    }

    /// <summary>
    /// Releases an element. calledExternally is true for public stops and for ForcePlay stealing,
    /// and false only when the call comes from PlayingSound.
    /// </summary>
    private void Stop(AudioSourcePoolElement element, bool calledExternally = false)
    {
        element.IsPlaying = false;
        element.PlayTime = 0f;
        element.AudioSource.transform.localPosition = Vector3.zero;
        element.AudioSource.Stop();
        
        // An external stop also ends the element's PlayingSound, so it can't stop a later clip.
        if (calledExternally && element.PlayingRoutine != null)
            StopCoroutine(element.PlayingRoutine);
        
        // Only a natural finish passes the turn on, and one queued play takes priority over
        // continuing a clip-randomized loop. The new play may reuse this same element, since it is
        // now idle.
        if (!calledExternally)
        {
            if (_queuedPlayCount > 0)
            {
                _queuedPlayCount--;
                PrepareAndPlay();
            }
            else if (_loopWithClipRandomization)
                PrepareAndPlay();
        }
    }
    
    /// <summary>
    /// Waits as long as the clip takes at the source's pitch, then releases the element.
    /// </summary>
    private IEnumerator PlayingSound(AudioSourcePoolElement element, float length)
    {
        bool randomizePitch = _pitchRandomizationType == AudioRandomizationType.Playtime;
        bool randomizeVolume = _volumeRandomizationType == AudioRandomizationType.Playtime;

        if (randomizePitch || randomizeVolume)
        {
            // Advancing by deltaTime times the current pitch tracks the clip's position while
            // pitch changes every frame; for example, a 2 s clip held at pitch 2 ends after about
            // 1 s.
            for (float i = 0; i < length; i += Time.deltaTime * element.AudioSource.pitch)
            {
                if (randomizePitch)
                    RandomizePitch(element.AudioSource);
                if (randomizeVolume)
                    RandomizeVolume(element.AudioSource);

                yield return null;
            }
        }
        else
        {
            // With a fixed pitch, a 3 s clip at pitch 1.5 lasts 2 s of game time.
            yield return new WaitForSeconds(length / element.AudioSource.pitch);
        }
        
        Stop(element);
    }

    private void RandomizePitch(AudioSource source)
    {
        // PerlinNoise of Time.time varies smoothly between calls; each source reads its own row,
        // half a step off the grid whose points all give the same noise, so sources randomized in
        // the same frame differ. For example, with range (0.8, 1.2) and noise 0.5, the pitch is 1.0.
        source.pitch = Mathf.PerlinNoise(Time.time, source.GetInstanceID() + 0.5f) * (_pitchRandomization.y - _pitchRandomization.x) + _pitchRandomization.x;
    }
    
    /// <summary>
    /// Uses the same noise arguments as RandomizePitch mapped onto the volume range, so pitch and
    /// volume randomized for one source in the same frame get the same noise value and move
    /// together.
    /// </summary>
    private void RandomizeVolume(AudioSource source)
    {
        source.volume = Mathf.PerlinNoise(Time.time, source.GetInstanceID() + 0.5f) * (_volumeRandomization.y - _volumeRandomization.x) + _volumeRandomization.x;
    }
    
    
    /// <summary>
    /// Copies a fixed set of properties onto a new AudioSource on target; the caller then sets
    /// parent, transform, playOnAwake and loop.
    /// </summary>
    private AudioSource CreateAudioSourceCopy(AudioSource origin, GameObject target)
    {
        var newAudioSource = target.AddComponent<AudioSource>();
        
        newAudioSource.outputAudioMixerGroup = origin.outputAudioMixerGroup;
        newAudioSource.bypassEffects = origin.bypassEffects;
        newAudioSource.bypassListenerEffects = origin.bypassListenerEffects;
        newAudioSource.bypassReverbZones = origin.bypassReverbZones;
        newAudioSource.priority = origin.priority;
        newAudioSource.panStereo = origin.panStereo;
        newAudioSource.spatialBlend = origin.spatialBlend;
        newAudioSource.reverbZoneMix = origin.reverbZoneMix;
        newAudioSource.dopplerLevel = origin.dopplerLevel;
        newAudioSource.spread = origin.spread;
        newAudioSource.rolloffMode = origin.rolloffMode;
        newAudioSource.minDistance = origin.minDistance;
        newAudioSource.maxDistance = origin.maxDistance;

        return newAudioSource;
    }
}
