/*
 * Toggles fullscreen mode each time the button is pressed down.
 */
using UnityEngine;

public class FullScreenButton : MonoBehaviour {

    private int width;
    private int height;

    public void OnPointerDown() {
        Screen.fullScreen = !Screen.fullScreen;
    }
}
