using UnityEngine;

/// <summary>
/// Turns the joystick hand brake on or off, saving the choice.
/// </summary>
public class HandBrakeToggle : ToggleScript
{

    void OnEnable()
    {
        SetState(SettingsManager.handBrake);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.handBrake = state;
        Joystick.SetHandBrake(state);
    }
}
