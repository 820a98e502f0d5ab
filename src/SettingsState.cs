/// <summary>
/// Settings UI state whose only listed transition leads back to the main menu.
/// </summary>
public class SettingsState : UIState
{
    public SettingsState(UIView view) : base(view)
    {
    }

    public override UIStateType[] Transitions => new UIStateType[]
    {
        UIStateType.MainMenu
    };
}
