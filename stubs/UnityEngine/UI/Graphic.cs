// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, Text and Image, and UnityEngine.CanvasRenderer.
// Nothing is drawn: a Graphic keeps its colour and content, and its CanvasRenderer keeps the tint that
// CrossFadeColor / CrossFadeAlpha tween over time (a coroutine on the Graphic, as Unity's TweenRunner).
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public void SetAlpha(float alpha) => color.a = alpha;
        public float GetAlpha() => color.a;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public bool raycastTarget = true;
        /// <summary>
        /// material is a plain field here and stays null until set. Unity's Graphic.material is a
        /// property that falls back to a default material when none is set.
        /// </summary>
        public Material material;
        [NonSerialized] private Coroutine tween;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        private void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer cr = canvasRenderer;
            if (cr == null || (!useRGB && !useAlpha)) return;
            Color from = cr.GetColor();
            if (!useRGB) target = new Color(from.r, from.g, from.b, target.a);
            if (!useAlpha) target.a = from.a;
            if (tween != null) StopCoroutine(tween);
            tween = null;
            if (from.Equals(target)) return;
            if (!gameObject.activeInHierarchy)
            {
                cr.SetColor(target);
                return;
            }
            tween = StartCoroutine(Tween(cr, from, target, duration, ignoreTimeScale));
        }

        private IEnumerator Tween(CanvasRenderer cr, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            cr.SetColor(to);
            tween = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }
}
