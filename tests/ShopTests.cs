/*
 * Shop tests in two modes. ShopTests drives a GameClient process on a ServerProcess through typed
 * commands and reads coins from the screen text with Coins. ShopInProcessTests runs the game in
 * the test process through Engine and StandInPlayer. This lets a test call game code, read account
 * state directly, and set the static AndroidInAppPurchaseManager.TestPaid flag, which it must
 * restore afterwards.
 */
using System.Text.RegularExpressions;
using Tests.Support;
using UnityEngine;

namespace Tests;

/// <summary>J16: the shop through typed commands against the stand-in server.</summary>
[Collection("processes")]
public class ShopTests
{
    /// <summary>
    /// If the screen has no Coins line, int.Parse gets an empty string and throws.
    /// </summary>
    static int Coins(string screen) => int.Parse(Regex.Match(screen, @"Canvas/Coins: (\d+)").Groups[1].Value);

    [Fact]
    public void SmileAndBoostAreBoughtWithCoinsVideoGivesCoinsAndAShotUsesTheSmile()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server);
        game.WaitFor("Canvas/Coins: 500");
        game.Do("click ShopButton");
        game.Do("click SmilesTab");
        Assert.Contains("WinkSmile/BuyWinkButton/Label: 20", game.Screen());
        game.Do("click BuyWinkButton");
        string screen = game.WaitFor("WinkSmile/Owned: 10");
        // 500 minus the wink's price of 20 is 480, and one purchase gives 10 winks.
        Assert.Equal(480, Coins(screen));
        game.Do("click BoostsTab");
        screen = game.Screen();
        Assert.Contains("ShowMassBoost/BuyShowMassBoostButton/Label: 50", screen);
        Assert.Contains("MassBoost/Description: Start mass +50", screen);
        game.Do("click BuyMassBoostButton");
        screen = game.WaitFor("MassBoost/Info/Time: 1h");
        // The mass boost costs 100 here: 480 falls to 380.
        Assert.Equal(380, Coins(screen));
        game.Do("click CoinsTab");
        game.Do("click WatchVideoButton");
        screen = game.WaitFor("Videos left: 5");
        // One video adds 10 coins and leaves 5 more for the day.
        Assert.Equal(390, Coins(screen));

        // The mass boost starts the cell heavy enough to shoot; the shot carries the picked smile.
        game.Do("click ShopCloseButton");
        game.Do("click PlayButton");
        game.WaitFor("SplitButton");
        game.Do("click EmoticonWink");
        // W shoots with the selected wink, taking its count from 10 to 9.
        game.Do("key W");
        game.WaitFor("EmoticonWink/Count: 9");
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void UnpaidRealMoneyItemsHideTheSpinnerAndGrantNothing()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server);
        game.WaitFor("Canvas/Coins: 500");
        game.Do("click ShopButton");
        game.Do("click BuyAllSkinsButton");
        game.Do("click BoostsTab");
        game.Do("click BuyMassBoostWeekButton");
        game.Do("click CoinsTab");
        game.Do("click BuySmallCoinsButton");
        game.Do("click BuyMediumCoinsButton");
        game.Do("wait 0.5");
        string screen = game.Screen();
        Assert.DoesNotContain("LoadingPopup", screen);
        Assert.Equal(500, Coins(screen));
        game.Do("click BoostsTab");
        Assert.Contains("BuyMassBoostWeekButton", game.Screen());
        // Four real-money buttons were clicked, and each logs "not paid". Coins stay at 500 and
        // the week boost stays for sale.
        Assert.Equal(4, Regex.Matches(game.Log, "not paid").Count);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void VideosStopAtTheDailyLimit()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server);
        game.WaitFor("Canvas/Coins: 500");
        game.Do("click ShopButton");
        game.Do("click CoinsTab");
        // Six videos, counting left from 5 down to 0, each give 10 coins: 500 plus 60 is 560.
        for (int left = 5; left >= 0; left--)
        {
            game.Do("click WatchVideoButton");
            game.WaitFor("Videos left: " + left);
        }
        // A seventh watch is refused, which makes Do throw.
        Assert.Throws<InvalidOperationException>(() => game.Do("click WatchVideoButton"));
        Assert.Equal(560, Coins(game.Screen()));
        Assert.DoesNotContain("[Exception]", game.Log);
    }
}

/// <summary>The whole game in this process (so a test may set the billing stand-in to paid) against the
/// stand-in server: J17 skins and backgrounds, the server's refusals and a paid purchase.</summary>
[Collection("engine")]
public class ShopInProcessTests
{
    /// <summary>
    /// Runs a command on the in-process game and fails unless the result ends in [ok].
    /// </summary>
    static void Do(string command) => Assert.EndsWith("[ok]", StandInPlayer.Execute(command));

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts through Engine.Game().
    /// </summary>
    public ShopInProcessTests() { Engine.Game(); }

    [Fact]
    public void LockedSkinUnlocksAfterAVideoAndIsPlayedAndTheBackgroundIsSaved()
    {
        Do("click ShopButton");
        Do("click SkinsTab");
        Do("click SkinMoon");
        // Clicking the locked Moon skin unlocks it for more than 28000 s ahead and selects it.
        Assert.True(Engine.RunUntil(() => SkinsManager.GetSkinId() == (int)Skin.Moon));
        Assert.True(GameBoard.accInfo.GetSkinUnlockedTill(Skin.Moon) > SettingsManager.GetGMTInSec() + 28000);
        Do("click BackWhite");
        // The background choice is saved to PlayerPrefs and applied to the renderer's material.
        Assert.Equal((int)Back.White, PlayerPrefs.GetInt("Back"));
        Assert.StartsWith("BackWhite", SkinsManager.instance.backRenderer.material.name);
        Do("click ShopCloseButton");
        Do("click PlayButton");
        PlayerController own = null;
        // Waits until the player's own cell exists, assigning it to own from inside the lambda.
        Assert.True(Engine.RunUntil(() => (own = UnityEngine.Object.FindObjectsOfType<PlayerController>().FirstOrDefault(p => p.isMe)) != null));
        Assert.StartsWith("SkinMoon", own.GetMaterial().name);
        Do("key Escape");
        Do("click GoToMenuButton");
        // Returns to the menu and waits for the Play button.
        Assert.True(Engine.RunUntil(() => GameObject.Find("PlayButton") != null));
    }

    [Fact]
    public void ServerRefusesABuyWhenCoinsAreShort()
    {
        foreach (var (request, price) in new[] { (new RequestBuy(BoostType.Union), 100), (new RequestBuy(MassSkin.Wink), 20) })
        {
            // Buys until coins fall below the price, waiting each time for the balance to drop.
            // The loop ends with fewer than 100 coins, then fewer than 20.
            while (GameBoard.accInfo.coins >= price)
            {
                int before = GameBoard.accInfo.coins;
                NetworkManager.Instance.SendPacket(request);
                Assert.True(Engine.RunUntil(() => GameBoard.accInfo.coins < before));
            }
        }
        // Takes a snapshot of coins, winks and mass boost time before the refused buys.
        int coins = GameBoard.accInfo.coins, smiles = GameBoard.accInfo.GetSmileCount(MassSkin.Wink), mass = GameBoard.accInfo.GetMassBoostSecondsLeft();
        ShopPopup.instance.Refresh();
        // The shop already disables the wink buy button, so the packets below go straight to the
        // server.
        Assert.False(ShopPopup.instance.GetComponentsInChildren<SkinShopItem>(true).First(i => i.skin == MassSkin.Wink).buyButton.interactable);
        NetworkManager.Instance.SendPacket(new RequestBuy(MassSkin.Wink));
        NetworkManager.Instance.SendPacket(new RequestBuy(BoostType.Mass));
        // Neither buy changes coins or winks. The boost time may only tick down, by at most 2 s
        // over the wait.
        StandInPlayer.Wait(0.5f);
        Assert.Equal(coins, GameBoard.accInfo.coins);
        Assert.Equal(smiles, GameBoard.accInfo.GetSmileCount(MassSkin.Wink));
        Assert.InRange(GameBoard.accInfo.GetMassBoostSecondsLeft(), mass - 2, mass);
    }

    [Fact]
    public void PaidPurchaseIsCheckedByTheServerAndGranted()
    {
        int coins = GameBoard.accInfo.coins, result = -1;
        // TestPaid is static, so the finally block resets it even when an assertion fails, keeping
        // it off for other tests.
        AndroidInAppPurchaseManager.TestPaid = true;
        try
        {
            PurchaseManager.BuyCoins(CoinsShopType.SMALL_PACK, r => result = r);
            // The loading popup shows while the purchase is being checked and is hidden once
            // result is set.
            Assert.True(LoadingPopup.instance.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => result >= 0));
        }
        finally
        {
            AndroidInAppPurchaseManager.TestPaid = false;
        }
        // A result of 1 and 500 more coins mean the small pack was granted.
        Assert.Equal(1, result);
        Assert.False(LoadingPopup.instance.gameObject.activeSelf);
        Assert.Equal(coins + 500, GameBoard.accInfo.coins);
    }
}
