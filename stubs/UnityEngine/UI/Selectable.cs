// Stand-in for Unity's UnityEngine.UI.Selectable, ColorBlock, Button and InputField: interactable state
// (own flag and parent CanvasGroups) with its colour tint, Button clicks and InputField text with events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        /// <summary>
        /// Only the normal and disabled colours and the multiplier exist here. Unity's ColorBlock
        /// also has highlighted, pressed and selected colours and a fadeDuration.
        /// </summary>
        public Color normalColor;
        public Color disabledColor;
        public float colorMultiplier;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            disabledColor = new Color32(200, 200, 200, 128),
            colorMultiplier = 1f
        };
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                ApplyTint();
            }
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set
            {
                m_Colors = value;
                ApplyTint();
            }
        }

        // Unset, it is the Graphic on the same object (what the editor assigns when the component is added).
        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>();
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        // Interactable unless this or a parent CanvasGroup (up to one that ignores its parents) says no.
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                    if (group.enabled && group.ignoreParentGroups) return m_Interactable;
                }
            }
            return m_Interactable;
        }

        private void ApplyTint()
        {
            Graphic g = targetGraphic;
            if (transition != Transition.ColorTint || g == null) return;
            Color tint = IsInteractable() ? m_Colors.normalColor : m_Colors.disabledColor;
            // The tint is applied at once with duration 0. Unity's Selectable fades it over the
            // ColorBlock's fadeDuration unless the change is instant.
            g.CrossFadeColor(tint * m_Colors.colorMultiplier, 0f, true, true);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        // A left click on an active, interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        // Setting the text cuts it to characterLimit, shows it in textComponent and fires onValueChanged.
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                // Only the length is limited here. Unity's InputField also validates the
                // characters by its content type and line type.
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        private void OnEnable()
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (textComponent != null)
            {
                textComponent.text = m_Text;
            }
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }
    }
}
