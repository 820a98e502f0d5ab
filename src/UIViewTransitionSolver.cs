/*
 * Plays animated swaps between UIView instances, choosing settings from a serialized list keyed by
 * the pair of the views' state keys. TryTransition records the current view and the target, then
 * either starts the Transitioning coroutine or queues the record if one is already running.
 * Transitioning shows the target canvas, blocks input on both views, runs a slide or fade sampled
 * from a curve over the configured time, then hides the source and plays any queued records in
 * order. TryTransition returns false until SetCurrentView has supplied a view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Type = UITransitionType;

public class UIViewTransitionSolver : MonoBehaviour
{
    [SerializeField] private UITransition[] _transitions;

    public struct UITransitionRuntime
    {
        public UITransition Data;
        public UIView From, To;
    }

    private Queue<UITransitionRuntime> _transitionQueue;
    private Dictionary<(UIStateType,UIStateType), UITransition> _mappedTransitions;

    private UIView _currentView;

    private Coroutine _coroutine;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        _mappedTransitions = new Dictionary<(UIStateType, UIStateType), UITransition>();
        _transitionQueue = new Queue<UITransitionRuntime>();

        _transitions?.Loop(element =>
        {
            // Only the first entry for each From/To pair is kept; later duplicates are ignored.
            if(!_mappedTransitions.ContainsKey((element.From, element.To)))
                _mappedTransitions.Add((element.From, element.To), element);
        });
    }

    public bool TryTransition(UIView view)
    {
        if (_currentView == null || view == null) return false;

        // Covers calls made before Awake has built the maps.
        if (_mappedTransitions == null) Initialize();
        
        var transition = new UITransitionRuntime()
        {
            From = _currentView,
            To = view,
            Data = new UITransition{Transition = Type.None},
        };

        // From is captured now, so a queued transition keeps the view that was current when it was
        // requested.
        _mappedTransitions.TryGetValue((_currentView.Key, view.Key), out transition.Data);

        // While a coroutine runs, the request waits here and is played by Transitioning once
        // earlier ones finish.
        if (_coroutine != null) _transitionQueue.Enqueue(transition);
        else _coroutine = StartCoroutine(Transitioning(transition));

        return true;
    }

    public void SetCurrentView(UIView view) => _currentView = view;

    private IEnumerator Transitioning(UITransitionRuntime transition)
    {
        // The target is shown before animating so both views are visible together; both raycasters
        // stay off until the swap completes.
        transition.To.Canvas.enabled = true;
        transition.To.GraphicRaycaster.enabled = false;
        transition.From.GraphicRaycaster.enabled = false; //Can get stuck on "Pointer Down" unless its set to false

        // For unmatched types this yields null, which just waits one frame before the swap.
        yield return SelectTransitionCoroutine(transition);

        transition.From.Canvas.enabled = false;
        transition.From.GraphicRaycaster.enabled = true;
        transition.To.GraphicRaycaster.enabled = true;

        // Queued transitions run inside this same coroutine, so _coroutine stays set until the
        // queue empties and further requests keep queuing.
        if (_transitionQueue.Count > 0)
        {
            var nextTransition = _transitionQueue.Dequeue();
            yield return Transitioning(nextTransition);
        }
        else
        {
            _coroutine = null;
        }
    }

    private IEnumerator SelectTransitionCoroutine(UITransitionRuntime transition)
    {
        return transition.Data.Transition switch
        {
            Type.TopToBottom => TransitionRectTransform(transition, Vector3.down * Screen.height),
            Type.BottomToTop => TransitionRectTransform(transition, Vector3.up * Screen.height),
            Type.RightToLeft => TransitionRectTransform(transition, Vector3.left * Screen.width),
            Type.LeftToRight => TransitionRectTransform(transition, Vector3.right * Screen.width),
            Type.FadeIn => TransitionFade(transition, true, false),
            Type.FadeOut => TransitionFade(transition, false, true),
            Type.CrossFade => TransitionFade(transition, true, true),
            _ => null,
        };
    }

    private IEnumerator TransitionRectTransform(UITransitionRuntime transition, Vector3 shift)
    {
        yield return TransitionWrapper(transition, lerp =>
        {
            transition.From.transform.localPosition = shift * Mathf.Lerp(0, 1, lerp);
            transition.To.transform.localPosition = shift * Mathf.Lerp(-1, 0, lerp);
        });

        // Resetting is needed because the loop ends before the curve is sampled at 1.
        transition.From.transform.localPosition = Vector3.zero;
        transition.To.transform.localPosition = Vector3.zero;
    }

    private IEnumerator TransitionFade(UITransitionRuntime transition, bool fadeIn, bool fadeOut)
    {
        // Starting the target at zero keeps it from showing fully opaque before the first step.
        if (fadeIn) transition.To.CanvasGroup.alpha = 0;

        yield return TransitionWrapper(transition, lerp =>
        {
            if (fadeOut) transition.From.CanvasGroup.alpha = 1 - lerp;
            if (fadeIn) transition.To.CanvasGroup.alpha = lerp;
        });

        // Both alphas return to 1 so each view is opaque on its next use; the source's canvas is
        // hidden by Transitioning.
        transition.From.CanvasGroup.alpha = 1;
        transition.To.CanvasGroup.alpha = 1;
    }

    private IEnumerator TransitionWrapper(UITransitionRuntime transition, Action<float> onStep)
    {
        // Converts duration into progress per second; e.g. Time 0.5 gives speed 2, so the loop
        // ends after about half a second.
        var speed = 1 / transition.Data.Time;

        // i stays below 1 inside the loop, so onStep only sees curve values for i in [0, 1).
        for(float i = 0; i < 1; i += Time.deltaTime * speed)
        {
            var lerp = transition.Data.LerpCurve.Evaluate(i);
            onStep?.Invoke(lerp);
            yield return null;
        }
    }
}
