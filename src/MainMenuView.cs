/*
 * Counts idle time while its canvas is enabled and switches to the Splash state after a serialized
 * number of seconds with no key held and no mouse movement.
 */
using UnityEngine;

public class MainMenuView : UIView
{
    [SerializeField] private float _inactiveTimeToShowSplash;
    private float _timeToSplash;
    private Vector3 _lastMousePosition;

    public override void Show()
    {
        _timeToSplash = 0;
        base.Show();
    }

    private void Update()
    {
        if (!Canvas.enabled) return;

        _timeToSplash += Time.deltaTime;
        // The first frame compares against the zero vector, since the last mouse position starts
        // unset.
        if (Input.anyKey || Input.mousePosition != _lastMousePosition) _timeToSplash = 0;
        
        _lastMousePosition = Input.mousePosition;
        if(_timeToSplash > _inactiveTimeToShowSplash) ChangeState(UIStateType.Splash);
    }
}
