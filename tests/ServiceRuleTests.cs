/*
 * Checks service rules: a Database keyed by each item's own Key, pooled SoundPlayer behaviour,
 * MusicController fades, a SaveController round trip and a GlobalVariableCounter. Private settings
 * are written by name through GameScene.Set, which returns the object so the calls chain, or by
 * reflection where a field's type isn't named here. Components are set up inside Engine.Load
 * callbacks. Clips last 0.5 s, so the Run spans place each check before or after a clip ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using static Frames;
using O = UnityEngine.Object;

/// <summary>
/// Supplies its Key to the database through IDatabaseItem&lt;int&gt;.
/// </summary>
public record Item(int Key, string Name) : IDatabaseItem<int>;

/// <summary>
/// A chunk the save test writes and expects back with both values and its type.
/// </summary>
[Serializable]
public class ScoreChunk : ISaveableData
{
    public int Wave;
    public string Player;
}

// Service rules: the keyed database, sound and music, saving, the global variable counter.
public class ServiceRuleTests : World
{
    static readonly Item A = new(1, "a"), B = new(2, "b");

    static string[] Names(Database<int, Item> db, params int[] keys) => keys.Select(key => db[key].Name).ToArray();

    [Fact]
    public void DatabaseFindsEntriesByTheirOwnKeyAndRefusesADuplicate()
    {
        // Items from Deserialized and a later Add are all found by their own keys, and a second
        // item with key 1 throws ArgumentException.
        var db = GameScene.Deserialized<int, Item>(A, B);
        db.Add(new Item(5, "e"));
        Assert.Equal(new[] { "a", "b", "e" }, Names(db, 1, 2, 5));
        Assert.Throws<ArgumentException>(() => db.Add(new Item(1, "again")));
    }

    [Fact]
    public void ForceRefreshRebuildsAKeyPerEntryTheLastOfARepeatWinning()
    {
        var keys = new List<int> { 7 };
        // Writes the private lists directly: two entries share key 1, and the key list holds a
        // stale 7. ForceRefresh rewrites that same list to one key per entry in entry order, 1, 1,
        // 2, and the later key-1 entry, again, wins the lookup.
        var db = GameScene.Set(GameScene.Set(new Database<int, Item>(), "_entries", new List<Item> { A, new Item(1, "again"), B }), "_keys", keys);
        db.ForceRefresh();
        Assert.Equal(new[] { 1, 1, 2 }, keys);
        Assert.Equal(new[] { "again", "b" }, Names(db, 1, 2));
    }

    [Fact]
    public void SerializingKeepsTheListsInStepWithItemsChangedAtRuntime()
    {
        // Runtime changes (remove 1, add 3, replace 2) must survive a save and reload through the
        // two callbacks, called here by hand, after which key 1 stays gone.
        var db = GameScene.Deserialized<int, Item>(A, B, new Item(4, "d"));
        db.Remove(1);
        db.Add(new Item(3, "c"));
        db[2] = new Item(2, "b2");
        db.OnBeforeSerialize();
        db.OnAfterDeserialize();
        Assert.Equal(new[] { "b2", "c", "d" }, Names(db, 2, 3, 4));
        Assert.False(db.Remove(1)); // the removed item doesn't come back
        // A cleared database also reloads empty.
        db.Clear();
        db.OnBeforeSerialize();
        db.OnAfterDeserialize();
        Assert.Empty(db);
    }

    /// <summary>
    /// 22050 samples at 44100 Hz, one channel.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false); // 0.5 s

    static bool[] Playing(IEnumerable<AudioSource> sources) => sources.Select(s => s.isPlaying).ToArray();

    // A sound player of clip "a" and its pool's sources.
    static (SoundPlayer, AudioSource[]) Sound(int pool, string whenFull, Action<SoundPlayer> set = null)
    {
        SoundPlayer s = null;
        // The behaviour field's enum type isn't named here, so reflection parses the string into
        // it.
        var field = typeof(SoundPlayer).GetField("_playWhenEmptyPoolBehaviour", BindingFlags.NonPublic | BindingFlags.Instance);
        Engine.Load(() =>
        {
            var origin = new GameObject("Sound").AddComponent<AudioSource>();
            // Sets the pool size and origin source inside Load, then picks out the sources named
            // AudioPoolElement once Load has run.
            s = GameScene.Set(GameScene.Set(origin.gameObject.AddComponent<SoundPlayer>(), "_audioSourcesPoolCount", pool), "_audioSourcePoolOrigin", origin);
            field.SetValue(GameScene.Set(s, "_audioClips", new[] { Clip("a") }), Enum.Parse(field.FieldType, whenFull));
            // An optional hook sets further fields inside the same Load callback.
            set?.Invoke(s);
        });
        return (s, O.FindObjectsOfType<AudioSource>().Where(source => source.name == "AudioPoolElement").ToArray());
    }

    [Fact]
    public void FullPoolWithForcePlayStealsTheOldestSource()
    {
        var (sound, pool) = Sound(2, "ForcePlay");
        sound.Play();
        Run(0.1f);
        sound.Play();
        Run(0.1f);
        // The pool is full at 0.2 s, so clip b takes the oldest source, started at 0; its old clip
        // a would have ended at 0.5, but b, started at 0.2, still plays at 0.6 s.
        GameScene.Set(sound, "_audioClips", new[] { Clip("b") }).Play();
        Assert.Equal(new[] { "b", "a" }, pool.Select(s => s.clip.name));
        Assert.Equal(new[] { true, true }, Playing(pool));
        Run(0.4f);
        Assert.True(pool[0].isPlaying); // the stolen source's old timer doesn't cut "b" short
    }

    [Theory]
    [InlineData("Queue", true)]
    [InlineData("Ignore", false)]
    public void FullPoolQueuesOrDropsTheRequest(string whenFull, bool playsAfterTheClipEnds)
    {
        // With one source, the second request at 0.1 s finds the pool full. By 0.7 s the first
        // clip ended at 0.5, so a queued request is playing while an ignored one has left silence.
        var (sound, pool) = Sound(1, whenFull);
        sound.Play();
        Run(0.1f);
        sound.Play();
        Run(0.6f);
        Assert.Equal(playsAfterTheClipEnds, pool[0].isPlaying);
    }

    [Fact]
    public void StopEndsTheOldestSoundAndStopAllEveryOne()
    {
        var (sound, pool) = Sound(2, "Queue");
        sound.Play();
        Run(0.1f);
        sound.Play();
        sound.Play(); // queued
        sound.Stop(); // a stop by call doesn't play the queued one
        // Stop ended the oldest source, started at 0, and left the one started at 0.1.
        Assert.Equal(new[] { false, true }, Playing(pool));
        sound.StopAll();
        Assert.Equal(new[] { false, false }, Playing(pool));
        Run(0.6f);
        Assert.Equal(new[] { false, false }, Playing(pool)); // no old timer plays the queued one
    }

    [Fact]
    public void InitPitchDiffersPerSourceAndAClipPlaysThroughAtItsPitch()
    {
        var (sound, pool) = Sound(2, "Ignore", s => GameScene.Set(GameScene.Set(s, "_pitchRandomizationType", 1), "_pitchRandomization", new Vector2(0.25f, 0.75f))); // Init
        // The two sources are expected to get different pitches once the player starts up.
        Assert.NotEqual(pool[0].pitch, pool[1].pitch);
        sound.Play();
        // At a pitch p of at most 0.75 the 0.5 s clip lasts 0.5 / p, at least about 0.67 s, so it
        // still plays at 0.6 s.
        Run(0.6f);
        Assert.True(pool[0].isPlaying); // 0.5 s of clip at a pitch under 0.75
    }

    [Fact]
    public void LoopWithClipRandomizationDrawsAClipAgainEachTimeOneEnds()
    {
        var (sound, pool) = Sound(1, "Ignore", s => GameScene.Set(GameScene.Set(s, "_loopSounds", true), "_loopWithClipRandomization", true));
        sound.Play();
        // After the first play the only clip left is b, so the draw when a ends at 0.5 s has to
        // pick b.
        GameScene.Set(sound, "_audioClips", new[] { Clip("b") });
        Run(0.6f);
        Assert.True(pool[0].isPlaying && pool[0].clip.name == "b");
    }

    // A music controller playing Dialogue, and its sources.
    static (MusicController, AudioSource[]) Music()
    {
        MusicController m = null;
        // One MusicData per MusicType, each with a clip named after its type, so sources can later
        // be told apart by clip name.
        var clips = Enum.GetValues<MusicType>().Select(type => GameScene.Set(GameScene.Set(new MusicController.MusicData(), "Key", type), "Clip", Clip(type.ToString())));
        Engine.Load(() => m = GameScene.Set(new GameObject("Music").AddComponent<MusicController>(), "_musicClips", GameScene.Deserialized<MusicType, MusicController.MusicData>(clips.ToArray())));
        m.Play(MusicType.Dialogue);
        // Returns every AudioSource in the scene; the tests expect exactly the controller's two.
        return (m, O.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void CrossFadeEndsOnTheNewClipAtFullVolume()
    {
        var (music, sources) = Music();
        // A 0.5 s cross-fade to Fight, over by the 0.6 s check.
        music.Play(MusicType.Fight, 0.5f);
        Run(0.6f);
        var byClip = sources.OrderBy(s => s.clip.name).ToArray(); // Dialogue, Fight
        Assert.Equal(new[] { false, true }, Playing(byClip));
        // The new clip is expected at full volume, to 3 decimals.
        Assert.Equal(1f, byClip[1].volume, 3);
    }

    [Fact]
    public void MusicStopSilencesBothSourcesEvenMidFade()
    {
        var (music, sources) = Music();
        // The stop comes at 0.5 s, halfway through a 1 s fade; a second later neither source
        // plays.
        music.Play(MusicType.Boss, 1);
        Run(0.5f);
        music.Stop();
        Run(1);
        Assert.Equal(new[] { false, false }, Playing(sources));
        Assert.False(music.IsPlaying);
    }

    [Fact]
    public void SaveThenLoadHandsEachChunkBackWithItsType()
    {
        var chunks = new List<string>();
        Action<Type, object> hear = (type, chunk) => chunks.Add(type.Name + (chunk is ScoreChunk c ? $" {c.Wave} {c.Player}" : ""));
        // The event is static, so the listener comes off before the assertions.
        SaveController.DataChunkLoaded += hear;
        // Two chunks of one type are saved under one name and loaded back; each should return in
        // saved order with its values.
        SaveController.Save("rule-tests", new ISaveableData[] { new ScoreChunk { Wave = 2, Player = "Elen" }, new ScoreChunk { Wave = 5, Player = "Tommy" } });
        SaveController.Load("rule-tests");
        SaveController.DataChunkLoaded -= hear;
        Assert.Equal(new[] { "ScoreChunk 2 Elen", "ScoreChunk 5 Tommy" }, chunks);
        Assert.True(SaveController.SaveLoaded);
    }

    [Fact]
    public void CounterShowsTheNamedValueWithPrefixAndSuffixOnceThereIsOne()
    {
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        // The text starts as a dash, so any early update by the counter would show.
        text.text = "-";
        GlobalVariableCounter counter = null;
        // Sets the variable name, suffix and text target; the prefix comes later, through the
        // public Prefix, after a step.
        Engine.Load(() => counter = GameScene.Set(GameScene.Set(GameScene.Set(new GameObject("Counter").AddComponent<GlobalVariableCounter>(),
            "_globalVariable", "rules.wave"), "_suffix", "/3"), "_text", text));
        Engine.Step();
        counter.Prefix = "Wave ";
        // Until the variable has a value the text is left alone, even after the prefix changes.
        Assert.Equal("-", text.text);
        GlobalVariables.Set("rules.wave", 1);
        // Each Set updates the text at once, with no step in between.
        Assert.Equal("Wave 1/3", text.text);
        GlobalVariables.Set("rules.wave", 2);
        Assert.Equal("Wave 2/3", text.text);
    }
}
