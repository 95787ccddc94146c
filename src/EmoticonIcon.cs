using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many of one emoticon the account owns; clicks select it only when that number is
/// positive.
/// </summary>
public class EmoticonIcon : MonoBehaviour
{
  public MassSkin skin;
  public Text countText;
  private int count = -1;

  public void Click()
  {
    if (count > 0)
      EmoticonPanel.SelectMe(this);
  }

  /// <summary>
  /// Default is always available: its count is fixed at 1 and updates stop.
  /// </summary>
  void Update()
  {
    if (skin == MassSkin.Default)
    {
      count = 1;
      this.enabled = false;
      return;
    }
    if (count != GameBoard.accInfo.GetSmileCount(skin))
    {
      count = GameBoard.accInfo.GetSmileCount(skin);
      countText.text = count.ToString();
    }
  }
}
