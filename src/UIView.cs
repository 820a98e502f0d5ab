/*
 * Base for a screen canvas keyed by UIStateType. Awake caches the required components and disables
 * the canvas, so views start hidden. Show lets the transition solver take over if it can and
 * otherwise enables the canvas directly, then records the view as current with the solver.
 * ChangeState raises StateChanged, which the UIState of the active view listens to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup))]
public abstract class UIView : MonoBehaviour, IDatabaseItem<UIStateType>
{
    private UIViewTransitionSolver _transitionSolver;
    public Canvas Canvas { get; private set; }
    public GraphicRaycaster GraphicRaycaster { get; private set; }
    public CanvasGroup CanvasGroup { get; private set; }
    
    [field: SerializeField]
    public UIStateType Key { get; private set; }
    
    protected virtual void Awake()
    {
        Canvas = GetComponent<Canvas>();
        GraphicRaycaster = GetComponent<GraphicRaycaster>();
        CanvasGroup = GetComponent<CanvasGroup>();
        Canvas.enabled = false;
    }

    public void Initialize(UIViewTransitionSolver transitionSolver)
    {
        _transitionSolver = transitionSolver;
    }

    public virtual void Show()
    {
        // The null check comes first, so TryTransition is only called when a solver exists. A
        // failed transition falls back to enabling the canvas.
        if (_transitionSolver == null || !_transitionSolver.TryTransition(this))
        {
            Canvas.enabled = true;
        }
        _transitionSolver?.SetCurrentView(this);
    }

    public virtual void Hide()
    {
        // When a solver is set, Hide itself changes nothing on the canvas.
        if (_transitionSolver == null)
        {
            Canvas.enabled = false;
        }
    }

    public event Action<UIStateType> StateChanged;
    
    public virtual void ChangeState(UIStateType state)
    {
        StateChanged?.Invoke(state);
    }
}
