/*
 * Checks play rules on the example scene loaded through World.Play: dash events on the static
 * EventBus, the armored enemy's stun and kill, player life and its bar, the boss's damage window
 * and difficulty, and the wave data's ids. Dash raises bus events directly, so listeners are
 * tested without a player having to land. Several tests set or read private members, either by
 * reflection or by their underscore names. Time moves with Frames.Run and Until.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Frames;
using Bus = EventBus<DashEventType, DashEventData>;

// Play rules: the dash event, enemies, player life, boss damage, wave data.
public class PlayRuleTests : World
{
    /// <summary>
    /// Invokes the bus directly with the same event a landing dash raises; Inside defaults to an
    /// outside dash.
    /// </summary>
    static void Dash(float position, float height, bool inside = false) =>
        Bus.Invoke(DashEventType.Dash, new DashEventData { Position = position, Height = height, Inside = inside });

    [Fact]
    public void DashLandingRaisesTheEventWithTheHeightTheDashStartedFrom()
    {
        var m = Play().Item1.Player1;
        m.gameObject.SetActive(true);
        Engine.Step();
        DashEventData? heard = null;
        Action<DashEventData> listen = data => heard = data;
        Bus.AddListener(DashEventType.Dash, listen);
        m.Jump(8);
        Run(0.3f);
        // The height is taken as the distance from the origin less 5 at the moment of the dash,
        // and the landing event must carry that value to 3 decimals, not the height at landing.
        var height = m.transform.position.magnitude - 5;
        m.Dash();
        Assert.Null(heard); // raised on landing
        Until(() => m.IsGrounded);
        // The listener comes off before the assertions, so a failing one cannot leave it on the
        // static bus.
        Bus.RemoveListener(DashEventType.Dash, listen);
        Assert.Equal((0f, false), (heard.Value.Position, heard.Value.Inside));
        Assert.Equal(height, heard.Value.Height, 3);
    }

    /// <summary>
    /// The enemy stands outside at 90. Dashes at 110 and 70 are 20 away, with a dot of about 0.94,
    /// which is close enough: the outside one counts as the same side and the inside one as the
    /// other side.
    /// </summary>
    [Theory]
    [InlineData(0.4f, 90f, false, 0, 0)] // lower than MinDashHeight (0.5)
    [InlineData(2f, 120f, false, 0, 0)] // too far: dot 0.87 < 0.9
    [InlineData(2f, 110f, false, 1, 0)]
    [InlineData(2f, 70f, true, 0, 1)]
    public void DashListenerReactsByHeightDistanceAndSide(float height, float position, bool inside, int sameSide, int otherSide)
    {
        var (l, same, other) = (Armored().GetComponent<DashEventBusListener>(), 0, 0); // outside at 90
        l.OnSameSideDashReceived.AddListener(() => same++);
        l.OnDashReceived.AddListener(() => other++);
        Dash(position, height, inside);
        Assert.Equal((sameSide, otherSide), (same, other));
    }

    static Enemy Armored()
    {
        // Spawns one armored enemy at 90; Single then fails if the scene holds any other Enemy.
        Play().Item1.Enemies.SpawnEnemy(EnemyType.Armored, new EnemyData { StartPosition = 90 });
        return UnityEngine.Object.FindObjectsOfType<Enemy>().Single();
    }

    [Fact]
    public void ArmoredEnemySurvivesKillUntilStunned()
    {
        var enemy = Armored();
        // Kill alone leaves an unstunned armored enemy alive; the step gives a pending destroy
        // time to happen before the check.
        enemy.Kill();
        Engine.Step();
        Assert.True((bool)enemy);
        // Once the enemy is stunned, the same Kill removes it, so after a step Unity's null check
        // reads false.
        enemy.Stun();
        enemy.Kill();
        Engine.Step();
        Assert.False((bool)enemy);
    }

    [Fact]
    public void StunWearsOffAfterStunTimeAndARepeatDoesNotExtendIt()
    {
        var enemy = Armored();
        // With a 2 s stun time the enemy is stunned at 0, stunned again at 1.5, still stunned at
        // 1.9 and free at 2.1, so the second stun did not restart the count, which would have held
        // it to 3.5.
        enemy._stunTime = 2;
        enemy.Stun();
        Run(1.5f);
        enemy.Stun();
        Run(0.4f);
        Assert.True(enemy.Stunned);
        Run(0.2f);
        Assert.False(enemy.Stunned);
    }

    static PlayerLife Life()
    {
        var (scene, _) = Play();
        // All life tests use player 1, switched on before its life is handed over.
        scene.Player1.gameObject.SetActive(true);
        return scene.Life1;
    }

    /// <summary>
    /// Rounding to 3 decimals lets fill values compare exactly with literals such as 0.9f.
    /// </summary>
    static float Fill(PlayerLife life) => (float)Math.Round(life._lifeImage.fillAmount, 3);

    [Fact]
    public void ContactsAreIgnoredForThreeSecondsAfterAHit()
    {
        var (life, enemy) = (Life(), new GameObject("Enemy").AddComponent<Enemy>());
        (enemy.Damage, enemy.enabled) = (10, false);
        // The enemy deals 10 through one collider; at this bar every 10 points take 0.1 of the
        // fill.
        var contact = enemy.gameObject.AddComponent<SphereCollider>();
        // A second contact at once and a third at 2.9 s both fall within three seconds of the
        // first, leaving one hit, 0.9; at 3.1 s the next one lands, giving 0.8.
        life.OnEnemyEnter(contact);
        life.OnEnemyEnter(contact);
        Run(2.9f);
        life.OnEnemyEnter(contact);
        Assert.Equal(0.9f, Fill(life));
        Run(0.2f);
        life.OnEnemyEnter(contact);
        Assert.Equal(0.8f, Fill(life));
    }

    [Fact]
    public void BossAttackPartsHurtFiveAndOtherCollidersNothing()
    {
        var (life, hurt) = (Life(), new GameObject("Hurt").AddComponent<SphereCollider>());
        // A collider with no SphereBossAttack parent costs nothing.
        life.OnEnemyEnter(hurt);
        Assert.Equal(1f, Fill(life));
        // Under a SphereBossAttack the same collider costs 0.05 of the bar, half of what 10 points
        // took, so 5 points.
        hurt.transform.parent = new GameObject("Part").AddComponent<SphereBossAttack>().transform;
        life.OnEnemyEnter(hurt);
        Assert.Equal(0.95f, Fill(life));
    }

    [Fact]
    public void SideDamageHurtsOnlyAPlayerOnThatSide()
    {
        var life = Life();
        // The player starts outside, so the inside hit is ignored and the outside one takes 20,
        // leaving 0.8; once inside, only the 30-point inside hit lands, leaving 0.5.
        life.DamageInside(10);
        life.DamageOutside(20);
        Assert.Equal(0.8f, Fill(life));
        life.SphereMovement.Inside = true;
        life.DamageOutside(10);
        life.DamageInside(30);
        Assert.Equal(0.5f, Fill(life));
    }

    [Fact]
    public void NoLifeLeftLoadsGameOver()
    {
        var (life, console, printed) = (Life(), Console.Out, new System.IO.StringWriter());
        Engine.Step(); // the engine prints once frames run
        Console.SetOut(printed);
        // 60 points leave 40 and no GameOver; the next 40 bring life to zero, and the scene load
        // is printed.
        life.DamageOutside(60);
        var before = printed.ToString();
        life.DamageOutside(40);
        // Output goes back to the console before the assertions, so a failure cannot leave it
        // captured.
        Console.SetOut(console);
        Assert.DoesNotContain("scene GameOver", before);
        Assert.Contains("scene GameOver", printed.ToString());
    }

    /// <summary>
    /// The boss starts at 1000 HP. A hit of 250 leaves 750, which is not under 750, so Easy. Hits
    /// of 251 and 419 leave 330, so Medium; 251 and 420 leave 329, so Hard. A single 671 hit goes
    /// straight to Hard.
    /// </summary>
    [Theory]
    [InlineData(Difficulty.Easy, 250f)]
    [InlineData(Difficulty.Medium, 251f, 419f)]
    [InlineData(Difficulty.Hard, 251f, 420f)]
    [InlineData(Difficulty.Hard, 671f)]
    public void BossDifficultyRisesUnder750AndUnder330(Difficulty expected, params float[] hits)
    {
        var boss = Play().Item1.Boss;
        foreach (var hit in hits) boss.Damage(hit);
        // CurrentDifficulty is private, so reflection reads it.
        Assert.Equal(expected, typeof(SphereBoss).GetField("CurrentDifficulty", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss));
    }

    [Fact]
    public void BossTakesDashDamageOnlyInItsWindowNearTheSpot()
    {
        var scene = Play().Item1;
        var boss = scene.Boss;
        (boss.BaseDamage, boss.HeightDamageMultiplier) = (30, 10);
        // A BaseDamage of 30 and a height multiplier of 10 make a height-2 dash worth 30 + 2 * 10
        // = 50.
        boss.ActivateBoss();
        Run(1);
        // A dash before any spot shows deals nothing, as the check for 1000 below confirms.
        Dash(0, 2);
        Until(() => scene.DamageSpot.activeSelf);
        // The spot's position is read from the sphere material; a dash 30 away misses, and one 20
        // away hits for 50.
        var spot = scene.SphereMaterial.GetFloat("_DamageSpotPos");
        Dash(spot + 30, 2);
        Assert.Equal(1000f, boss.HP);
        Dash(spot - 20, 2);
        Assert.Equal(1000f - (30 + 2 * 10), boss.HP);
        var kills = 0;
        boss.OnKilled.AddListener(() => kills++);
        // From 50 HP the first dash reaches 0 and kills. The second still hits, down to -50, with
        // no second OnKilled. Once the spot is gone, a dash changes nothing.
        boss.HP = 50;
        Dash(spot, 2);
        Dash(spot, 2);
        Assert.Equal(1, kills); // a dash after the killing one doesn't kill again
        Until(() => !scene.DamageSpot.activeSelf);
        Dash(spot, 2);
        Assert.Equal(-50f, boss.HP);
    }

    [Fact]
    public void WaveDataFindsThePairsRiddleInEitherOrderAndACutscenePerCharacter()
    {
        // The same riddle id is expected whichever order the pair comes in, first for the players
        // set when the world is built, then for Tommy and Elen.
        var wave = GameScene.LoadWave("wave1.json");
        Assert.Equal("Wave1_Riddle_James_Jeannie", wave.GetRiddleId()); // players: Jeannie, James
        (Character.Player1, Character.Player2) = (CharacterType.Tommy, CharacterType.Elen);
        Assert.Equal("Wave1_Riddle_Tommy_Elen", wave.GetRiddleId());
        // Cutscene ids go per character, including one not now playing, James.
        Assert.Equal(new[] { "Wave1_Elen", "Wave1_James" }, new[] { CharacterType.Elen, CharacterType.James }.Select(wave.GetCutsceneId));
    }
}
