/*
 * Toggle for the floating joystick: on enable it shows the stored setting, and a press saves the
 * new state and applies it to the joystick.
 */
using UnityEngine;

public class FloatingJoystickToggle : ToggleScript
{

    void OnEnable()
    {
        SetState(SettingsManager.floatingJoystick);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.floatingJoystick = state;
        Joystick.SetFloating(state);
    }
}
