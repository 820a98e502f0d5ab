/*
 * Plays looping music through two AudioSources, either cutting straight to a clip or cross-fading
 * into it. Awake creates both sources routed to the mixer group and sets Initialized, which every
 * public method checks. Play without a time stops everything and plays the clip on _source1. Play
 * with a time starts FadeMusic, which swaps the sources so the old music fades out on _source2
 * while the new clip fades in on _source1. Starting any play cancels a fade in progress.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Audio;

public class MusicController : Singleton<MusicController>
{
    [SerializeField] private Database<MusicType, MusicData> _musicClips = new Database<MusicType, MusicData>();
    
    [SerializeField] private AudioMixerGroup _audioMixerGroup;
    [SerializeField] private bool _playOnStart;
    [ShowIf("_playOnStart")][SerializeField] private MusicType _defaultClip;
    
    private AudioSource _source1;
    private AudioSource _source2;
    private Coroutine _fade;
    
    public bool Initialized { get; private set; }
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Database entry; Key is the MusicType the clip is looked up by.
    /// </summary>
    [System.Serializable]
    public class MusicData : IDatabaseItem<MusicType>
    {
        [field: SerializeField] public MusicType Key { get; private set; }
        [field: SerializeField] public AudioClip Clip { get; private set; }
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        _source1 = gameObject.AddComponent<AudioSource>();
        _source1.volume = 1;
        _source1.outputAudioMixerGroup = _audioMixerGroup;
        _source1.loop = true;
                
        _source2 = gameObject.AddComponent<AudioSource>();
        _source2.volume = 1;
        _source2.outputAudioMixerGroup = _audioMixerGroup;
        _source2.loop = true;

        Initialized = true;
    }

    private void Start()
    {
        if (_playOnStart)
            Play(_defaultClip);
    }

    public void Play(MusicType clip)
    {
        if (!Initialized)
            return;

        // Stopping a running fade keeps it from changing volumes after the hard switch. Both
        // volumes reset to 1 because a stopped fade can leave them partly faded.
        if (_fade != null)
            StopCoroutine(_fade);

        _source1.Stop();
        _source1.volume = 1;
        _source2.Stop();
        _source2.volume = 1;
        _source1.clip = _musicClips[clip].Clip;
        _source1.Play();
        
        IsPlaying = true;
    }

    public void Play(MusicType clip, float fadeTime)
    {
        if (!Initialized)
            return;

        if (_fade != null)
            StopCoroutine(_fade);

        _fade = StartCoroutine(FadeMusic(clip, fadeTime));

        IsPlaying = true;
    }

    public void Stop()
    {
        if (!Initialized)
            return;

        _source1.Stop();
        _source2.Stop();

        IsPlaying = false;
    }

    private IEnumerator FadeMusic(MusicType clip, float fadeTime)
    {
        (_source2, _source1) = (_source1, _source2);

        _source1.volume = 0;
        _source1.clip = _musicClips[clip].Clip;
        _source1.Play();

        float source2StartVolume = _source2.volume;
        // Volume moves by 1/fadeTime per second. For fadeTime 2 at 60 fps, i grows by about 0.0083
        // per frame and the fade takes about 2 seconds.
        float fadeSpeed = 1 / fadeTime;

        for (float i = 0f; i < 1f; i += Time.deltaTime * fadeSpeed)
        {
            _source1.volume = i;
            // The old source fades from whatever volume it had, so a fade that interrupted another
            // continues from there instead of jumping back to full.
            _source2.volume = Mathf.Lerp(source2StartVolume, 0, i);

            yield return null;
        }

        // The loop stops before i reaches 1, so the new clip is set to full volume.
        _source1.volume = 1;
        _source2.Stop();

        // A null _fade means no fade is running, and Play then has nothing to stop.
        _fade = null;
    }
}
