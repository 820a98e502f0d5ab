using System.Collections.Generic;
using System.Linq;

public class UIStateMachine
{
    private readonly Dictionary<UIStateType, UIState> _states = new Dictionary<UIStateType, UIState>();
    private UIState _current;

    public UIStateMachine(UIState[] states)
    {
        foreach (var state in states)
        {
            _states.Add(state.Key, state);
            state.ChangeRequested += ChangeState;
        }
    }

    public void Run(UIStateType initial)
    {
        _current = _states[initial];
        _current.OnEnter();
    }

    /// <summary>
    /// Moves only to a state the current one lists; the old state exits before the new one enters.
    /// </summary>
    private void ChangeState(UIStateType key)
    {
        if (!_current.Transitions.Contains(key))
        {
            return;
        }

        _current.OnExit();
        _current = _states[key];
        _current.OnEnter();
    }
}
