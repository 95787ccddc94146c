/*
 * Clickable tab button that paints itself with the selected or deselected sprite and color. Its
 * label shows the translation of translationKey, which subclasses fill from their type. A click on
 * an unselected tab asks its TabManager, set through SetTabManager, to select it; the manager then
 * calls Select on the old and the new tab.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tab : MonoBehaviour, IPointerClickHandler
{
    public Text text;

    public Color SelectedColor;
    public Color DeselectedColor;

    public Sprite SelectedSprite;
    public Sprite DeselectedSprite;

    public bool isSelected = false;
    private TabManager manager;
    /// <summary>
    /// Subclasses overwrite this key in Awake, and Start translates it.
    /// </summary>
    protected string translationKey = "@none";

    void Start()
    {
        Translate();
    }

    public void Translate()
    {
        text.text = TranslationManager.GetTranslation(translationKey);
    }

    public void SetTabManager (TabManager manager)
    {
        this.manager = manager;
    }

    public void Select(bool sel)
    {
        isSelected = sel;

        Image image = GetComponent<Image>();
        image.sprite = sel ? SelectedSprite : DeselectedSprite;
        image.color = sel ? SelectedColor : DeselectedColor;
    }

    public void OnPointerClick(PointerEventData pointer)
    {
        // A click on the tab that is already selected is ignored, so it is not reselected.
        if (!isSelected)
        {
            manager.SelectTab(this);
        }
    }

    protected virtual void OnValidate()
    {
        if (!Application.isPlaying)
        {
            Select(isSelected);
            text.text = TranslationManager.GetTranslation(translationKey);
        }
    }
}
