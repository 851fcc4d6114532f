// Jobs J14–J17: the shop, coins for meat, in-app purchases of meat, hearts, packages and no-ads.
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Path prefix for every shop item in the scroll view. Buy appends item names to it, and so
    /// does the NoAds collider lookup.
    /// </summary>
    const string Scroll = "UIShop/Popup/Shop/Scroll/";

    static string Message(int index)
    {
        // Reads popup text from the game's MessageManager by index, so the assertions follow
        // whatever the message table holds.
        return Play.The<MessageManager>().GetMessage(index);
    }

    // Taps a shop item, answers Yes, and returns the message popup that follows.
    static string Buy(GamePlayer player, string item)
    {
        // The steps run in order in one call: tap the item, wait for the confirm popup, answer
        // Yes, wait for the result popup, then dump the message panel. The tests search that dump
        // for quoted text.
        return player.Run("click " + Scroll + item, "wait 1", "click SystemUIRoot/MessagePanel/Yes", "wait 1", "show SystemUIRoot/MessagePanel");
    }

    [Fact]
    public void TheShopOpensAtTheSectionOfThePlusTapped()
    {
        GamePlayer player = Play.Guest();
        // The coin Plus opens the shop at the coin section only. The Meat and Package entries are
        // absent from the dump.
        string coins = player.Run("click Lobby Root/TopPanel/Coin/Plus", "wait 1", "show UIShop");
        Assert.Contains("Coin1  -> UIShop.ClickPurchase(\"5\")", coins);
        Assert.Contains("Coin4", coins);
        Assert.DoesNotContain("Meat1", coins);
        Assert.DoesNotContain("Package", coins);

        string hearts = player.Run("click Lobby Root/TopPanel/Heart/Plus", "wait 1", "show UIShop");
        Assert.Contains("Heart3", hearts);
        Assert.Contains("\"$0.99\"", hearts);
        Assert.DoesNotContain("Coin1", hearts);

        // Going back to the lobby and then to the shop tab opens the package section. It offers
        // the Beginner package before any package is owned.
        string tab = player.Run("click Lobby Root/BottomPanel/Button/LobbyButton", "click Lobby Root/BottomPanel/Button/ShopButton", "wait 1", "show UIShop");
        Assert.Contains("Title  \"Special Package - Beginner\"", tab);
        Assert.Contains("Price  \"$1.99\"", tab);
        Assert.DoesNotContain("Novice", tab);
        Assert.Contains("Meat1", tab);
        Play.NoErrors();
    }

    [Fact]
    public void CoinsBoughtWithMeatAreAddedSavedAndShown()
    {
        GamePlayer player = Play.Guest();
        // Starting at 15 meat, one Coin1 purchase leaves 5 meat and 1000 coins. The item costs 10
        // meat and grants 1000 coins.
        Play.The<FireBaseDatabaseManager>().SetMeat(15);
        player.Run("click Lobby Root/TopPanel/Coin/Plus", "wait 1");

        Assert.Contains("\"" + string.Format(Message(17), 1000) + "\"", Buy(player, "Coin1"));
        player.Run("click SystemUIRoot/MessagePanel/Ok", "wait 2");
        // The coin label is formatted with a thousands separator.
        Assert.Contains("\"1,000\"", player.Run("show Lobby Root/TopPanel/Coin"));
        Assert.Contains("\"5\"", player.Run("show Lobby Root/TopPanel/Meat"));

        GameManager game = Play.The<GameManager>();
        // Reloading the play info checks the saved values, not only the in-memory ones.
        game.LoadPlayInfo();
        Assert.Equal(1000, game._playData._coin);
        Assert.Equal(5, game._playData._meat);
        Play.NoErrors();
    }

    [Fact]
    public void NotEnoughMeatSaysHowMuchIsMissingAndChangesNothing()
    {
        GamePlayer player = Play.Guest();
        Play.The<FireBaseDatabaseManager>().SetMeat(4);
        player.Run("click Lobby Root/TopPanel/Coin/Plus", "wait 1");

        // With 4 meat against a cost of 10, the popup is message 16 formatted with the shortfall:
        // 10 - 4 = 6.
        Assert.Contains("\"" + string.Format(Message(16), 6) + "\"", Buy(player, "Coin1"));
        PlayData data = Play.The<GameManager>()._playData;
        Assert.Equal(0, data._coin);
        Assert.Equal(4, data._meat);
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheFailureAndGrantsNothing()
    {
        GamePlayer player = Play.Guest();
        player.Run("click Lobby Root/TopPanel/Meat/Plus", "wait 1");
        // While Billing.Store.Pay is not set, every store purchase ends with message 11. Meat,
        // heart and package purchases all show it.
        Assert.Contains("\"" + Message(11) + "\"", Buy(player, "Meat1"));
        player.Run("click SystemUIRoot/MessagePanel/Ok");
        Assert.Contains("\"" + Message(11) + "\"", Buy(player, "Heart1"));
        player.Run("click SystemUIRoot/MessagePanel/Ok");
        Assert.Contains("\"" + Message(11) + "\"", Buy(player, "Package/Scroll/Beginner/Buy"));

        PlayData data = Play.The<GameManager>()._playData;
        Assert.Equal(0, data._meat);
        // The heart count stays at the guest's 5, and the package's weapon 3 is not granted.
        Assert.Equal(5, data._heart);
        Assert.False(data._package1);
        Assert.False(data.IsOwnWeapon(3));
    }

    [Fact]
    public void APaidPurchaseGrantsMeatAPackageAndNoAds()
    {
        // Billing.Store.Pay is static and makes store payments succeed. The finally block resets
        // it so other tests see unpaid purchases.
        Billing.Store.Pay = true;
        try
        {
            GamePlayer player = Play.Guest();
            PlayData data = Play.The<GameManager>()._playData;
            player.Run("click Lobby Root/TopPanel/Meat/Plus", "wait 1");
            Assert.Contains("\"" + Message(12) + "\"", Buy(player, "Meat1"));
            player.Run("click SystemUIRoot/MessagePanel/Ok", "wait 2");
            // Meat1 grants 30 meat, starting from 0.
            Assert.Contains("\"30\"", player.Run("show Lobby Root/TopPanel/Meat"));

            Buy(player, "Package/Scroll/Beginner/Buy");
            player.Run("click SystemUIRoot/MessagePanel/Ok", "wait 2");
            Assert.True(data._package1);
            Assert.True(data.IsOwnWeapon(3));
            Assert.True(data.IsOwnSoldier("2,0") && data.IsOwnSoldier("2,1"));
            // The Beginner package adds 50 meat, so 30 becomes 80. It also grants weapon 3 and
            // soldiers "2,0" and "2,1".
            Assert.Contains("\"80\"", player.Run("show Lobby Root/TopPanel/Meat"));
            string shop = player.Run("click Lobby Root/BottomPanel/Button/LobbyButton", "click Lobby Root/BottomPanel/Button/ShopButton", "wait 1", "show UIShop");
            // Once Beginner is owned, the package section offers Novice next, with its tier text
            // formatted with 3.
            Assert.Contains("Title  \"Special Package - Novice\"", shop);
            Assert.Contains("Tier  \"" + string.Format(Message(83), 3) + "\"", shop);

            // The heart Plus opens the section that holds the NoAds item.
            player.Run("click Lobby Root/TopPanel/Heart/Plus", "wait 1");
            Assert.Contains("\"" + Message(12) + "\"", Buy(player, "NoAds"));
            Assert.True(data._isNoBanner);
            // After a NoAds purchase its collider is disabled, so the item can no longer be
            // tapped.
            Assert.False(UnityEngine.GameObject.Find(Scroll + "NoAds").GetComponent<UnityEngine.Collider>().enabled);

            Play.The<GameManager>().LoadPlayInfo();
            data = Play.The<GameManager>()._playData;
            Assert.Equal(80, data._meat);
            Assert.True(data._package1 && data._isNoBanner);
            Play.NoErrors();
        }
        finally
        {
            Billing.Store.Pay = false;
        }
    }

    [Fact]
    public void APackageRefundsTheWeaponAlreadyOwned()
    {
        Billing.Store.Pay = true;
        try
        {
            GamePlayer player = Play.Guest();
            // Weapon 3 is owned before the package that contains it is bought. The ReturnPrice
            // popup then shows message 132, 2,500 coins and 0 meat, and the 2,500 coins are added.
            Play.The<FireBaseDatabaseManager>().SetPurchaseWeapon(3);
            player.Run("click Lobby Root/BottomPanel/Button/ShopButton", "wait 1");
            Buy(player, "Package/Scroll/Beginner/Buy");

            string refund = player.Run("show ReturnPrice");
            Assert.Contains("Msg  \"" + Message(132) + "\"", refund);
            Assert.Contains("Coin  \"2,500\"", refund);
            Assert.Contains("Meat  \"0\"", refund);
            Assert.Equal(2500, Play.The<GameManager>()._playData._coin);
        }
        finally
        {
            Billing.Store.Pay = false;
        }
    }
}
