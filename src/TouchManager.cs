/*
 * Turns pointer input on the board into game actions. A second click within Config.CLICK_DELAY of
 * the previous one counts as a double click. Its screen position is converted to a world point
 * and, unless controlsV2 is on, triggers the split or the shoot callback depending on SplitButton.
 * Drag events are relayed to static delegates that other code subscribes to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchManager : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Camera BoardCamera;
    private static TouchManager _instance = null;
    private Vector2 _worldPoint;
    private bool _doubleClick;

    public static Vector2 worldPoint
    {
        get { return _instance._worldPoint; }
    }

    public static TouchManager Instance
    {
        get { return _instance; }
    }

    public Action<Vector2> OnDoubleClickSplit = point => { };
    public Action<Vector2> OnDoubleClickShoot = point => { };

    void Awake()
    {
        // Only the first instance is kept; any later one logs a warning and destroys its own
        // object.
        if (_instance != null)
        {
            Debug.LogWarning("More than 1 instance of TouchManager");
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    public void OnPointerClick(PointerEventData pointer)
    {
        // Each click cancels the pending reset and starts a new one, so a chain of quick clicks
        // keeps firing. For example, three quick clicks fire two double clicks.
        CancelInvoke();
        if (_doubleClick)
        {
            _worldPoint = BoardCamera.ScreenToWorldPoint(pointer.position).ToVector2();
            if (!SettingsManager.controlsV2)
            {
                if (SplitButton.IsSplit())
                {
                    OnDoubleClickSplit(_worldPoint);
                }
                else
                {
                    OnDoubleClickShoot(_worldPoint);
                }
            }
        }
        _doubleClick = true;
        Invoke("ResetDoubleClick", Config.CLICK_DELAY);
    }

    public delegate void DragEvent(PointerEventData ped);

    public static DragEvent onBeginDrag;
    public void OnBeginDrag(PointerEventData pointer)
    {
        if (!ReferenceEquals(onBeginDrag, null))
        {
            onBeginDrag(pointer);
        }
    }

    public static DragEvent onEndDrag;
    public void OnEndDrag(PointerEventData pointer)
    {
        if (!ReferenceEquals(onEndDrag, null))
        {
            onEndDrag(pointer);
        }
    }

    public static DragEvent onDrag;
    public void OnDrag(PointerEventData pointer)
    {
        if (!ReferenceEquals(onDrag, null))
        {
            onDrag(pointer);
        }
    }

    private void ResetDoubleClick()
    {
        _doubleClick = false;
    }
}
