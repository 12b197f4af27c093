/*
 * Checks the popups after a round: results with its upgrade and earn buttons, upgrades paid in
 * coins, the reset, share, rating, the interstitial after long play, the shop and the saved sound
 * setting. Crashed plays a round into a crash and sets the coins; OfferedUpgrade and OfferedLevel
 * find the one upgrade the results offer and read its level label.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PopupTests
{
    /// <summary>Plays a round into a crash and waits for the results popup to settle.</summary>
    static Game Crashed(int coins = 0)
    {
        Game game = new Game();
        game.Round().Run("press btn_game", "wait 2", "collide Car", "release", "wait 3");
        // The coins are set after the round so what the crash paid does not change the amounts a
        // test relies on.
        OG.db.Game.Currency = coins;
        return game;
    }

    static string OfferedUpgrade(Game game)
    {
        // Single throws unless exactly one of the three upgrade buttons is active.
        return new[] { "btn_handling", "btn_break", "btn_speed" }.Single(id => Host.SceneObjects.Any(go => go.name == id && go.activeInHierarchy));
    }

    static string OfferedLevel(Game game)
    {
        string upgrade = OfferedUpgrade(game);
        return game.Label(upgrade == "btn_handling" ? "TurningLevel" : upgrade == "btn_break" ? "BreakLevel" : "SpeedLevel");
    }

    [Fact]
    public void ResultsShowLevelsOneUpgradeAndANewBestThenPlayAgain()
    {
        using Game game = Crashed();
        Assert.Equal("SResultsPopup", game.Popup);
        Assert.Single(game.Scene.Results.m_listButtonsUpgrades.Where(go => go.activeSelf));
        Assert.Single(game.Scene.Results.m_listButtonsEarn.Where(go => go.activeSelf));
        Assert.StartsWith("LVL 0/20", OfferedLevel(game));
        Assert.Equal("NEW BEST " + OG.db.Game.BestScore, game.Label("m_labelNewBest"));

        // The cross-sell data is cleared before btn_play, and the new round is expected straight
        // in IDLE with no popup and one retry counted.
        Singleton<OGCrossSell>.Instance.ClearData();
        game.Run("tap btn_play", "wait 1");
        Assert.Null(game.Popup);
        Assert.Equal(CGAME_STATE.IDLE, game.Character.m_eState);
        Assert.Equal(1, OG.analyticsDb.playerAttributes.retries);
    }

    [Fact]
    public void UpgradesOnlyWhenTheCoinsCoverThePrice()
    {
        using Game game = Crashed(coins: 5);
        string[] upgrades = { "btn_handling", "btn_break", "btn_speed" };
        // All three offers are activated so each upgrade button can be tapped, not just the one
        // the results chose.
        foreach (GameObject offer in game.Scene.Results.m_listButtonsUpgrades) { offer.SetActive(true); }
        CCar car = game.Character.m_listCars[0];
        // Each button is tapped twice with 5 coins: the currency stays 5 and every count stays 1,
        // so nothing was bought.
        foreach (string upgrade in upgrades) { game.Run("tap " + upgrade, "tap " + upgrade); }
        Assert.Equal(5, OG.db.Game.Currency);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { car.handlingUp_Count, car.breakUp_Count, car.acceUp_Count });

        game.Run("tap btn_gold");
        foreach (string upgrade in upgrades) { game.Run("tap " + upgrade); }
        // After btn_gold, one tap of each is expected to leave 100000 - 30 coins, raise each count
        // to 2 and save the break upgrade to the file.
        Assert.Equal(100000 - 30, OG.db.Game.Currency);
        Assert.Equal(new[] { 2, 2, 2 }, new[] { car.handlingUp_Count, car.breakUp_Count, car.acceUp_Count });
        Assert.Equal("LVL 2/20", game.Label("BreakLevel"));
        Assert.Contains("<UpgradeBreak>2</UpgradeBreak>", File.ReadAllText(Game.Data("Datastores/GameDb.xml")));
    }

    [Fact]
    public void ResultsButtonsResetSettingsShopAndShare()
    {
        using Game game = Crashed(coins: 40);
        game.Run("tap btn_share", "wait 0.1");
        byte[] png = File.ReadAllBytes(Game.Data("Screenshot.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());

        // btn_save is expected to reset the game data: no coins, no best and 10 character records.
        game.Run("tap btn_save");
        Assert.Equal(0, OG.db.Game.Currency);
        Assert.Equal(0, OG.db.Game.BestScore);
        Assert.Equal(10, OG.db.Game.Character.Count);

        game.Run("tap btn_settings");
        Assert.Equal("SAboutPopup", game.Popup);
        game.Run("tap btn_back", "tap btn_shop");
        Assert.Equal("SShopPopup", game.Popup);
        Assert.Equal("CHOSEN", game.Label("m_labelPrice"));
    }

    [Fact]
    public void RatingThanksOnResumeAndWatchingThanksOnPause()
    {
        using Game game = Crashed();
        // The third earn button is activated so btn_rateUs2 can be tapped; the thanks and the
        // bonus only come after pause and resume.
        game.Scene.Results.m_listButtonsEarn[2].SetActive(true);
        game.Run("tap btn_rateUs2");
        Assert.False(game.Scene.Results.m_objectEarn.activeSelf);
        game.Run("pause", "resume");
        Assert.Equal("THANK YOU FOR RATE US", game.Label("m_labelEarn"));
        Assert.True(OG.db.Game.isGiveRateUsBouns);
        Assert.True(game.Logged("PerformStoreCloseProcess() called received"));

        game.Run("tap btn_play", "wait 1", "press btn_game", "wait 1", "collide Car", "release", "wait 3");
        game.Scene.Results.m_listButtonsEarn[0].SetActive(true);
        game.Run("tap btn_watch", "pause");
        Assert.Equal("THANK YOU FOR RATE US", game.Label("m_labelEarn"));
    }

    [Fact]
    public void AfterLongPlayTheResultsRefreshTheBannerAndShowAnInterstitial()
    {
        using Game game = new Game();
        game.Round();
        // Total play time is set to 269 before the crash; the full-ad flag is then true, but the
        // interstitial and a banner load are only logged once the results are left for settings
        // and back.
        OG.db.TotalPlayTime = 269;
        game.Run("collide Car", "wait 2");
        Assert.True(OG.db.CanShowFullAd);
        Assert.False(game.Logged("ShowInterstitialAd"));

        game.Run("tap btn_settings", "tap btn_back");
        Assert.True(game.Logged("[MMedia] ShowInterstitialAd"));
        Assert.True(game.Logged("[MMedia] LoadBannerAd"));
    }

    [Fact]
    public void ShopBuysWithEnoughCoinsAndChoosesOwnedCars()
    {
        using Game game = Crashed(coins: 99);
        game.Run("tap btn_shop", "tap btn_right");
        // Car 1 costs 100, so 99 coins buy nothing; with 150, buying leaves 50.
        Assert.Equal("100", game.Label("m_labelPrice"));
        game.Run("tap btn_buy");
        Assert.Equal(99, OG.db.Game.Currency);
        Assert.False(OG.db.Game.Character[1].Unlocked);

        OG.db.Game.Currency = 150;
        game.Run("tap btn_buy");
        Assert.Equal(50, OG.db.Game.Currency);
        Assert.True(OG.db.Game.Character[1].Unlocked);
        Assert.Equal("OWNED", game.Label("m_labelPrice"));
        // Splitting on <DCharacter> puts the text before the first record at index 0, so index 2
        // is the second record, Character[1].
        Assert.Contains("<Unlocked>true</Unlocked>", File.ReadAllText(Game.Data("Datastores/GameDb.xml")).Split("<DCharacter>")[2]);

        // The first car's upgrades are set to 1 here, yet after going back the offered level is
        // still expected at LVL 0/20, for the newly chosen car.
        OG.db.Game.Character[0].UpgradeBreak = OG.db.Game.Character[0].UpgradeHandling = OG.db.Game.Character[0].UpgradeAcceleration = 1;
        game.Run("tap btn_buy");
        Assert.Equal("CHOSEN", game.Label("m_labelPrice"));
        Assert.Equal(1, OG.db.Game.CharacterChosen);

        game.Run("key escape");
        Assert.Equal("SResultsPopup", game.Popup);
        Assert.StartsWith("LVL 0/20", OfferedLevel(game));
        game.Run("wait 1", "tap btn_play", "wait 1");
        Assert.True(game.Character.m_listCars[1].sprite.activeSelf);
        Assert.False(game.Character.m_listCars[0].sprite.activeSelf);
    }

    [Fact]
    public void AboutSoundToggleMutesAndIsSavedForTheNextStart()
    {
        // The first Game is disposed at the end of its block, removing its log handler and
        // checking its exceptions, before the second starts with keepData so the saved GameDb.xml
        // carries the muted setting over.
        using (Game first = Crashed())
        {
            first.Run("tap btn_settings", "tap btn_bgm");
            AudioSource[] sources = Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>();
            Assert.All(sources, source => Assert.True(source.mute));
            Assert.False(OG.db.Game.IsBgmEnable);
            Assert.Contains("<IsBgmEnable>false</IsBgmEnable>", File.ReadAllText(Game.Data("Datastores/GameDb.xml")));

            first.Run("tap btn_bgm");
            Assert.All(sources, source => Assert.False(source.mute));
            first.Run("tap btn_bgm", "key escape");
            Assert.Equal("SResultsPopup", first.Popup);
        }
        using Game game = new Game(keepData: true);
        game.Round();
        Assert.All(Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>(), source => Assert.True(source.mute));
    }
}
