/*
 * Animates a UI window in and out. Showing slides it from 60 units above its anchor to the anchor
 * while alpha fades from 0 to 1; hiding fades it out while it slides to 60 units below. Both take
 * 0.2 s. LightTween drives the motion and the alpha, calling OnUpdate with each alpha value and
 * OnShowComplete or OnHideComplete when it ends. isHidden guards both calls, so a repeated request
 * in the same direction does nothing.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class BasicWindow : MonoBehaviour {
    /// <summary>
    /// Starts false, so ShowWindow does nothing until HideWindow has run at least once.
    /// </summary>
    public bool isHidden = false;

    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    private Vector3 showPositionStart = new Vector3(0, 60, 0);
    private Vector3 hidePositionEnd = new Vector3(0, -60, 0);

    private bool showCompleteFlag = false;

    public Action ShowCompleteHandler = () => {};
    public Action ShowBeginHandler = () => {};

    public bool IsShowComplete { get{ return showCompleteFlag;}}

    protected virtual void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    public virtual void ShowWindow() {
        if ( isHidden) {
            isHidden = false;

            ShowBeginHandler();
            // Stops any tween still running on this object, such as an unfinished hide, before
            // restarting from the start pose.
            LightTween.Stop(gameObject);

            rectTransform.anchoredPosition = showPositionStart;
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);

            LightTween.MoveTo(gameObject, LightTween.Hash("position", Vector3.zero, "time", 0.2f, 
                "isrect", true, "easetype", LightTween.EaseType.easeOutSine, "oncomplete", "OnShowComplete"));
            LightTween.ValueTo(gameObject, LightTween.Hash("valueFrom", 0.0f, "valueTo", 1.0f, 
                "time", 0.2f, "onupdate", "OnUpdate"));
        }
    }

    public virtual void HideWindow(bool now = false) {
        if( !isHidden) { 
            isHidden = true;

            // An immediate hide skips OnHideComplete, so IsShowComplete is cleared here.
            if ( now) {
                gameObject.SetActive(false);
                showCompleteFlag = false;
            }
            else {
                LightTween.Stop(gameObject);
                LightTween.ValueTo(gameObject, LightTween.Hash("valueFrom", 1.0f, "valueTo", 0.0f, 
                    "time", 0.2f, "onupdate", "OnUpdate"));
                LightTween.MoveTo(gameObject, LightTween.Hash("position", hidePositionEnd, "time", 0.2f, 
                    "isrect", true, "easetype", LightTween.EaseType.easeInSine, "oncomplete", "OnHideComplete"));
            }
        }
    }

    private void OnHideComplete() {
        gameObject.SetActive(false);
        showCompleteFlag = false;
    }

    private void OnUpdate(float val) {
        canvasGroup.alpha = val;
    }

    /// <summary>
    /// This method is named as a string in the show tween's hash, as OnUpdate and OnHideComplete
    /// are in theirs, so renaming any of them breaks its callback.
    /// </summary>
    private void OnShowComplete() {
        showCompleteFlag = true;
        ShowCompleteHandler();
    }
}
