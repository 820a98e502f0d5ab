/*
 * Forwards a state change to a UI view, using either the serialized target state or one passed in,
 * for example from a UI event.
 */
using UnityEngine;

public class StateChangeInvoker : MonoBehaviour
{
    [SerializeField]
    private UIView _view;

    [SerializeField]
    private UIStateType _state;

    public void ChangeState()
    {
        _view.ChangeState(_state);
    }
    
    public void ChangeState(UIStateType state)
    {
        _view.ChangeState(state);
    }
}
