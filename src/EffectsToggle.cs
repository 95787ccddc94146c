/*
 * Toggle that shows effects as on while low physics is off; a press stores the inverse of its
 * state.
 */
using UnityEngine;

public class EffectsToggle : ToggleScript
{

    void OnEnable()
    {
        SetState(!SettingsManager.lowPhysics);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.lowPhysics = !state;
    }
}
