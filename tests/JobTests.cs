/*
 * Plays the example's game through a Commands runner with scripted player input ("wait", "click",
 * "press", "hold" lines), then checks scene objects, static picks and printed output. Each test
 * gets World's reset engine, default picks and fixed random seed. The private helpers build on
 * Commands.Hold and Commands.Wait: JumpDash and Go drive a SphereMovement by its keys, Delta
 * supplies Go's signed angle, Node reads expected dialogue from story.yarn, Height measures a
 * player's distance from the sphere's surface, and Printed captures console output around a block
 * of commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test per job of the game, each played through the example's scene with the keys a player presses.</summary>
public class JobTests : World
{
    /// <summary>
    /// Switching menus is given 0.6 s to settle; after 10 s idle the splash text's alpha, sampled
    /// 0.1 s apart, must be nonzero and changing. Once in the game, Escape, a Settings click and 11
    /// s idle must leave only the game screen shown.
    /// </summary>
    [Fact]
    public void Menus_SettingsAndBack_IdleSplashPulses_AnyKeyIntoGameWhichStays()
    {
        var (s, c) = Play("wait 0.1", "click Settings", "wait 0.6");
        Assert.True(s.Settings.Canvas.enabled && !s.MainMenu.Canvas.enabled);
        Run(c, "click Back", "wait 0.6");
        Assert.True(s.MainMenu.Canvas.enabled && !s.Settings.Canvas.enabled);

        c.Run("wait 10"); // idle on the menu: the splash cross-fades in
        var text = s.SplashText.GetComponent<CanvasGroup>();
        var alpha = text.alpha;
        c.Run("wait 0.1");
        Assert.True(s.Splash.Canvas.enabled && alpha > 0 && text.alpha != alpha);
        c.Run("wait 0.4");
        Assert.False(s.MainMenu.Canvas.enabled);

        Run(c, "press Space", "wait 0.6");
        Assert.True(s.Game.Canvas.enabled && !s.Splash.Canvas.enabled);
        Run(c, "press A", "press Escape", "click Settings", "wait 11");
        Assert.True(s.Game.Canvas.enabled && !s.Splash.Canvas.enabled && !s.MainMenu.Canvas.enabled && !s.Settings.Canvas.enabled);
    }

    [Fact]
    public void CharacterSelection_CycleSkipsOthersPick_BothConfirmStartsWithThoseCharacters()
    {
        // Player1's picker starts on Jeannie and Player2's on James, the picks World sets.
        var (s, c) = Play("wait 0.1", "click Play", "wait 1");
        var shown = new List<CharacterType>();
        for (int i = 0; i < 4; i++)
        {
            c.Run("press D");
            shown.Add(s.Picker1.Characters.Single(ch => ch.gameObject.activeSelf).Type);
        }
        // From Jeannie, skipping James whom Player2's picker shows.
        Assert.Equal(new[] { CharacterType.Tommy, CharacterType.Elen, CharacterType.Jeannie, CharacterType.Tommy }, shown);

        Run(c, "press W", "press I", "wait 0.1");
        Assert.False(s.Picker1.CharactersHolder.activeSelf || s.Picker2.CharactersHolder.activeSelf);
        Assert.Equal((CharacterType.Tommy, CharacterType.James), (Character.Player1, Character.Player2));
        Assert.True(s.Player1.gameObject.activeSelf && s.Player2.gameObject.activeSelf);
        Assert.Equal(CharacterType.Tommy, s.Player1.GetComponent<PlayerCharacterSelector>().Character.Type);
        Assert.Equal(CharacterType.James, s.Player2.GetComponent<PlayerCharacterSelector>().Character.Type);
    }

    /// <summary>
    /// During a wave, Q leaves Player1 outside; after StartBoss it moves Player1 inside and shows
    /// the hint, and U moves Player2, who starts inside, out, which hides the hint once both have
    /// swapped.
    /// </summary>
    [Fact]
    public void Moving_RunJumpDash_SwapOnlyOnceAllowed_HintHidesWhenBothSwapped()
    {
        var (s, c) = Play(ToFirstWave);
        c.Run("hold A 0.5");
        // Precision 0 compares after rounding to whole degrees.
        Assert.Equal(330, s.Player1.Position, 0);
        Run(c, "press W", "wait 0.2");
        Assert.True(Height(s, s.Player1) > 0.5f);
        c.Run("press S");
        Assert.True(s.Player1.IsDashing);
        Run(c, "wait 0.3", "press Q");
        Assert.True(s.Player1.IsGrounded && Height(s, s.Player1) < 0.01f && !s.Player1.Inside);

        s.Waves.StartBoss();
        Run(c, "wait 0.1", "press Q");
        Assert.True(s.Player1.Inside && s.WarpHint.activeSelf);
        c.Run("press U");
        Assert.True(!s.Player2.Inside && !s.WarpHint.activeSelf);
    }

    /// <summary>
    /// A dash by a player on the enemy's side kills it, while one from the other side only stuns it
    /// and throws the player on that side higher than a plain jump.
    /// </summary>
    [Fact]
    public void DashReactions_KillSameSide_StunOtherSide_LaunchOtherSidePlayer()
    {
        var (s, c) = Play(ToFirstWave);
        Run(c, "wait 1.5");
        JumpDash(c, s.Player1); // the first enemy, outside like Player1
        Assert.Empty(Object.FindObjectsOfType<Enemy>());

        // Player2 waits inside at 270, Player1 outside at 285 dashes as the second enemy (inside, from 300) passes.
        Run(c, "hold J 1.5", "hold A 1.25", "wait 1.25");
        JumpDash(c, s.Player1);
        var enemy = Object.FindObjectsOfType<Enemy>().Single();
        Assert.True(enemy.Stunned && enemy._movement.Inside);
        var peak = 0f;
        // Ninety steps of 1/60 s sample 1.5 s of Player2's height, keeping the highest.
        for (int frame = 0; frame < 90; frame++, c.Wait(1 / 60f))
            peak = Math.Max(peak, Height(s, s.Player2));
        Assert.True(peak > 1.7f, "peak " + peak); // a plain jump (force 8) peaks at 1.63
    }

    /// <summary>
    /// A touch takes 0.1 of Player1's bar and grants invulnerability. A stunned enemy touched after
    /// that has ended costs nothing, and running into it for 60 s must end the game, so Running
    /// turns false.
    /// </summary>
    [Fact]
    public void EnemiesAndLife_TouchCostsDamage_StunnedHarmless_NoLifeIsGameOver()
    {
        var (s, c) = Play(ToFirstWave);
        c.Run("wait 3"); // the first enemy walks into Player1
        Assert.Equal(0.9f, s.LifeBar1.fillAmount, 3);
        Assert.True(s.Life1.Invulnerability);

        c.Run("hold J 2"); // Player2 runs under it and stuns it from inside
        JumpDash(c, s.Player2);
        Assert.True(Object.FindObjectsOfType<Enemy>().Single().Stunned);
        Run(c, "wait 0.5", "hold A 0.9"); // Player1, no longer invulnerable, walks into it
        Assert.False(s.Life1.Invulnerability);
        Assert.Equal(0.9f, s.LifeBar1.fillAmount, 3);

        c.Run("hold D 60"); // running against it, Player1 meets it again and again
        Assert.False(c.Running);
    }

    [Fact]
    public void WavesAndStory_ClearedWaveCutscenesRiddleChoice_RepairsAndStartsWave2()
    {
        var (s, c) = Play(ToFirstWave);
        c.Run("wait 3"); // the first enemy hurts Player1, who kills it as it passes
        JumpDash(c, s.Player1);
        c.Run("wait 7"); // Player2 kills the second, inside
        JumpDash(c, s.Player2);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(0.9f, s.LifeBar1.fillAmount, 3);

        var story = Printed(() => Run(c, "wait 1", "press E", "wait 0.1", "press O", "wait 0.1", "press E", "wait 0.1", "press E", "wait 0.1"));
        // Lines of 9 characters or fewer become empty and are dropped by the filter, since no name
        // prefix matches them.
        var said = story.Split('\n').Select(line => line.Length > 9 ? line.Substring(9).Trim() : "") // past the time
            .Where(line => Enum.GetNames<CharacterType>().Any(name => line.StartsWith(name + ":")));
        // Only lines spoken by a character are compared, in node order: Jeannie's, James's, then
        // the riddle for that pair.
        Assert.Equal(Node("Wave1_Jeannie").Concat(Node("Wave1_James")).Concat(Node("Wave1_Riddle_James_Jeannie")), said);
        Assert.True(s.Choice.active);
        Assert.Equal(("Sun", "Moon"), (s.Choice.t1.text, s.Choice.t2.text));

        // Standing both players at 270 picks the left option; that closes the choice, refills the
        // life bar and spawns wave 2's first enemy near 200.
        Go(c, s.Player1, 270); // both stand at the left option
        Go(c, s.Player2, 270);
        Assert.False(s.Choice.active);
        Assert.Equal(1f, s.LifeBar1.fillAmount);
        var wave2 = Object.FindObjectsOfType<Enemy>().Single();
        Assert.InRange(wave2._movement.Position, 200, 210); // wave 2's first, outside from 200
    }

    [Fact]
    public void Boss_PartsHurt_DashAtSpotHurtsMoreFromHigher_DeathPlaysOutro()
    {
        var (s, c) = Play(ToFirstWave);
        s.Waves.StartBoss();
        // Player2 loses 0.05 of the bar when the EasyBottomHurt collider appears.
        c.Run("wait 4.6"); // 3 s, then the first attack (EasyBottom, inside at 180) winds up for 1.5 s
        Assert.Contains(Object.FindObjectsOfType<SphereCollider>(), hurt => hurt.name == "EasyBottomHurt");
        Assert.Equal(0.95f, s.LifeBar2.fillAmount, 3); // it hurts Player2, who stands there

        var drops = new List<float>(); // HP lost per dash: the first from low, the rest from high
        var printed = Printed(() =>
        {
            // Polls every 0.1 s until the boss dies, the game ends or the clock passes 120 s, so a
            // boss that never dies cannot loop forever.
            while (s.Boss.HP > 0 && c.Running && Time.time < 120)
            {
                c.Wait(0.1f);
                if (!s.DamageSpot.activeSelf)
                    continue;
                var spot = s.SphereMaterial.GetFloat("_DamageSpotPos");
                // The player with the smaller absolute angle to the spot is sent; on a tie Player2
                // goes.
                var player = Math.Abs(Delta(s.Player1, spot)) < Math.Abs(Delta(s.Player2, spot)) ? s.Player1 : s.Player2;
                Go(c, player, spot); // the nearer player runs to the spot and dashes while it shows
                while (s.DamageSpot.activeSelf && s.Boss.HP > 0)
                {
                    var hp = s.Boss.HP;
                    // The first dash leaves after 0.1 s in the air and the rest after 0.4 s, so
                    // drops[1] > drops[0] checks that a higher dash hurts more.
                    JumpDash(c, player, drops.Count == 0 ? 0.1f : 0.4f);
                    drops.Add(hp - s.Boss.HP);
                }
            }
        });
        Assert.True(drops[0] > 0 && drops[1] > drops[0], string.Join(" ", drops));
        Assert.True(s.Boss.HP <= 0 && s.Outro.activeSelf && s.Runner.IsDialogueRunning);
        Assert.Contains(Node("Outro_James_Jeannie")[0], printed);
        c.Wait(4); // the damage window closes
    }

    [Fact]
    public void Camera_FocusPlayer1EasesZoomAndFollows_CenterTargetClampedMidpoint()
    {
        // The first eight lines end with the intro's closing E; 2.1 s later the zoom toward
        // Player1 is mid-ease, between 4.1 and 6.8.
        var (s, c) = Play(ToFirstWave.Take(8).Append("wait 2.1").ToArray()); // intro said; Player1's cutscene begins
        Assert.InRange(s.VirtualCamera.m_Lens.OrthographicSize, 4.1f, 6.8f);
        c.Run("wait 1");
        Assert.Equal(4f, s.VirtualCamera.m_Lens.OrthographicSize);
        Assert.Equal(s.Player1.transform.position, s.VirtualCamera.transform.position);

        Run(c, "press E", "wait 0.2", "press O", "hold A 1.5"); // back to the centre; Player1 runs to 270
        var middle = (s.Player1.transform.position + s.Player2.transform.position) * 0.5f;
        Assert.True(middle.magnitude > 3);
        // The players' midpoint lies more than 3 from the origin, so the target must sit in its
        // direction at exactly 2, the clamp's limit.
        Assert.Equal(middle.normalized * 2, s.CameraTarget.transform.position);
        Assert.Equal(s.CameraTarget.transform.position, s.VirtualCamera.transform.position);
        Assert.Equal(6.86f, s.VirtualCamera.m_Lens.OrthographicSize, 3);
    }

    /// <summary>
    /// The clip is checked at the menu, after the intro's lines reach the first wave, and right
    /// after StartBoss.
    /// </summary>
    [Fact]
    public void Music_DialogueAtStart_FightInWave_BossAtBoss()
    {
        var (s, c) = Play("wait 0.1");
        var music = s.Music.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip.name == "DialogueMusic");
        Run(c, ToFirstWave.Skip(1).ToArray());
        Assert.True(music.isPlaying && music.clip.name == "FightMusic");
        s.Waves.StartBoss();
        Assert.True(music.isPlaying && music.clip.name == "BossMusic");
    }

    [Fact]
    public void SoundEffects_JumpPlaysJumpClip()
    {
        var (s, c) = Play(ToFirstWave);
        var printed = Printed(() => c.Run("press W"));
        Assert.Contains("plays jump", printed);
        // The jump's sources are the children of Player1's JumpSound; just one may be playing the
        // jump clip, and none after 0.6 s.
        var pool = Object.FindObjectsOfType<AudioSource>().Where(a => a.transform.parent == s.Player1.JumpSound.transform).ToArray();
        Assert.Equal("jump", pool.Single(a => a.isPlaying).clip.name);
        c.Run("wait 0.6");
        Assert.DoesNotContain(pool, a => a.isPlaying);
    }

    [Fact]
    public void Effects_DimmerFades_SphereFadesIn_SkyboxTurns_BubbleTakesPosition()
    {
        // The dimmer starts opaque and is clear 0.5 s after the first wave starts.
        var (s, c) = Play("wait 0.1");
        Assert.Equal(1f, s.Dim.color.a);
        Run(c, ToFirstWave.Skip(1).Append("wait 0.5").ToArray());
        Assert.Equal(0f, s.Dim.color.a);

        var sky = Object.FindObjectsOfType<SkyboxRotator>().Single().Material;
        var rotation = sky.GetFloat("_Rotation");
        s.Waves.StartBoss();
        c.Run("wait 1");
        // One second after StartBoss the skybox's _Rotation has grown by about 2 and the sphere's
        // _FadeIn is partway up; 2.1 s more reaches 1.
        Assert.Equal(rotation + 2, sky.GetFloat("_Rotation"), 1);
        Assert.InRange(s.SphereMaterial.GetFloat("_FadeIn"), 0.2f, 0.5f);
        c.Run("hold D 2.1");
        Assert.Equal(1f, s.SphereMaterial.GetFloat("_FadeIn"));
        var bubble = s.Player1.GetComponent<PlayerBubbleColorPosition>();
        // The bubble's _Position follows Player1's angle, which must have moved past 100 for this
        // to differ from a default.
        Assert.Equal(s.Player1.Position, bubble.material.GetFloat("_Position"), 1);
        Assert.True(s.Player1.Position > 100);
    }

    /// <summary>
    /// Lines run in order, each finishing before the next, exactly as Program feeds them.
    /// </summary>
    private static void Run(Commands c, params string[] lines)
    {
        foreach (var line in lines)
            c.Run(line);
    }

    /// <summary>Jumps, dashes after <paramref name="air"/> seconds in the air and lands.</summary>
    private static void JumpDash(Commands c, SphereMovement player, float air = 0.3f)
    {
        // Jump and dash are single 1/60 s taps; the final 0.3 s lets the player land before the
        // next step.
        c.Hold(player.JumpKey, 1 / 60f);
        c.Wait(air);
        c.Hold(player.DashKey, 1 / 60f);
        c.Wait(0.3f);
    }

    /// <summary>Runs the player the short way round to the angle.</summary>
    private static void Go(Commands c, SphereMovement player, float angle)
    {
        // Example: from 350 to 10, ((10 - 350) % 360 + 540) % 360 - 180 gives 20, since C#'s %
        // keeps the dividend's sign (-340 % 360 = -340); outside that means holding right for 20 /
        // Speed seconds.
        var delta = Delta(player, angle);
        var right = delta > 0 != player.Inside; // outside, right raises the angle; inside, left does
        c.Hold(right ? player.RightKey : player.LeftKey, Math.Abs(delta) / player.Speed);
    }

    /// <summary>The signed angle (-180..180) from the player to the angle.</summary>
    private static float Delta(SphereMovement player, float angle) => ((angle - player.Position) % 360 + 540) % 360 - 180;

    /// <summary>The lines of a node of the story.</summary>
    private static string[] Node(string title) => Regex.Match(File.ReadAllText(Path.Combine(GameScene.DataPath, "story.yarn")),
        "title: " + title + @"\s*---\s*(.*?)\s*===", RegexOptions.Singleline).Groups[1].Value.Split('\n').Select(line => line.Trim()).ToArray();

    /// <summary>
    /// The absolute value makes the height positive on both sides: above the surface outside, below
    /// it inside.
    /// </summary>
    private static float Height(GameScene s, SphereMovement m) => Math.Abs((m.Player.position - s.Sphere.Position).magnitude - s.Sphere.Radius);

    /// <summary>
    /// The finally restores the previous Console.Out even if a command throws, so a failing block
    /// cannot swallow later output.
    /// </summary>
    private static string Printed(Action act)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { act(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
