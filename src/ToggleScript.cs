/*
 * Switch-style toggle: a knob image sits at -offset or +offset, and the background takes the off
 * or on color. SetState places the knob at once for a stored value. Press flips the state and
 * tweens the knob over 0.3 seconds. A drag flips the toggle once it passes 5% of the screen width
 * in the matching direction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler
{

    public Image up;
    public Image bg;

    public bool state;

    public Color32 onColor;
    public Color32 offColor;

    public int offset = 16;

    private bool isDragging;
    
    /// <summary>
    /// Press ignores calls while this is false: a drag that has already flipped the toggle clears
    /// it, and the next pointer down sets it again.
    /// </summary>
    private bool initiatorIsButton = true;

    public void OnDrag(PointerEventData pointer)
    {
        if (!isDragging)
        {
            return;
        }
        // A positive delta means the pointer moved left from where it was pressed. On a screen
        // 1000 pixels wide, moving more than 50 pixels left turns an on toggle off, and moving
        // more than 50 pixels right turns an off toggle on.
        float delta = pointer.pressPosition.x - pointer.position.x;
        if (delta > Screen.width * 0.05f && state)
        {
            Press();
            // Dragging stops here, so one drag flips the state at most once.
            isDragging = false;
            initiatorIsButton = false;
        }
        else if (delta < -Screen.width * 0.05f && !state)
        {
            Press();
            isDragging = false;
            initiatorIsButton = false;
        }
    }

    public void OnBeginDrag(PointerEventData pointer)
    {
        isDragging = true;
    }

    public void OnEndDrag(PointerEventData pointer)
    {
        isDragging = false;
    }

    public void OnPointerDown(PointerEventData pointer)
    {
        initiatorIsButton = true;
    }

    private void UpdateState()
    {
        if (!state)
        {
            LightTween.MoveTo(up.gameObject, LightTween.Hash("position", new Vector3(-offset, 0), "islocal", true, "isrect", true, "time", 0.3f));
            bg.color = offColor;
        }
        else
        {
            LightTween.MoveTo(up.gameObject, LightTween.Hash("position", new Vector3(offset, 0), "islocal", true, "isrect", true, "time", 0.3f));
            bg.color = onColor;
        }
    }

    public void SetState(bool st)
    {
        // Without the knob image nothing is drawn and the state is left unchanged.
        if (up == null)
        {
            return;
        }

        if (st)
        {
            // Unlike Press, this places the knob without a tween, which suits values restored on
            // enable.
            up.transform.localPosition = new Vector3(offset, 0, 0);
            bg.color = onColor;
        }
        else
        {
            up.transform.localPosition = new Vector3(-offset, 0, 0);
            bg.color = offColor;
        }
        state = st;
    }

    void OnValidate()
    {
        SetState(state);
    }

    public virtual void Press()
    {
        if (!initiatorIsButton)
            return;

        Debug.Log ("Press toggle");
        // Subclasses call this base method first and then read state, which by then holds the
        // flipped value.
        state = !state;
        UpdateState();
    }
}
