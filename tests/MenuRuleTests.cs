/*
 * Checks the menu rules against probe views built in a fresh world: which state changes the
 * UIStateMachine allows, the UIViewTransitionSolver's timing, queueing and fades, and the
 * CharacterSelectionSphere's skipping and wrapping. Views builds one Probe view per UIStateType,
 * in enum order, and can also build a solver that holds the given transitions. Machine wraps those
 * views in one state each and starts it. Assertions read the probes' shared call log and each
 * view's Canvas.enabled. Time moves through Frames, whose Run and Until the other rule tests use
 * as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Frames;
using S = UIStateType;

/// <summary>
/// Both helpers count 60 steps per second.
/// </summary>
static class Frames
{
    /// <summary>
    /// Rounds seconds times 60 to a step count, so Run(0.25f) steps 15 times and Run(0.5f) 30
    /// times; a span of at most half a step runs none.
    /// </summary>
    public static void Run(float seconds) { for (var i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Step(); }

    /// <summary>
    /// The check comes before each step, so nothing steps if the condition already holds, and the
    /// test fails once 3600 steps pass without it.
    /// </summary>
    public static void Until(Func<bool> done) { for (var i = 0; !done(); i++, Engine.Step()) Assert.True(i < 3600); }
}

// Menu rules: the UI state machine, the transition solver, the character picker.
public class MenuRuleTests : World
{
    /// <summary>
    /// Logs each Show and Hide before passing it on, so the order of calls across all views can be
    /// checked; the log is static and shared, which is why Views clears it.
    /// </summary>
    class Probe : UIView
    {
        public static readonly List<string> Calls = new();
        public override void Show() { Calls.Add("show " + Key); base.Show(); }
        public override void Hide() { Calls.Add("hide " + Key); base.Hide(); }
    }

    // Views indexed by UIStateType: Splash, MainMenu, Settings, Game.
    static UIView[] Views(bool solver, params UITransition[] transitions)
    {
        (UIView[] views, UIViewTransitionSolver s) = (null, null);
        Probe.Calls.Clear();
        Engine.Load(() =>
        {
            // The solver is built only on request, with its private transition list set by name
            // through GameScene.Set, which returns the component; otherwise each view is
            // initialized with null.
            s = solver ? GameScene.Set(new GameObject("Solver").AddComponent<UIViewTransitionSolver>(), "_transitions", transitions) : null;
            views = Enum.GetValues<S>().Select(key =>
            {
                var obj = new GameObject(key.ToString());
                // The Canvas gives Shown its enabled flag, and the CanvasGroup gives the fade test
                // its alpha.
                obj.AddComponent<Canvas>(); obj.AddComponent<GraphicRaycaster>(); obj.AddComponent<CanvasGroup>();
                return (UIView)GameScene.Set(obj.AddComponent<Probe>(), "Key", key);
            }).ToArray();
        });
        foreach (var view in views) view.Initialize(s);
        return views;
    }

    static UIView[] Machine(S initial)
    {
        var v = Views(false);
        // The states come in the same order as the views, each wrapping its own view; only the
        // initial one shows at start, as the first log entries show.
        new UIStateMachine(new UIState[] { new SplashState(v[0]), new MainMenuState(v[1]), new SettingsState(v[2]), new GameState(v[3]) }).Run(initial);
        return v;
    }

    /// <summary>
    /// Every transition here lasts 0.5 s on a straight curve from (0, 0) to (1, 1), so at 0.25 s a
    /// fade stands near its middle.
    /// </summary>
    static UITransition T(S from, S to, UITransitionType type) => new()
        { From = from, To = to, Transition = type, Time = 0.5f, LerpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) };

    static bool[] Shown(params UIView[] views) => views.Select(view => view.Canvas.enabled).ToArray();

    [Fact]
    public void StateMachineRefusesAChangeTheCurrentStateDoesNotList()
    {
        // Settings does not list Splash, so the log keeps only the start's show.
        Machine(S.Settings)[2].ChangeState(S.Splash);
        Assert.Equal(new[] { "show Settings" }, Probe.Calls);
        var v = Machine(S.Game);
        // Game lists no state, not even itself, so none of the four requests changes the log.
        foreach (var key in Enum.GetValues<S>()) v[3].ChangeState(key);
        Assert.Equal(new[] { "show Game" }, Probe.Calls);
    }

    [Fact]
    public void StateMachineExitsTheOldStateBeforeEnteringTheListedOne()
    {
        var v = Machine(S.MainMenu);
        // The exit is expected to hide MainMenu before Splash shows.
        v[1].ChangeState(S.Splash);
        Assert.Equal(new[] { "show MainMenu", "hide MainMenu", "show Splash" }, Probe.Calls);
        Assert.Equal(new[] { true, false }, Shown(v[0], v[1]));
        v[1].ChangeState(S.Game); // the hidden menu's view no longer reaches the machine
        Assert.Equal(3, Probe.Calls.Count);
    }

    [Fact]
    public void SolverQueuesATransitionRequestedWhileOneRuns()
    {
        var v = Views(true, T(S.MainMenu, S.Settings, UITransitionType.RightToLeft), T(S.Settings, S.Game, UITransitionType.TopToBottom));
        v[1].Show(); v[2].Show(); v[3].Show(); // the first shows at once; the third waits
        // After 15 steps the first transition is halfway: both of its views are on and Game is
        // still waiting.
        Run(0.25f);
        Assert.Equal(new[] { true, true, false }, Shown(v[1..]));
        // That makes 0.75 s in all: the first transition ended at 0.5 s, and the queued
        // Settings-to-Game one has run for 0.25 s, so both of its views are on.
        Run(0.5f);
        Assert.Equal(new[] { false, true, true }, Shown(v[1..])); // the first is over, the queued one runs
    }

    [Fact]
    public void SolverFadesLeaveBothCanvasGroupsOpaque()
    {
        var v = Views(true, T(S.MainMenu, S.Splash, UITransitionType.CrossFade))[..2];
        v[1].Show(); v[0].Show();
        // At 0.25 s, halfway along the linear curve, both groups are expected to be
        // part-transparent.
        Run(0.25f);
        Assert.All(v, view => Assert.InRange(view.CanvasGroup.alpha, 0.1f, 0.9f));
        // After 0.75 s the fade is over: both alphas are back at 1 and only Splash's canvas stays
        // enabled.
        Run(0.5f);
        Assert.All(v, view => Assert.Equal(1f, view.CanvasGroup.alpha));
        Assert.Equal(new[] { true, false }, Shown(v));
    }

    [Fact]
    public void SolverSwitchesAPairWithoutTransitionAfterOneFrame()
    {
        var v = Views(true);
        // No transition is listed for this pair, so both canvases are on in the frame of the
        // request and the old one goes off after one step.
        v[1].Show(); v[3].Show();
        Assert.Equal(new[] { true, true }, Shown(v[1], v[3]));
        Engine.Step();
        Assert.Equal(new[] { false, true }, Shown(v[1], v[3]));
    }

    /// <summary>
    /// Builds a picker over four characters, C0 to C3, that starts at the given index and moves
    /// with the left and right keys.
    /// </summary>
    static CharacterSelectionSphere Picker(int index, KeyCode left, KeyCode right)
    {
        var picker = new GameObject("Picker").AddComponent<CharacterSelectionSphere>();
        (picker.DefaultIndex, picker.LeftSwap, picker.RightSwap, picker.CharactersHolder) = (index, left, right, new GameObject("Holder"));
        picker.Characters = Enumerable.Range(0, 4).Select(i => new GameObject("C" + i).AddComponent<Character>()).ToArray();
        return picker;
    }

    [Fact]
    public void PickerSkipsTheOtherPickersIndexAndWrapsAtBothEnds()
    {
        CharacterSelectionSphere mine = null;
        // The other picker holds index 0 and, bound to KeyCode.None, never moves, so mine has to
        // keep skipping 0.
        Engine.Load(() => (mine = Picker(1, KeyCode.A, KeyCode.D)).OtherSphere = Picker(0, KeyCode.None, KeyCode.None));
        // Holds the key down for exactly one step, so the picker's Update sees one key-down per
        // tap.
        int Tap(KeyCode key) { Input.Press(key); Engine.Step(); Input.Release(key); return mine.Selected; }
        Assert.Equal(new[] { 3, 1, 2 }, new[] { KeyCode.A, KeyCode.D, KeyCode.D }.Select(Tap).ToArray()); // 1 -> (0 taken) -> 3 -> (0 taken) -> 1 -> 2
        // Only the selected character, index 2, is expected to stay active.
        Assert.Equal(new[] { false, false, true, false }, mine.Characters.Select(c => c.gameObject.activeSelf));
    }
}
