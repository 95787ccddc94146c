/*
 * Keeps the emoticon panel in step with the account's smile counts and tracks the selected skin.
 * Awake gathers the child icons, finds the Default one and starts CheckIcons every 0.2 seconds
 * after a one-second delay. CheckIcons hides icons whose count is zero, falls back to Default if
 * the selected icon vanished, and slides the panel off-screen or back depending on play state and
 * how many icons are visible. SelectMe moves the frame onto the chosen icon, and GetSkinId reports
 * the static selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmoticonPanel : MonoBehaviour
{
  private static EmoticonPanel instance = null;

  public Image frame;

  private static MassSkin skin;
  private bool isHidden = true;
  private static EmoticonIcon[] allIcons;
  private static EmoticonIcon defaultIcon;

  void Awake()
  {
    // Expects exactly one Default icon among the children; without one, defaultIcon stays null
    // and reselecting fails.
    allIcons = GetComponentsInChildren<EmoticonIcon>();
    foreach (var item in allIcons)
    {
      if (item.skin == MassSkin.Default)
      {
        defaultIcon = item;
        break;
      }
    }
    instance = this;
    InvokeRepeating("CheckIcons", 1f, 0.2f);
  }

  void CheckIcons()
  {
    int sum = 0;
    foreach (var item in allIcons)
    {
      int c = GameBoard.accInfo.GetSmileCount(item.skin);
      if (c == 0 && item.gameObject.activeSelf)
      {
        item.gameObject.SetActive(false);
        if (skin == item.skin)
          SelectMe(defaultIcon);
      }
      else if (c > 0 && !item.gameObject.activeSelf)
        item.gameObject.SetActive(true);

      if (item.gameObject.activeSelf)
        sum++;
    }
    // The panel slides out when not playing or when only one icon is visible, and slides in only
    // once more than one is visible. The isHidden flag keeps each tween from restarting on every
    // tick.
    if (!GameBoard.isPlaying || (sum == 1 && !isHidden))
    {
      isHidden = true;
      LightTween.Stop(this.gameObject);
      RectTransform rt = GetComponent<RectTransform>();
      LightTween.MoveTo(this.gameObject, LightTween.Hash("position", new Vector3(-100f, rt.anchoredPosition.y, 0f), "time", 0.2f, "isrect", true, "easetype", LightTween.EaseType.easeInBack));
    }
    else if (sum > 1 && isHidden)
    {
      isHidden = false;
      LightTween.Stop(this.gameObject);
      RectTransform rt = GetComponent<RectTransform>();
      LightTween.MoveTo(this.gameObject, LightTween.Hash("position", new Vector3(0f, rt.anchoredPosition.y, 0f), "time", 0.2f, "isrect", true, "easetype", LightTween.EaseType.easeOutBack));
    }
  }


  void Start()
  {
  }

  public static void SelectMe(EmoticonIcon ei)
  {
    skin = ei.skin;
    instance.frame.transform.SetParent(ei.transform);
    instance.frame.transform.SetAsFirstSibling();
    instance.frame.transform.localPosition = Vector3.zero;
  }

  public static int GetSkinId()
  {
    return (int)skin;
  }
}
