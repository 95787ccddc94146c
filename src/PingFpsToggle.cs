/// <summary>
/// Toggle for the ping and frame rate display: it shows the stored setting on enable, and a press
/// saves it and shows or hides the fps object.
/// </summary>
public class PingFpsToggle : ToggleScript
{

    void OnEnable()
    {
        SetState(SettingsManager.pingFps);
    }

    public override void Press()
    {
        base.Press();
        SettingsManager.pingFps = state;
        fps.instance.gameObject.SetActive(state);
    }
}
