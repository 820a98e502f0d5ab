/*
 * Runs a TimeSine text animation only while the splash view is shown, restarting it each time.
 */
using UnityEngine;

public class SplashView : UIView
{
    [SerializeField] private TimeSine _textAnimation;

    public override void Show()
    {
        base.Show();
        // Resetting before enabling starts each showing from the animation's beginning.
        _textAnimation.ResetTimer();
        _textAnimation.enabled = true;
    }

    public override void Hide()
    {
        base.Hide();
        _textAnimation.enabled = false;
    }
}
