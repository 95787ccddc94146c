/*
 * Singleton behind the skin and background picker. It indexes its child SkinSettings by skin id
 * and BackSettings by back type, tracks the current skin in a static field, and serves materials
 * and nick colors for any skin id. Selecting a locked skin plays a video ad, then sends a buy
 * request and remembers the skin in toSelectAfterRefresh, and the next RefreshLocks selects it if
 * its unlock has arrived. RestoreSkin reapplies the account's saved skin and falls back to key 0
 * when a timed unlock has expired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class SkinsManager : MonoBehaviour
{
	public Image selectFrame;
    public Image backSelectFrame;
    public Renderer backRenderer;
    public GameObject BuyButton;
	public Text BuyButtonText;
	
	private Dictionary<int, SkinSettings> skinsCached = new Dictionary<int, SkinSettings>();
	
	public static SkinsManager instance;
	
    static SkinSettings currentSkin = null;
    static Dictionary<Back, BackSettings> backsCached = new Dictionary<Back, BackSettings>();
	static SkinSettings toSelectAfterRefresh = null;

    void Awake()
    {
        // A second copy destroys itself, so the first instance and its cache stay in use.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
		var skins = GetComponentsInChildren<SkinSettings>();
		foreach (var skin in skins)
		{
			skinsCached.Add((int)skin.skin, skin);
		}

        var backs = GetComponentsInChildren<BackSettings>();
        foreach (var back in backs)
        {
            // backsCached is static, so it survives a reload while instance is reset; a repeated
            // back type replaces the entry of the destroyed instance.
            backsCached[back.backType] = back;
        }

        // Key 0 must exist among the children, because it is the fallback skin throughout.
        currentSkin = skinsCached[0];
    }

    public void RestoreSkin()
    {
        var skinId = GameBoard.accInfo.selectedSkin;
        var skin = skinsCached.ContainsKey(skinId) ? skinsCached[skinId] : skinsCached[0];
        ChooseSkin(skin);

        // An expired timed unlock reverts to key 0; when skinsUnlocked is set, any skin is kept.
        if (skin.skin > Skin.Default && !GameBoard.accInfo.skinsUnlocked)
        {
            long time = GameBoard.accInfo.GetSkinUnlockedTill(skin.skin);
            if (time <= SettingsManager.GetGMTInSec())
            {
                skin = skinsCached[0];
                ChooseSkin(skin);
            }
        }
    }

    void RestoreBack()
    {
        var back = SettingsManager.back;
        if (backsCached.ContainsKey(back))
        {
            backRenderer.material = backsCached[back].material;
            // The frame is parented to the chosen tile and centered on it with unit scale.
            backSelectFrame.transform.SetParent(backsCached[back].transform);
            backSelectFrame.transform.localPosition = Vector3.zero;
            backSelectFrame.transform.localScale = Vector3.one;
        }
    }

    void OnEnable()
    {
        RestoreBack();
        RestoreSkin();

        if (GameBoard.accInfo.skinsUnlocked)
        {
            BuyButton.SetActive(false);
        }
        else
        {
            BuyButtonText.text = TranslationManager.GetTranslation("@Skins_BuyAll");
            var price = PurchaseManager.GetUnlimPrice();
            // The price is appended only when the purchase manager returns one.
            if (price != null)
            {
                BuyButtonText.text += " " + price;
            }
        }

        RefreshLocks();
    }

    public static void RefreshLocksFromPacket()
    {
        // While the picker is inactive the refresh is skipped; OnEnable recomputes the locks when
        // it is shown.
        if (instance.gameObject.activeInHierarchy)
        {
            instance.RefreshLocks();
        }
    }
    
    public void RefreshLocks()
    {
        RestoreSkin();

        int now = SettingsManager.GetGMTInSec();

        foreach (var skinSetting in skinsCached.Values)
        {
            if (GameBoard.accInfo.skinsUnlocked || skinSetting.skin == Skin.Default)
            {
                skinSetting.LockImage.gameObject.SetActive(false);
                continue;
            }

            long time = GameBoard.accInfo.GetSkinUnlockedTill(skinSetting.skin);

            if (time <= now)
            {
                skinSetting.LockImage.gameObject.SetActive(true);
                skinSetting.LockImage.fillAmount = 1;
            }
            else
            {
                long left = time - now;
                skinSetting.LockImage.gameObject.SetActive(true);
                // Fade window of 28800 seconds: with 7200 seconds left, f is 0.75 and the fill is
                // 0.675; with 28800 or more left, the fill is 0.
                const float fadeSec = 28800f;

                float f = (fadeSec - left) / fadeSec;
                f = Mathf.Clamp01(f);

                // Capping the fill at 0.9 keeps timed unlocks below 1, the value SelectSkin reads
                // as fully locked.
                skinSetting.LockImage.fillAmount = f * 0.9f;
                skinSetting.LockImage.CrossFadeAlpha(f, 0.4f, true);

                // A skin bought through an ad is chosen only once its unlock time shows up here.
                if (toSelectAfterRefresh == skinSetting)
                {
                    ChooseSkin(skinSetting);
                }
            }
        }

        // Cleared after each pass, so a pending choice lasts for only one refresh.
        toSelectAfterRefresh = null;
    }

	public static void SelectSkin(int id)
	{
		var skinSettings = instance.skinsCached[id];
		if (skinSettings == currentSkin)
		{
			return;
		}

		// A fill of 1 marks an expired or never-unlocked skin; key 0 and the buy-all state bypass
		// the ad.
		if (!GameBoard.accInfo.skinsUnlocked && skinSettings.LockImage.fillAmount >= 1f && id != 0)
		{
			Action<bool> onComplete = (bool success) => {
				if (success)
				{
					INetOutPacket outPacket = new RequestBuy(skinSettings.skin);
					// When offline, the buy request is queued to send once connected.
					if (!NetworkManager.Connected())
					{
						Debug.Log("Not connected!!");
						GameBoard.instance.ScheduleOnConnect(outPacket);
					}
					else
					{
						NetworkManager.Instance.SendPacket(outPacket);
					}
					toSelectAfterRefresh = skinSettings;
					
					// Reports the skin being unlocked, not currentSkin, which is still the previous
					// selection at this point.
					Analytics.Transaction("Skin_" + skinSettings.skin, 0.01m, "USD");
					Analytics.CustomEvent("unlockSkin", new Dictionary<string, object>
					{
						{ "skinName", skinSettings.skin.ToString() },
					});
				}
			};

			VideoAdsManager.ShowAds(onComplete);
		}
		else
		{
			ChooseSkin(skinSettings);
		}
	}

    public static void SelectBack(Back back)
    {
        if (backsCached.ContainsKey(back))
        {
            instance.backRenderer.material = backsCached[back].material;
            // The choice is persisted through SettingsManager; unlike RestoreBack, the frame is
            // moved by world position, not reparented.
            SettingsManager.back = back;
            instance.backSelectFrame.transform.position = backsCached[back].transform.position;
        }
    }

    static void ChooseSkin(SkinSettings skinSettings)
    {
        instance.selectFrame.transform.SetParent(skinSettings.SelectableImage.transform);
        instance.selectFrame.transform.localPosition = Vector3.zero;
        currentSkin = skinSettings;
        // Stores the choice on the shared account, where RestoreSkin reads it back.
        GameBoard.accInfo.selectedSkin = (int)currentSkin.skin;
    }
    
	public static void RefreshSkin()
	{
		SkinsManager.currentSkin.Reset();
	}

	public static int GetSkinId()
	{
		return (int)SkinsManager.currentSkin.skin;
	}

	public static int GetMaterialId()
	{
		return SkinsManager.currentSkin.currentMaterialId;
	}

	public static Color32 GetSkinColor()
	{
		return SkinsManager.currentSkin.GetColor();
	}

	public static Material GetMaterial(int skinId, int matId, Color32 color)
	{
		SkinSettings skin;
		if (instance.skinsCached.ContainsKey(skinId))
		{
			skin = instance.skinsCached[skinId];
		}
		else
		{
			// Unknown skin ids render with key 0's material.
			skin = instance.skinsCached[0];
		}
		return skin.GetCopyOfMaterial(matId, color);
	}

	public static Color GetNickColor(int skinId)
	{
		if (instance.skinsCached.ContainsKey(skinId))
		{
			return instance.skinsCached[skinId].nickColor;
		}
		return Color.white;
	}

	public void UnlockAllSkins()
	{
		Action<int> onComplete = (int success) => {
			if (success == 1)
			{
            }
        };
		
		PurchaseManager.BuyUnlimitedSkins(onComplete);
	}
    public void DoUnlock()
    {
        // Hides the buy-all button and recomputes the locks, which all clear if skinsUnlocked is
        // set.
        BuyButton.SetActive(false);
        RefreshLocks();
    }
}
