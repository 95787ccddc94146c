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
        // Written once here, so a balance of 0, which Update never sees change, is shown too.
        text.text = lastCoins.ToString();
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
