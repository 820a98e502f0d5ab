/*
 * Builds and starts the UI state machine once. Each view in the database first receives the
 * transition solver. Then one state is created per view key, and the machine starts at _initState.
 * Because Run returns early when a machine exists, calling it again after Start has no effect.
 */
using System.Linq;
using UnityEngine;

public class UIController : MonoBehaviour
{
    [SerializeField]
    private bool _runOnStart = true;
    
    [SerializeField]
    private Database<UIStateType, UIView> _views;

    [SerializeField]
    private UIViewTransitionSolver _transitionSolver;
    
    [SerializeField]
    private UIStateType _initState;

    private UIStateMachine _stateMachine;

    private void Start()
    {
        if (_runOnStart)
        {
            Run();
        }
    }

    public void Run()
    {
        if (_stateMachine is not null)
            return;
        
        _views.Loop(element =>
        {
            element.Value.Initialize(_transitionSolver);
        });
        
        _stateMachine = new UIStateMachine(_views.Select(element => CreateState(element.Key)).ToArray());
        _stateMachine.Run(_initState);
    }

    /// <summary>
    /// A key with no matching case yields null in the array handed to the state machine.
    /// </summary>
    private UIState CreateState(UIStateType state) => state switch
    {
        UIStateType.Splash => new SplashState(_views[state]),
        UIStateType.MainMenu => new MainMenuState(_views[state]),
        UIStateType.Settings => new SettingsState(_views[state]),
        UIStateType.Game => new GameState(_views[state]),
        _ => null
    };
}
