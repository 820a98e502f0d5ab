/// <summary>
/// Main menu UI state, listing Splash, Settings and Game as the states it may move to.
/// </summary>
public class MainMenuState : UIState
{
    public MainMenuState(UIView view) : base(view)
    {
    }

    public override UIStateType[] Transitions => new UIStateType[]
    {
        UIStateType.Splash,
        UIStateType.Settings,
        UIStateType.Game,
    };
}
