/// <summary>
/// Splash UI state whose only listed transition is to Game.
/// </summary>
public class SplashState : UIState
{
    public SplashState(UIView view) : base(view)
    {
    }
    
    public override UIStateType[] Transitions  => new UIStateType[]
    {
        UIStateType.Game
    };
}
