/// <summary>
/// Ties a state to a UIView. The key comes from the view. Entering shows the view and subscribes to
/// its StateChanged requests, and exiting hides it and unsubscribes.
/// </summary>
public abstract class UIState : State<UIStateType>
{
    protected UIView _view;

    public override UIStateType Key => _view.Key;

    public UIState(UIView view)
    {
        _view = view;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _view.Show();
        _view.StateChanged += ChangeState;
    }

    public override void OnExit()
    {
        base.OnExit();
        _view.Hide();
        _view.StateChanged -= ChangeState;
    }
}
