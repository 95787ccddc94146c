/*
 * Flies coin icons from a battle-world position to the on-screen coin counter and credits one coin
 * to the account as each arrives. Awake pre-creates a pool of ten inactive coins and finds the
 * counter's RectTransform. AddCoins converts the world point through the battle camera to screen
 * space and then into canvas-local coordinates. SpawnOne takes a pooled coin, tweens its scale and
 * position, and returns it to the pool in the completion callback. The static members rely on a
 * single instance having run Awake first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoinsManager : MonoBehaviour
{
  public GameObject coinPrefab;
  public Camera BattleCamera;
  public Camera UICamera;

  private LinkedList<GameObject> coins = new LinkedList<GameObject>();
  private static RectTransform target;
  private static CoinsManager instance;
  private static RectTransform canvasRoot;

  void Awake()
  {
    instance = this;
    canvasRoot = transform.root.GetComponent<RectTransform>();
    for (int i = 0; i < 10; i++)
    {
      GameObject newCoin = GameObject.Instantiate(coinPrefab);
      newCoin.transform.SetParent(this.transform);
      newCoin.transform.localScale = Vector3.one;
      newCoin.SetActive(false);
      coins.AddLast(newCoin);
    }

    CoinsText coinTarget = FindObjectOfType<CoinsText>();
    target = coinTarget.GetComponent<RectTransform>();
  }

  public static void AddCoins(int count, Vector3 blobPosition)
  {
    Vector3 screenPosition = instance.BattleCamera.WorldToScreenPoint(blobPosition);
    Vector2 rectPosition = ConvertScreenToRect(screenPosition);

    for (int i = 0; i < count; i++)
    {
      instance.SpawnOne(rectPosition);
    }
  }

  void SpawnOne (Vector2 blobPosition)
  {
    // With all ten coins in flight, the coin is credited at once without animation.
    if (coins.Count == 0)
    {
      GameBoard.accInfo.coins++;
      return;
    }
    GameObject coin = coins.First.Value;
    coins.RemoveFirst();
    coin.transform.localScale = Vector3.zero;
    coin.gameObject.SetActive(true);
    coin.GetComponent<RectTransform>().anchoredPosition = blobPosition;
    Action callback = () =>
      {
        coin.gameObject.SetActive(false);
        GameBoard.accInfo.coins++;
        coins.AddLast(coin);
      };
    // A random delay of up to 0.5s staggers coins spawned together.
    float time = UnityEngine.Random.Range(0, 0.5f);
    LightTween.ScaleTo(coin, LightTween.Hash("scale", Vector3.one, "time", 0.1f, "delay", time));
    LightTween.MoveTo(coin, LightTween.Hash("position", target.position, "time", 0.3f, "delay", 0.1f + time, "islocal", false, "easetype", LightTween.EaseType.easeInSine, "completeaction", callback));
  }

  public static Vector2 ConvertScreenToRect(Vector2 pos)
  {
    Vector2 localPos;
    RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot, pos, instance.UICamera, out localPos);
    return localPos;
  }
}
