/// <summary>
/// Toggle for the alternate control mode: it mirrors the stored setting on enable, and a press
/// saves it, switches the split and feed buttons and updates the settings help.
/// </summary>
public class ControlsV2Toggle : ToggleScript
{

    void OnEnable()
    {
        SetState(SettingsManager.controlsV2);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.controlsV2 = state;
        SplitButton.SetControlV2(state);
        FeedButton.SetControlV2(state);
        SettingsPopup.HelpSwitch();
    }
}
