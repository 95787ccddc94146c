/// <summary>
/// Toggle for the swapped control layout: it shows the stored setting when enabled, and each press
/// saves the new state and moves the joystick, split and feed buttons to match.
/// </summary>
public class ControlsSwapToggle : ToggleScript
{

    void OnEnable()
    {
        SetState(SettingsManager.controlSwap);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.controlSwap = state;
		Joystick.RefreshSwappedPosition (state);
        SplitButton.RefreshSwappedPosition(state);
        FeedButton.RefreshSwappedPosition(state);
    }
}
