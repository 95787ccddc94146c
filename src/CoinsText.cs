using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CoinsText : MonoBehaviour
{
    Text text;
    int lastCoins = 0;

    void Start()
    {
        text = GetComponent<Text>();
    }

    /// <summary>
    /// Polls every frame and rewrites the text only when the coin count changes.
    /// </summary>
    void Update()
    {
        if (lastCoins != GameBoard.accInfo.coins)
        {
            lastCoins = GameBoard.accInfo.coins;
            text.text = lastCoins.ToString();
        }
    }
}
