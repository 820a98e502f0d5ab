/// <summary>
/// Wraps the game view as a UI state with an empty transition list.
/// </summary>
public class GameState : UIState
{
    public GameState(UIView view) : base(view)
    {
    }

    public override UIStateType[] Transitions => new UIStateType[0];
}
