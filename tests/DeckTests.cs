// Jobs J18, J19: the deck (UIDeck) and its unit rows (UnitItem): browse, buy, upgrade, equip, not enough.
using System;
using System.IO;
using Xunit;

/// <summary>
/// Every UI path below is built from the two prefixes, and each test drives the deck by clicks and
/// reads it back through "show".
/// </summary>
public class DeckTests
{
    /// <summary>
    /// The trailing slash lets a child path be appended directly, as in Deck + "Units".
    /// </summary>
    const string Deck = "UIDeck/Popup/";
    const string Message = "SystemUIRoot/MessagePanel";

    // A guest in the deck; coins and wave are given through the game's own setters (as stage rewards give them).
    static GamePlayer DeckWith(int coin, int wave, string dataDir = null)
    {
        // Passing a data folder lets a test restart later on the same save with Play.Guest(data).
        GamePlayer player = Play.Guest(dataDir);
        // The coins and wave are set before the deck opens, so its rows are built from these
        // values.
        Play.The<FireBaseDatabaseManager>().SetCoin(coin);
        Play.The<FireBaseDatabaseManager>().SetCurrentWave(wave);
        player.Run("click Lobby Root/BottomPanel/Button/PigButton", "wait 1");
        return player;
    }

    /// <summary>
    /// Play.The is called on each access, so after Play.Guest(data) this reads the GameManager that
    /// Play.The returns at that moment.
    /// </summary>
    static PlayData Data { get { return Play.The<GameManager>()._playData; } }

    [Fact]
    public void TheDeckShowsTheEquippedUnitsAndItsTabsListOwnedAndPurchasableUnits()
    {
        GamePlayer player = DeckWith(0, 1);
        string units = player.Run("show " + Deck + "Units");
        // These four sprites are the equipped pig, weapon, house and first soldier on a new save.
        foreach (string sprite in new[] { "pig01", "stone", "house01", "soldier01" })
            Assert.Contains("sprite=" + sprite, units);
        Assert.Contains("\"Character Owned\"", player.Run("show " + Deck + "SubTitle"));
        Assert.Contains("\"Equipped\"", player.Run("show " + Deck + "Scroll/0/Equip"));

        // Clicking the weapon slot shows owned weapons, and Purchase switches the list to the
        // weapons for sale.
        player.Run("click " + Deck + "Units/Weapon/Back", "click " + Deck + "Purchase", "wait 1");
        Assert.Contains("\"Weapon For Sale\"", player.Run("show " + Deck + "SubTitle"));
        string row = player.Run("show " + Deck + "Scroll/0");
        Assert.Contains("\"Teddy Bear\"", row);
        // At wave 1 the Teddy Bear is still locked, so its row shows the unlock wave in place of a
        // price.
        Assert.Contains("\"Unlocks at wave 6\"", row);
        Assert.DoesNotContain("Price", row);
        // With no Scroll/10 the for-sale rows stop at index 9.
        Assert.Null(UnityEngine.GameObject.Find(Deck + "Scroll/10"));     // 10 weapons for sale

        player.Run("click " + Deck + "Units/Soldier3/Back", "wait 1");
        Assert.Contains("\"Soldier Owned\"", player.Run("show " + Deck + "SubTitle"));
        Assert.NotNull(UnityEngine.GameObject.Find(Deck + "Scroll/4"));   // the five starting soldiers
        Play.NoErrors();
    }

    [Fact]
    public void BuyingAWeaponTakesItsCoinsOwnsItSavesItAndSendsItsEvent()
    {
        string data = Play.NewDataDir();
        // Wave 6 unlocks the Teddy Bear, and 2000 coins cover its 1500 price, leaving 500.
        GamePlayer player = DeckWith(2000, 6, data);
        player.Run("click " + Deck + "Units/Weapon/Back", "click " + Deck + "Purchase", "wait 1");
        Assert.Contains("\"1,500\"", player.Run("show " + Deck + "Scroll/0/Price"));

        // Analytics events are printed to standard error, so it is captured while the purchase
        // runs and restored in finally even if the click throws.
        TextWriter err = Console.Error;
        StringWriter events = new StringWriter();
        Console.SetError(events);
        try { player.Run("click " + Deck + "Scroll/0/Price/Btn", "wait 3"); }
        finally { Console.SetError(err); }
        Assert.Contains("[Adjust] event waepon1_buy", events.ToString());

        Assert.Contains("\"500\"", player.Run("show Lobby Root/TopPanel/Coin"));
        Assert.Contains("\"Teddy Bear purchased!\"", player.Run("show " + Message));
        Assert.Contains("\"Weapon Owned\"", player.Run("show " + Deck + "SubTitle"));
        string owned = player.Run("show " + Deck + "Scroll");
        Assert.Contains("\"Teddy Bear\"", owned);
        Assert.Contains("\"Equip\"", owned);
        // Index 2 of _ownWeaponId is the bought weapon's id, and 1 marks it owned.
        Assert.Equal(1, Data._ownWeaponId[2]);

        // Restarting on the same folder shows the coins and ownership were written to disk, not
        // only held in memory.
        Play.Guest(data);
        Assert.Equal(500, Data._coin);
        Assert.True(Data.IsOwnWeapon(2));
        Play.NoErrors();
    }

    [Fact]
    public void EquippingAWeaponChangesTheDeckTheLobbyAndTheStagesWeapon()
    {
        string data = Play.NewDataDir();
        GamePlayer player = DeckWith(2000, 6, data);
        // The final Ok closes the purchase message, so later clicks reach the deck's rows.
        player.Run("click " + Deck + "Units/Weapon/Back", "click " + Deck + "Purchase", "wait 1",
            "click " + Deck + "Scroll/0/Price/Btn", "wait 3", "click " + Message + "/Ok");

        player.Run("click " + Deck + "Scroll/0/Equip/Btn", "wait 1");
        Assert.Equal(2, Data._weaponId);
        Assert.Contains("sprite=bear", player.Run("show " + Deck + "Units/Weapon"));
        Assert.Contains("\"Equipped\"", player.Run("show " + Deck + "Scroll/0/Equip"));
        // The other owned row goes back to offering Equip once the bear is equipped.
        Assert.Contains("\"Equip\"", player.Run("show " + Deck + "Scroll/1/Equip"));

        player.Run("click Lobby Root/BottomPanel/Button/LobbyButton", "wait 1");
        // Returning to the lobby spawns the newly equipped weapon's prefab in place of the stone.
        Assert.NotNull(UnityEngine.GameObject.Find("BackGround/WeaponPosition/BEAR(Clone)"));
        Assert.Null(UnityEngine.GameObject.Find("BackGround/WeaponPosition/STONE(Clone)"));

        Play.Guest(data);
        Assert.Equal(2, Data._weaponId);    // what the stage's player throws (CPlayer reads _weaponId)
        Play.NoErrors();
    }

    [Fact]
    public void EquippingASoldierOfAnotherSlotSwapsTheTwoSlots()
    {
        GamePlayer player = DeckWith(2000, 6);
        player.Run("click " + Deck + "Units/Soldier1/Back", "click " + Deck + "Purchase", "wait 1",
            "click " + Deck + "Scroll/0/Price/Btn", "wait 3", "click " + Message + "/Ok");
        // The bought soldier's entry "2,0" starts at level 1.
        Assert.Equal(1, Data.GetSoldierLevel(2, 0));

        player.Run("click " + Deck + "Scroll/0/Equip/Btn", "wait 1");     // Sword Pig, first in the owned list
        Assert.Equal("2,0", Data._soldierIds[0]);
        Assert.Contains("sprite=soldier02", player.Run("show " + Deck + "Units/Soldier1"));

        // The second slot's list offers "2,0" first even though slot 1 holds it; equipping it
        // there moves it to slot 2 and puts slot 2's former "1,1" into slot 1, while "1,0",
        // replaced in the first step, is no longer equipped.
        player.Run("click " + Deck + "Units/Soldier2/Back", "wait 1", "click " + Deck + "Scroll/0/Equip/Btn", "wait 1");
        Assert.Equal(new[] { "1,1", "2,0", "1,2", "1,3", "1,4" }, Data._soldierIds);
        Assert.Contains("sprite=soldier01", player.Run("show " + Deck + "Units/Soldier1"));
        Assert.Contains("sprite=soldier02", player.Run("show " + Deck + "Units/Soldier2"));
        Play.NoErrors();
    }

    [Fact]
    public void UpgradingASoldierRaisesItsLevelAndStatsUpToTheLastLevelOfItsTable()
    {
        GamePlayer player = DeckWith(10000, 1);
        player.Run("click " + Deck + "Units/Soldier2/Back", "wait 1");
        // Row 1 of the soldier list is the entry "1,1".
        string row = Deck + "Scroll/1/";                                 // "1,1": the soldier of slot 2
        // A level 1 soldier upgrade costs 80 coins.
        Assert.Contains("\"Upgrade 80\"", player.Run("show " + row + "Upgrade"));

        player.Run("click " + row + "Upgrade/Btn", "wait 1");
        string panel = player.Run("show " + Deck + "Units/Soldier2");
        Assert.Contains("\"LV.2\"", panel);
        Assert.Contains("\"[505050]7[-]\"", panel);
        Assert.Contains("\"[505050]72[-]\"", panel);
        Assert.Contains("\"7 > 8\"", player.Run("show " + row + "Attack"));
        // 10000 - 80 = 9920.
        Assert.Equal(9920, Data._coin);
        Assert.Equal(2, Data.GetSoldierLevel(1, 1));
        // Levels are kept per entry, so the other soldier with id 1 stays at level 1.
        Assert.Equal(1, Data.GetSoldierLevel(1, 0));

        // Eight more clicks take the soldier from level 2 to level 10.
        for (int level = 3; level <= 10; level++)
            player.Run("click " + row + "Upgrade/Btn", "wait 1");
        Assert.Equal(10, Data.GetSoldierLevel(1, 1));
        // Nine upgrades in all cost 80 + 160 + 280 + 440 + 640 + 880 + 1200 + 1600 + 2080 = 7360,
        // leaving 2640.
        Assert.Equal(10000 - 80 - 160 - 280 - 440 - 640 - 880 - 1200 - 1600 - 2080, Data._coin);
        // The row's own path is the prefix without its trailing slash.
        string max = player.Run("show " + row.TrimEnd('/'));
        Assert.Contains("\"Max Level\"", max);
        Assert.DoesNotContain("Upgrade", max);
        Assert.Contains("\"17\"", max);
        // At the last level the upgrade button itself is removed, not only its label.
        Assert.Null(UnityEngine.GameObject.Find(row + "Upgrade/Btn"));
        Play.NoErrors();
    }

    [Fact]
    public void WithoutEnoughCoinsOrMeatTheRowAsksToGoToTheShop()
    {
        // Wave 56 unlocks the rows so they show prices, and zero coins makes every coin cost
        // short.
        GamePlayer player = DeckWith(0, 56);
        player.Run("click " + Deck + "Units/Weapon/Back", "wait 1", "click " + Deck + "Scroll/0/Upgrade/Btn", "wait 1");
        // With 0 coins the message names the full cost, so the first weapon's upgrade costs 70.
        Assert.Contains("\"Not enough coins. You need 70 more.\"", player.Run("show " + Message));
        player.Run("click " + Message + "/No", "wait 1");
        // Declining the shop leaves the weapon at level 1 and takes nothing.
        Assert.Equal(1, Data.GetSelectedWeaponLevel(1));

        player.Run("click " + Deck + "Purchase", "wait 1", "click " + Deck + "Scroll/0/Price/Btn", "wait 1");
        Assert.Contains("\"Not enough coins. You need 1500 more.\"", player.Run("show " + Message));
        // Yes opens the shop and closes the deck popup without buying.
        player.Run("click " + Message + "/Yes", "wait 1");
        Assert.NotNull(UnityEngine.GameObject.Find("UIShop/Popup"));
        Assert.Null(UnityEngine.GameObject.Find("UIDeck/Popup"));
        Assert.False(Data.IsOwnWeapon(2));

        // The deck is reopened from the lobby, since the shop replaced it, and the pig slot's
        // for-sale list is shown.
        player.Run("click Lobby Root/BottomPanel/Button/PigButton", "wait 1", "click " + Deck + "Units/Pig/Back", "click " + Deck + "Purchase", "wait 1");
        Assert.Contains("sprite=beaf", player.Run("show " + Deck + "Scroll/2/Price"));     // King Pig, 300 meat
        player.Run("click " + Deck + "Scroll/2/Price/Btn", "wait 1");
        Assert.Contains("\"Not enough meat. You need 300 more.\"", player.Run("show " + Message));
        // The failed meat purchase leaves the character unowned.
        Assert.False(Data.IsOwnCharacter(4));
        Play.NoErrors();
    }
}
