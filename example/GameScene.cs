// Does the engine's part for the game's one scene: builds its objects in code from the game's own
// classes, sets the values an inspector would set, joins the events and loads the data assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

/// <summary>
/// Fields are public so the command layer can read the objects Build makes.
/// </summary>
public class GameScene
{
    /// <summary>
    /// The story script and the wave JSON files are read from this folder beside the executable.
    /// </summary>
    public static readonly string DataPath = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// This order fixes the index of each character in every Characters array and in the intro
    /// cutscene list, e.g. index 1 is Jeannie.
    /// </summary>
    private static readonly CharacterType[] CharacterTypes = { CharacterType.James, CharacterType.Jeannie, CharacterType.Tommy, CharacterType.Elen };

    public Sphere Sphere;
    public Material SphereMaterial;
    public MainMenuView MainMenu;
    public SettingsView Settings;
    public SplashView Splash;
    public GameView Game;
    public TimeSine SplashText;
    public CharacterSelectionSphere Picker1, Picker2;
    public SphereMovement Player1, Player2;
    public PlayerLife Life1, Life2;
    public Image LifeBar1, LifeBar2;
    public EnemyController Enemies;
    public WaveController Waves;
    public DialogueRunner Runner;
    public ChoiceController Choice;
    public CameraZoom Camera;
    public CinemachineVirtualCamera VirtualCamera;
    public CameraTarget CameraTarget;
    public MusicController Music;
    public SphereBoss Boss;
    public GameObject DamageSpot, WarpHint, Outro;
    public SpriteRenderer Dim;

    public static GameScene Load()
    {
        var scene = new GameScene();
        // Build is handed to Engine.Load rather than called here, and the fields of the returned
        // scene are the ones Build assigns.
        Engine.Load(scene.Build);
        return scene;
    }

    private void Build()
    {
        // Set returns its target, so one line both adds the Sphere and gives it radius 5, which
        // AttackPart later reads.
        Sphere = Set(Add<Sphere>("Sphere"), "Radius", 5f);
        SphereMaterial = new Material("Sphere");
        var hud = new GameObject("HUD").transform;
        LifeBar1 = Add<Image>("Life1", hud);
        LifeBar2 = Add<Image>("Life2", hud);

        // Order matters where a builder reads another's result at once. BuildUI binds
        // Picker1.Show, and BuildCamera and BuildWaves read Player1, Camera and Boss. BuildEffects
        // reads Waves and Boss. References inside lambdas, like Waves in BuildSelection, are read
        // only when the event fires.
        BuildMusic();
        BuildPlayers();
        BuildSelection();
        BuildUI();
        BuildEnemies();
        BuildCamera();
        BuildBoss(Add<Image>("BossHP", hud));
        BuildWaves();
        BuildEffects();
    }

    private void BuildUI()
    {
        var ui = Add<UIController>("UI");
        var solver = Add<UIViewTransitionSolver>("Transitions", ui.transform);
        // A linear 0-to-1 curve, shared by every transition below.
        var curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Each entry pairs a from-state and a to-state with a style and a time, e.g. MainMenu to
        // Splash cross-fades over 1 s.
        Set(solver, "_transitions", new[]
        {
            new UITransition { From = UIStateType.MainMenu, To = UIStateType.Settings, Transition = UITransitionType.RightToLeft, LerpCurve = curve, Time = 0.5f },
            new UITransition { From = UIStateType.Settings, To = UIStateType.MainMenu, Transition = UITransitionType.LeftToRight, LerpCurve = curve, Time = 0.5f },
            new UITransition { From = UIStateType.MainMenu, To = UIStateType.Splash, Transition = UITransitionType.CrossFade, LerpCurve = curve, Time = 1f },
            new UITransition { From = UIStateType.MainMenu, To = UIStateType.Game, Transition = UITransitionType.FadeOut, LerpCurve = curve, Time = 0.5f },
            new UITransition { From = UIStateType.Splash, To = UIStateType.Game, Transition = UITransitionType.TopToBottom, LerpCurve = curve, Time = 0.5f },
        });

        // The menu's idle time before the splash is set to 10 s.
        MainMenu = Set(View<MainMenuView>("MainMenu", UIStateType.MainMenu, ui), "_inactiveTimeToShowSplash", 10f);
        Settings = View<SettingsView>("Settings", UIStateType.Settings, ui);
        Splash = View<SplashView>("Splash", UIStateType.Splash, ui);
        Game = View<GameView>("Game", UIStateType.Game, ui);
        // The views database is keyed by each view's Key, which View has already set.
        Set(ui, "_views", Deserialized<UIStateType, UIView>(MainMenu, Settings, Splash, Game));
        Set(ui, "_transitionSolver", solver);
        Set(ui, "_initState", UIStateType.MainMenu);

        // Play changes to the game state and also shows both character pickers.
        var play = StateButton("Play", MainMenu, UIStateType.Game);
        play.onClick.AddListener(Picker1.Show);
        play.onClick.AddListener(Picker2.Show);
        StateButton("Settings", MainMenu, UIStateType.Settings);
        StateButton("Back", Settings, UIStateType.MainMenu);

        // The splash's text pulses while the splash shows; the first pulse arms the any-key event.
        SplashText = Add<TimeSine>("PressAnyKey", Splash.transform);
        // The pulse starts off, because TimeSine only advances in Update while enabled.
        SplashText.enabled = false;
        Set(SplashText, "_speed", 4f);
        // This group lets the sine drive the text's alpha.
        var textGroup = SplashText.gameObject.AddComponent<CanvasGroup>();
        Set(Splash, "_textAnimation", SplashText);
        var anyKey = Splash.gameObject.AddComponent<AnyKeyEvent>();
        // The any-key listener stays off until the first pulse value arrives.
        anyKey.enabled = false;
        // The nested Sets fill _view, then _state, and return the invoker.
        var toGame = Set(Set(Splash.gameObject.AddComponent<StateChangeInvoker>(), "_view", Splash), "_state", UIStateType.Game);
        // The sine runs from -1 to 1 and is handed straight to alpha.
        SplashText.OnValue.AddListener(value => textGroup.alpha = value);
        // This runs on every pulse, so each frame of pulsing turns the key listener back on.
        SplashText.OnValue.AddListener(_ => anyKey.enabled = true);
        anyKey.OnPressed.AddListener(toGame.ChangeState);
        anyKey.OnPressed.AddListener(Picker1.Show);
        anyKey.OnPressed.AddListener(Picker2.Show);
        // Added last, so after a press the state change and the picker Show calls run before the
        // listener turns itself off.
        anyKey.OnPressed.AddListener(() => anyKey.enabled = false);
    }

    /// <summary>
    /// Every view gets a Canvas and a GraphicRaycaster, which the command layer checks before it
    /// clicks.
    /// </summary>
    private T View<T>(string name, UIStateType key, UIController ui) where T : UIView
    {
        var view = new GameObject(name);
        view.transform.parent = ui.transform;
        view.AddComponent<Canvas>();
        view.AddComponent<GraphicRaycaster>();
        view.AddComponent<CanvasGroup>();
        // If Key is an auto-property, Set reaches it through its backing field.
        return Set(view.AddComponent<T>(), "Key", key);
    }

    private Button StateButton(string name, UIView view, UIStateType state)
    {
        var button = Add<Button>(name, view.transform);
        // The invoker targets the owning view and the state the button leads to.
        var invoker = Set(Set(button.gameObject.AddComponent<StateChangeInvoker>(), "_view", view), "_state", state);
        button.onClick.AddListener(invoker.ChangeState);
        return button;
    }

    private void BuildSelection()
    {
        var selection = Add<CharacterSelection>("CharacterSelection");
        // Arguments are the player index, the default character index and the left, right and
        // confirm keys. Player 1 defaults to index 1 (Jeannie) and player 2 to index 0 (James).
        Picker1 = Picker("Picker1", 0, 1, KeyCode.A, KeyCode.D, KeyCode.W);
        Picker2 = Picker("Picker2", 1, 0, KeyCode.J, KeyCode.L, KeyCode.I);
        // Each picker holds a reference to the other.
        Picker1.OtherSphere = Picker2;
        Picker2.OtherSphere = Picker1;
        selection.sphere1 = Picker1;
        selection.sphere2 = Picker2;
        // A confirm from either picker asks the selection to confirm both.
        Picker1.OnTryConfirmed.AddListener(selection.TryConfirmBoth);
        Picker2.OnTryConfirmed.AddListener(selection.TryConfirmBoth);
        // Both players and the intro start only after the selection confirms. Waves is read when
        // the event fires, after BuildWaves has set it.
        selection.OnConfirmed.AddListener(() => Player1.gameObject.SetActive(true));
        selection.OnConfirmed.AddListener(() => Player2.gameObject.SetActive(true));
        selection.OnConfirmed.AddListener(() => Waves.Intro());
    }

    private CharacterSelectionSphere Picker(string name, int index, int defaultIndex, KeyCode left, KeyCode right, KeyCode confirm)
    {
        var picker = Add<CharacterSelectionSphere>(name);
        picker.CharactersHolder = new GameObject(name + "Characters");
        picker.CharactersHolder.transform.parent = picker.transform;
        // Each picker's characters sit under a holder that starts inactive.
        picker.CharactersHolder.SetActive(false);
        picker.Characters = Characters(picker.CharactersHolder.transform, name);
        picker.PlayerIndex = index;
        picker.DefaultIndex = defaultIndex;
        picker.LeftSwap = left;
        picker.RightSwap = right;
        picker.ConfirmButton = confirm;
        return picker;
    }

    /// <summary>
    /// One inactive Character per entry of CharacterTypes, in that order, each with its Type and
    /// its own Animator.
    /// </summary>
    private Character[] Characters(Transform parent, string owner) => CharacterTypes.Select(type =>
    {
        var character = Add<Character>(owner + type, parent);
        character.gameObject.SetActive(false);
        Set(character, "Type", type);
        return Set(character, "Animator", character.gameObject.AddComponent<Animator>());
    }).ToArray();

    private void BuildPlayers()
    {
        var warp = Add<WarpInstruction>("WarpHint");
        WarpHint = warp.gameObject;
        // The warp hint is hidden here, hidden again once both players have warped, and shown when
        // the boss starts.
        WarpHint.SetActive(false);
        warp.OnWarpedBoth.AddListener(() => WarpHint.SetActive(false));

        (Player1, Life1) = Player("Player1", 0, false, 0, LifeBar1, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.Q);
        (Player2, Life2) = Player("Player2", 1, true, 180, LifeBar2, KeyCode.J, KeyCode.L, KeyCode.I, KeyCode.K, KeyCode.U);
        // The index tells the warp instruction which player warped: 0 for the first, 1 for the
        // second.
        Player1.OnWarped.AddListener(() => warp.OnWarp(0));
        Player2.OnWarped.AddListener(() => warp.OnWarp(1));
    }

    private (SphereMovement, PlayerLife) Player(string name, int index, bool inside, float position, Image lifeBar,
        KeyCode left, KeyCode right, KeyCode jump, KeyCode dash, KeyCode swap)
    {
        var movement = Add<SphereMovement>(name);
        // Players start inactive and are switched on by the selection's confirm.
        movement.gameObject.SetActive(false);
        // The moving transform is the object's own.
        movement.Player = movement.transform;
        movement.Visuals = Add<Transform>("Visuals", movement.transform);
        (movement.LeftKey, movement.RightKey, movement.JumpKey, movement.DashKey, movement.SwapKey) = (left, right, jump, dash, swap);
        (movement.Inside, movement.Position, movement.Speed, movement.JumpForce, movement.DashForce) = (inside, position, 60f, 8f, 20f);
        // The dash shakes the camera through this impulse source.
        movement.DashImpulseSource = movement.gameObject.AddComponent<CinemachineImpulseSource>();
        movement.JumpSound = Sound(name + "Jump", movement.transform, "jump");
        movement.DashSound = Sound(name + "Dash", movement.transform, "dash");
        movement.SwapSound = Sound(name + "Swap", movement.transform, "swap");

        var selector = movement.gameObject.AddComponent<PlayerCharacterSelector>();
        selector.PlayerIndex = index;
        selector.Movement = movement;
        // The player's characters hang under Visuals, one per character type.
        selector.Characters = Characters(movement.Visuals, name);

        var highJump = movement.gameObject.AddComponent<PlayerHighJump>();
        highJump.Movement = movement;
        highJump.JumpForce = 10f;

        var bubble = movement.gameObject.AddComponent<PlayerBubbleColorPosition>();
        (bubble.spheremovement, bubble.material, bubble.property) = (movement, new Material(name + "Bubble"), "_Position");

        // The body child sits 0.5 above the player's origin with a 0.4-radius collider.
        var life = Add<PlayerLife>(name + "Body", movement.transform);
        life.transform.localPosition = new Vector3(0, 0.5f, 0);
        life.gameObject.AddComponent<SphereCollider>().radius = 0.4f;
        (life._lifeImage, life.SphereMovement) = (lifeBar, movement);
        life.DamageSound = Sound(name + "Hurt", movement.transform, "hurt");
        return (movement, life);
    }

    private SoundPlayer Sound(string name, Transform parent, params string[] clips)
    {
        var origin = Add<AudioSource>(name, parent);
        // playOnAwake is off, so the origin source plays nothing when it wakes.
        origin.playOnAwake = false;
        var sound = origin.gameObject.AddComponent<SoundPlayer>();
        // Each sound player is given a pool of two sources, with this one as their origin.
        Set(sound, "_audioSourcesPoolCount", 2);
        Set(sound, "_audioSourcePoolOrigin", origin);
        return Set(sound, "_audioClips", clips.Select(clip => Clip(clip, 0.5f)).ToArray());
    }

    /// <summary>
    /// Mono at 44100 Hz, so 0.5 s makes 22050 samples and 60 s makes 2,646,000.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    private void BuildEnemies()
    {
        Enemies = Add<EnemyController>("Enemies");
        // Prefabs are assets: kept under an inactive holder, they never wake; their clones do.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // Arguments are speed, damage, armored and trigger size. Simple is 20/10, armored is 15/15
        // and must be stunned to kill, and giant is 10/25 with twice the size.
        Set(Enemies, "_simple", new[] { EnemyPrefab("SimpleEnemy", prefabs.transform, 20f, 10f, false, 0.4f) });
        Set(Enemies, "_armored", new[] { EnemyPrefab("ArmoredEnemy", prefabs.transform, 15f, 15f, true, 0.4f) });
        Set(Enemies, "_giant", new[] { EnemyPrefab("GiantEnemy", prefabs.transform, 10f, 25f, false, 0.8f) });
    }

    private Enemy EnemyPrefab(string name, Transform prefabs, float speed, float damage, bool armored, float size)
    {
        var movement = Add<SphereMovement>(name, prefabs);
        movement.Player = movement.transform;
        movement.Visuals = Add<Transform>("Visuals", movement.transform);
        movement.Speed = speed;
        var character = Set(Add<Character>(name + "Body", movement.Visuals), "Type", CharacterType.Enemy);
        // The movement and the body's Character share one Animator.
        movement.Animator = character.gameObject.AddComponent<Animator>();
        Set(character, "Animator", movement.Animator);

        var enemy = movement.gameObject.AddComponent<Enemy>();
        (enemy.Damage, enemy._movement, enemy._stunTime, enemy._requireStunToKill, enemy._character) = (damage, movement, 3f, armored, character);
        // The trigger stands its own radius plus 0.1 above the origin, e.g. 0.4 gives 0.5 and 0.8
        // gives 0.9.
        var trigger = Add<SphereCollider>(name + "Trigger", movement.transform);
        (trigger.radius, trigger.transform.localPosition) = (size, new Vector3(0, size + 0.1f, 0));
        enemy.Trigger = trigger.gameObject;
        // The trigger starts inactive.
        enemy.Trigger.SetActive(false);

        var listener = movement.gameObject.AddComponent<DashEventBusListener>();
        (listener.Movement, listener.MinDashHeight) = (movement, 0.5f);
        // Any dash event stuns the enemy, and a same-side dash kills it.
        listener.OnDashReceived.AddListener(enemy.Stun);
        listener.OnSameSideDashReceived.AddListener(enemy.Kill);
        return enemy;
    }

    private void BuildCamera()
    {
        // The camera target is given both players and a shift of at most 2 from the centre.
        CameraTarget = Add<CameraTarget>("CameraTarget");
        (CameraTarget.Player1, CameraTarget.Player2, CameraTarget.MaxShiftFromCenter) = (Player1.transform, Player2.transform, 2f);
        VirtualCamera = Add<CinemachineVirtualCamera>("VirtualCamera");
        // 6.86 is used here and as the zoom changer's start value, so zooming starts from the lens
        // size.
        VirtualCamera.m_Lens.OrthographicSize = 6.86f;
        Camera = VirtualCamera.gameObject.AddComponent<CameraZoom>();
        (Camera.VirtualCamera, Camera.Player1, Camera.Player2, Camera.CenterTarget) = (VirtualCamera, Player1.transform, Player2.transform, CameraTarget.transform);
        Camera.Follow = Set(VirtualCamera.gameObject.AddComponent<UniversalObjectFollow>(), "_followedObject", CameraTarget.transform);
        Camera.Zoom = Set(VirtualCamera.gameObject.AddComponent<UniversalValueChanger>(), "_value", 6.86f);
        // Every eased zoom step is passed to SetZoom.
        Camera.Zoom.OnValueChanged.AddListener(Camera.SetZoom);
    }

    private void BuildMusic()
    {
        Music = Add<MusicController>("Music");
        // The music controller plays its default clip, the dialogue music, on start.
        Set(Music, "_playOnStart", true);
        Set(Music, "_defaultClip", MusicType.Dialogue);
        // Every MusicType value gets a 60 s clip keyed by its type.
        Set(Music, "_musicClips", Deserialized<MusicType, MusicController.MusicData>(
            Enum.GetValues<MusicType>().Select(type => Set(Set(new MusicController.MusicData(), "Key", type), "Clip", Clip(type + "Music", 60f))).ToArray()));
    }

    private void BuildBoss(Image hpBar)
    {
        Boss = Add<SphereBoss>("Boss");
        (Boss.HpImage, Boss.sphereMaterial, Boss.AttackFrameTime) = (hpBar, SphereMaterial, 4f);
        (Boss.BaseDamage, Boss.HeightDamageMultiplier) = (50f, 100f);
        (Boss._easyDelayRandom, Boss._mediumDelayRandom, Boss._hardDelayRandom) = (new Vector2(2, 3), new Vector2(1.5f, 2.5f), new Vector2(1, 2));
        (Boss._easyEnemyRandom, Boss._mediumEnemyRandom, Boss._hardEnemyRandom) = (new Vector2(6, 8), new Vector2(5, 7), new Vector2(4, 6));
        // One wind-up setter is shared by every attack part.
        var windUp = Add<SetMaterialFloat>("BossWindUp", Boss.transform);
        (windUp.material, windUp.property) = (new Material("BossAttack"), "_WindUp");
        SphereBossAttack Part(string name, float angle, bool inside) => AttackPart(name, angle, inside, windUp);
        // Four attacks: two single-part easy ones, a two-part medium one and a three-part hard
        // one, with each part's angle and side.
        Boss.BossAttacks = new[]
        {
            Attack(Difficulty.Easy, Part("EasyTop", 0, false)),
            Attack(Difficulty.Easy, Part("EasyBottom", 180, true)),
            Attack(Difficulty.Medium, Part("MediumLeft", 270, false), Part("MediumRight", 90, true)),
            Attack(Difficulty.Hard, Part("HardTop", 0, true), Part("HardLeft", 240, false), Part("HardRight", 120, false)),
        };
        // The damage spot is shown only between the attack frame's begin and close events, and
        // Look reports it only then.
        DamageSpot = new GameObject("DamageSpot");
        DamageSpot.SetActive(false);
        Boss.OnBeginAttackFrame.AddListener(() => DamageSpot.SetActive(true));
        Boss.OnCloseAttackFrame.AddListener(() => DamageSpot.SetActive(false));
    }

    /// <summary>
    /// Every attack shares the same time 1.5, duration 3 and speed 1; only the difficulty and the
    /// parts differ.
    /// </summary>
    private static BossAttackData Attack(Difficulty difficulty, params SphereBossAttack[] parts) =>
        new BossAttackData { Difficulty = difficulty, Time = 1.5f, Duration = 3f, Speed = 1f, Attacks = parts };

    /// <summary>A part whose hurting collider stands one body height off the surface on its side.</summary>
    private SphereBossAttack AttackPart(string name, float angle, bool inside, SetMaterialFloat windUp)
    {
        var part = Add<SphereBossAttack>(name, Boss.transform);
        // With radius 5, an inside part sits at 4.5 and an outside part at 5.5 along the angle's
        // direction.
        part.transform.position = SphereMovement.PositionToVector(angle) * (Sphere.Radius + (inside ? -0.5f : 0.5f));
        var hurt = Add<SphereCollider>(name + "Hurt", part.transform);
        hurt.transform.localPosition = Vector3.zero;
        hurt.radius = 0.8f;
        // The hurting collider starts off and is on only between OnActivate and OnDeactivate.
        hurt.gameObject.SetActive(false);
        // Preparing any part fires the shared wind-up.
        part.OnPrepare.AddListener(windUp.Set);
        part.OnActivate.AddListener(() => hurt.gameObject.SetActive(true));
        part.OnDeactivate.AddListener(() => hurt.gameObject.SetActive(false));
        return part;
    }

    private void BuildWaves()
    {
        Waves = Add<WaveController>("Waves");
        Runner = Add<DialogueRunner>("Dialogue");
        // The story is read at build time, so a missing story.yarn makes File.ReadAllText throw.
        Runner.yarnScript = File.ReadAllText(Path.Combine(DataPath, "story.yarn"));
        // Finished dialogue is reported to the wave controller.
        Runner.onDialogueComplete.AddListener(Waves.OnDialogueComplete);
        Waves.DialogueRunner = Runner;
        // Players advance lines with E and O. Both advancers start disabled.
        Waves.LineAdvancer1 = Advancer("Advance1", KeyCode.E);
        Waves.LineAdvancer2 = Advancer("Advance2", KeyCode.O);
        Waves.Waves = new[] { LoadWave("wave1.json"), LoadWave("wave2.json") };
        // One intro node per character, named "Intro_" plus the type, e.g. "Intro_James".
        Set(Waves, "_introCutscenes", CharacterTypes.Select(type => new CutsceneData { CharacterType = type, NodeId = "Intro_" + type }).ToArray());
        (Waves.introCutscene, Waves.outroCutscene) = ("Intro", "Outro");
        (Waves.CameraZoom, Waves.Move1, Waves.Move2, Waves.Playerlife1, Waves.Playerlife2, Waves.Boss) = (Camera, Player1, Player2, Life1, Life2, Boss);

        Choice = Add<ChoiceController>("Choice");
        Choice.waveController = Waves;
        (Choice.t1, Choice.t2) = (Add<TextMeshProUGUI>("Option1", Choice.transform), Add<TextMeshProUGUI>("Option2", Choice.transform));
        (Choice.o1, Choice.o2) = (Choice.t1.gameObject.AddComponent<CanvasGroup>(), Choice.t2.gameObject.AddComponent<CanvasGroup>());
        // Both options start fully transparent.
        Choice.o1.alpha = Choice.o2.alpha = 0;
        (Choice.highlightL1, Choice.highlightL2) = (Highlight("HighlightL1"), Highlight("HighlightL2"));
        (Choice.highlightR1, Choice.highlightR2) = (Highlight("HighlightR1"), Highlight("HighlightR2"));
        (Choice.p1, Choice.p2) = (Player1, Player2);
        // When a choice completes, the controller is marked inactive and both options hide again.
        Choice.OnComplete.AddListener(() => Choice.active = false);
        Choice.OnComplete.AddListener(() => Choice.o1.alpha = Choice.o2.alpha = 0);
        Waves.ChoiceController = Choice;

        var outro = Add<Outro>("Outro");
        (outro.runner, outro.outroWave) = (Runner, LoadWave("outro.json"));
        Outro = outro.gameObject;
        // The outro starts inactive. Killing the boss shows it and turns on player 1's line
        // advancer.
        Outro.SetActive(false);
        Boss.OnKilled.AddListener(() => Outro.SetActive(true));
        Boss.OnKilled.AddListener(() => Waves.LineAdvancer1.enabled = true);
        // The warp hint appears when the boss fight starts.
        Waves.OnBossStarted.AddListener(() => WarpHint.SetActive(true));
    }

    private LineAdvancer Advancer(string name, KeyCode key)
    {
        var advancer = Add<LineAdvancer>(name);
        (advancer.runner, advancer.continueKey, advancer.enabled) = (Runner, key, false);
        return advancer;
    }

    private GameObject Highlight(string name)
    {
        var highlight = new GameObject(name);
        highlight.transform.parent = Choice.transform;
        // Highlights start hidden under the choice controller.
        highlight.SetActive(false);
        return highlight;
    }

    public static WaveData LoadWave(string file)
    {
        var wave = ScriptableObject.CreateInstance<WaveData>();
        // The JSON overwrites the fields of a fresh WaveData, so any field missing from the file
        // keeps its default.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataPath, file)), wave);
        return wave;
    }

    private void BuildEffects()
    {
        var skybox = Add<SkyboxRotator>("Skybox");
        (skybox.Material, skybox.Speed) = (new Material("Skybox"), 2f);

        Dim = Add<SpriteRenderer>("Dim");
        var dimAlpha = Dim.gameObject.AddComponent<SetSpriteAlpha>();
        dimAlpha.spriteRenderer = Dim;
        // The dimmer starts at 1, and each eased step sets the sprite's alpha.
        Waves.Dimmer = Set(Dim.gameObject.AddComponent<UniversalValueChanger>(), "_value", 1f);
        Waves.Dimmer.OnValueChanged.AddListener(dimAlpha.SetAlpha);

        var fader = Add<SphereFader>("SphereFade");
        fader.Material = SphereMaterial;
        var fade = fader.gameObject.AddComponent<UniversalValueChanger>();
        fade.OnValueChanged.AddListener(fader.SetFade);
        // When the boss begins, the sphere fade eases to 1 over 3 s from its current value.
        Boss.OnBegin.AddListener(() => fade.Lerp3S(1));
    }

    /// <summary>
    /// Add makes a new GameObject for each component. Transform is special-cased because every
    /// GameObject already has one.
    /// </summary>
    private static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var obj = new GameObject(name);
        // A null parent leaves the object at the root.
        obj.transform.parent = parent;
        return typeof(T) == typeof(Transform) ? (T)(Component)obj.transform : obj.AddComponent<T>();
    }

    /// <summary>Sets a serialized field as the scene file would, by its name or its property's.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // The walk goes up through base types, because GetField on a subclass does not return a
        // base class's private fields.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            // For an auto-property, the field is found under its compiler name, e.g.
            // "<Key>k__BackingField".
            var info = type.GetField(field, flags) ?? type.GetField("<" + field + ">k__BackingField", flags);
            if (info != null)
            {
                info.SetValue(target, value);
                return target;
            }
        }
        // A name that no type in the chain has throws rather than being skipped.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>A database as the engine hands it over: its lists filled, then OnAfterDeserialize.</summary>
    public static Database<TKey, TValue> Deserialized<TKey, TValue>(params TValue[] entries) where TValue : IDatabaseItem<TKey>
    {
        var database = new Database<TKey, TValue>();
        Set(database, "_entries", entries.ToList());
        // Keys are listed in the same order as the entries.
        Set(database, "_keys", entries.Select(entry => entry.Key).ToList());
        database.OnAfterDeserialize();
        return database;
    }
}
