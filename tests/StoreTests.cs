/*
 * Exercises free clues, ad-granted clues, purchases, the shop and peg packs through one Play held
 * in a field. xUnit builds a new instance for each test, so every test starts with a fresh Play.
 * Purchases are declined unless a test sets UnityPurchasing.ApprovePurchasesForTest. Dispose
 * clears that flag before disposing Play, so an approval granted in one test does not carry into
 * the next.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Free clues, purchases, the shop and peg packs, through IAPManager, UnityAdsScript and the stand-ins.</summary>
public class StoreTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose()
    {
        UnityPurchasing.ApprovePurchasesForTest = false;
        play.Dispose();
    }

    /// <summary>
    /// Shortcut to the UI script owned by the game object under test.
    /// </summary>
    Ui Ui => play.Kivo.uiScript;

    [Fact]
    public void AWatchedFreeClueAdAddsOneClue()
    {
        play.Kivo.SetClues(0);
        play.NewGame();
        play.Do("click ButtonClue");
        Assert.Contains("\"You have 0 clues left\"", play.Look());
        play.Do("click ButtonFreeClue");
        Assert.Contains("\"You have 1 clue left\"", play.Look());
        Assert.Equal(1, play.Kivo.GetClues());
    }

    [Fact]
    public void EveryThirdNewGameAfterFifteenResultsShowsTheCountedAd()
    {
        // Sixteen saved wins puts the player past fifteen results. The first two new games leave
        // clues at 10, and the third, the second Play Again, adds one.
        PlayerPrefs.SetInt("Wins", 16);
        play.NewGame();
        play.Do("click PauseButton", "click ButtonQuit", "click ButtonPlayAgain", "click PauseButton", "click ButtonQuit");
        Assert.Equal(10, play.Kivo.GetClues());
        play.Do("click ButtonPlayAgain");
        Assert.Equal(11, play.Kivo.GetClues());
    }

    [Fact]
    public void PurchasesAreDeclinedUntilATestApprovesThem()
    {
        play.NewGame();
        play.Kivo.SetClues(0);
        // With no approval, all three buy buttons are declined and the clue count stays at 0.
        play.Do("click ButtonClue", "click ButtonBuyClues100", "click ButtonBuyClues500", "click ButtonBuyClues1000");
        Assert.Equal(0, play.Kivo.GetClues());
        Assert.Contains("PaymentDeclined", play.Log.ToString());

        UnityPurchasing.ApprovePurchasesForTest = true;
        // Once approved, buying the 100 and 500 packs adds up to 600 clues.
        play.Do("click ButtonBuyClues100", "click ButtonBuyClues500");
        Assert.Contains("\"You have 600 clues left\"", play.Look());
        Assert.Equal(600, play.Kivo.GetClues());
    }

    [Fact]
    public void RemovingAdsIsDeclinedThenApprovedAndTheDebugMenuTurnsAdsOnAndOff()
    {
        play.Do("click ButtonShop", "click ButtonBuyNoAds");
        Assert.Contains("button ButtonBuyNoAds", play.Look());
        Assert.Equal(0, PlayerPrefs.GetInt("NoAds"));

        UnityPurchasing.ApprovePurchasesForTest = true;
        play.Do("click ButtonBuyNoAds");
        string shop = play.Look();
        Assert.DoesNotContain("button ButtonBuyNoAds", shop);
        Assert.DoesNotContain("[banner ad", shop);
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
        play.Do("click ButtonCloseShop");
        // The version text ends in .1 while ads are removed and .0 while they are on.
        Assert.Contains("\"1.0.8.1\"", play.Look());
        play.NewGame();
        Assert.DoesNotContain("[banner ad", play.Look());
        play.Quit();
        play.Start();
        Assert.Contains("\"1.0.8.1\"", play.Look());

        // Six clicks are not enough to open the debug panel. The seventh, on the next line, opens
        // it.
        for (int i = 0; i < 6; i++) play.Do("click ButtonDebug");
        Assert.DoesNotContain("[DebugPanel]", play.Look());
        play.Do("click ButtonDebug", "click ButtonAdsOn");
        Assert.Contains("\"1.0.8.0\"", play.Look());
        play.Do("click ButtonAdsOff", "click ButtonCloseDebug");
        Assert.Contains("\"1.0.8.1\"", play.Look());
        Assert.DoesNotContain("[DebugPanel]", play.Look());
    }

    [Fact]
    public void TheShopListsFreeAndPaidPacksAndSelectsThem()
    {
        play.Do("click ButtonShop");
        string shop = play.Look();
        // The first four rows are free packs. Pack 1 starts selected and pack 15 is paid, at
        // $0.99, listed under its packtransport2 label.
        Assert.Contains("button ButtonBuyPack#1 \"Selected\" \"FREE\"", shop);
        Assert.Contains("button ButtonBuyPack#4 \"Select\" \"FREE\"", shop);
        Assert.Contains("\"packtransport2\"\n  button ButtonBuyPack#15 \"Purchase\" \"$0.99\"", shop);
        // Every row after the four free packs must have a sprite loaded into its Image.
        Assert.All(Ui.ShopContent.transform.Cast<Transform>().Skip(4), row => Assert.NotNull(row.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite));

        play.Do("click ButtonBuyPack#2");
        shop = play.Look();
        Assert.Contains("button ButtonBuyPack#1 \"Select\" \"FREE\"", shop);
        Assert.Contains("button ButtonBuyPack#2 \"Selected\" \"FREE\"", shop);
        Assert.Contains("button ButtonBuyPack#5 \"Purchase\"", shop);
        // Selecting a free pack moves the Selected label and saves its id as CurrentPegPack.
        Assert.Equal("packfreenumbers1", PlayerPrefs.GetString("CurrentPegPack"));

        // A paid pack stays unowned and unselected while purchases are declined. Once approved, it
        // is owned, selected and made current.
        play.Do("click ButtonBuyPack#5");
        Assert.Contains("button ButtonBuyPack#5 \"Purchase\"", play.Look());
        Assert.False(play.Kivo.OwnPegPack("packemoji1"));
        UnityPurchasing.ApprovePurchasesForTest = true;
        play.Do("click ButtonBuyPack#5");
        Assert.Contains("button ButtonBuyPack#5 \"Selected\"", play.Look());
        Assert.True(play.Kivo.OwnPegPack("packemoji1"));
        Assert.Equal("packemoji1", Constants.currentPegPack);

        Ui.RestorePurchases();
        // RestorePurchases is called directly, and its result is read from the log.
        Assert.Contains("RestorePurchases continuing: True", play.Log.ToString());
        play.Do("click ButtonCloseShop");
        Assert.DoesNotContain("[ShopPanel]", play.Look());
    }

    [Fact]
    public void TheNextGameUsesTheCurrentPacksSpritesAndSockets()
    {
        play.Do("click ButtonShop", "click ButtonBuyPack#2", "click ButtonCloseShop");
        string board = play.NewGame();
        // Pack 2 fills the station with packnumbers1 sprites and the board with SocketNumbers
        // sockets. Pack 4 switches them to packshapes11 and SocketSmall.
        Assert.Contains("station: packnumbers1@", board);
        Assert.Contains("SocketNumbers |", board);
        play.Do("click PauseButton", "click ButtonQuit", "click ButtonMainMenu", "click ButtonShop", "click ButtonBuyPack#4", "click ButtonCloseShop");
        board = play.NewGame();
        Assert.Contains("station: packshapes11@", board);
        Assert.Contains("SocketSmall |", board);
    }

    [Fact]
    public void BuyAllPacksOwnsEveryPaidPack()
    {
        play.Kivo.uiScript.OpenDebugMenu();
        play.Do("click ButtonBuyAllPacks");
        // Every pack after the first qtyFreePacks entries must be owned after the debug button is
        // pressed.
        Assert.All(Constants.pegPacks.Skip(Constants.qtyFreePacks), id => Assert.True(play.Kivo.OwnPegPack(id)));
    }

    [Fact]
    public void AnUnknownPackOrASecondPopulateChangesNothing()
    {
        // Populating before the shop opens gives 15 rows and 11 packs. Opening the shop afterwards
        // must not add rows.
        Ui.PopulateShop();
        Assert.Equal(15, Ui.ShopContent.transform.childCount);
        Assert.Equal(11, Ui.packs.Count);

        play.Do("click ButtonShop");
        // The sixth row's hidden id is overwritten so that clicking it asks for a pack the store
        // does not know. Even with approval on, no purchase starts, the current pack and clue
        // count stay unchanged.
        Ui.ShopContent.transform.GetChild(5).Find("TextPanel/Id").GetComponent<TMP_Text>().text = "packunknown1";
        UnityPurchasing.ApprovePurchasesForTest = true;
        play.Do("click ButtonBuyPack#6");
        Assert.Equal("packfreestandard", Constants.currentPegPack);
        Assert.DoesNotContain("Purchasing product", play.Log.ToString());
        Assert.Equal(10, play.Kivo.GetClues());
    }
}
