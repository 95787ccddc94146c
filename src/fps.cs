/*
 * Counts frames over a 1.5-second real-time window, then writes FPS, ping and received megabytes
 * into this object's Text; with pingFps off, Awake deactivates the object so Update never runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class fps : MonoBehaviour
{
    public static fps instance;
    // Attach this to a Text to make a frame rate display.
    private float updateInterval = 1.5f;
    private int frames = 0;
    private float timeleft; // Left time for current interval
    private Text gui;
    private void Awake() {
        instance = this;
        gui = GetComponent<Text>();
        timeleft = updateInterval;
        if (SettingsManager.pingFps)
          return;
         gameObject.SetActive(false);
    }
    void Update() {
        // Unscaled time keeps the window running even when timeScale is zero.
        timeleft -= Time.unscaledDeltaTime;
        frames++;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // Averages over the window, e.g. 90 frames / 1.5 = 60 FPS.
            gui.text = string.Format("FPS: {0:00} Ping: {1}ms Traff: {2:0.00}mb", frames / updateInterval, NetworkManager.Instance.CurrentPing, NetworkManager.Instance.BytesReceived / 1024f / 1024f);
            
            timeleft = updateInterval;
            frames = 0;
        }
    }
}
