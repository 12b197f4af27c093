/*
 * Drives the shape game and the home, debug and pause popups through the Game harness. Home
 * returns an undisposed Game that each caller owns in a using declaration, so its Dispose still
 * checks the log for exceptions.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Passes the first round and taps btn_setting; the tests expect SHomePopup to be shown after
    /// the 2-second wait.
    /// </summary>
    static Game Home()
    {
        Game game = new Game();
        game.Round().Run("tap btn_setting", "wait 2");
        return game;
    }

    /// <summary>
    /// Reads GameManager's private m_currentDifferentIndex by reflection; adding 1 gives the number
    /// the tests pass to the tap grid command for the odd cell.
    /// </summary>
    static int Different(Game game)
    {
        return (int)typeof(GameManager).GetField("m_currentDifferentIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Scene.GameManager) + 1;
    }

    static string Text(OLabel label)
    {
        return label.GetComponent<TextMesh>().text;
    }

    static int ActiveGridCells(Game game)
    {
        return game.Scene.GameManager.m_listShapeButtons.Count(grid => grid.gameObject.activeInHierarchy);
    }

    [Fact]
    public void HomeAnimatesPlaysMusicSavesTogglesAndOpensPopups()
    {
        using Game game = Home();
        SHomePopup home = (SHomePopup)game.Scene.GameMgr.shownPopup;
        Assert.All(home.m_listUIAnimate, ui => Assert.True(ui.GetComponent<SpriteRenderer>().enabled));
        // The home popup puts its BGM on the first AudioSource; btn_sfx mutes the second.
        AudioSource music = Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>()[0];
        Assert.Same(home.m_sampleBGM, music.clip);

        game.Run("tap btn_bgm");
        Assert.True(music.mute);
        Assert.False(OG.db.Game.IsBgmEnable);
        game.Run("tap btn_sfx");
        Assert.True(Singleton<OAudioMgr>.Instance.GetComponents<AudioSource>()[1].mute);

        // Home is shown again before each tap because the previous tap replaced it with another
        // popup.
        foreach (string[] pair in new[] { new[] { "btn_shop", "SShopPopup" }, new[] { "btn_aboutScreen", "SAboutPopup" }, new[] { "btn_debug", "SDebugPopup" } })
        {
            game.Scene.GameMgr.ShowPopup("SHomePopup");
            game.Run("tap " + pair[0]);
            Assert.Equal(pair[1], game.Popup);
        }
    }

    [Fact]
    public void DebugPopupShowsAdsSendsAnEventAndGoesBack()
    {
        using Game game = Home();
        game.Run("tap btn_debug", "tap btn_banner", "wait 1", "tap btn_interstitial", "tap btn_sendevent");
        Assert.True(game.Logged("[MMedia] ShowBannerAd"));
        Assert.True(game.Logged("[MMedia] ShowInterstitialAd"));
        Assert.True(game.Logged("[Localytics] TagEvent Debug Event"));
        game.Run("tap btn_back");
        Assert.Equal("SHomePopup", game.Popup);
    }

    [Fact]
    public void PausingDuringPlayStopsTimeUntilResumed()
    {
        using Game game = new Game();
        // The pause and resume commands leave SPausePopup up and timeScale at 0; Time.Advance
        // scales by timeScale, so a 1-second wait adds 0 to Time.time until btn_resume is tapped.
        game.Round().Run("pause", "resume");
        Assert.Equal("SPausePopup", game.Popup);
        Assert.Equal(0, Time.timeScale);
        float time = Time.time;
        game.Run("wait 1");
        Assert.Equal(time, Time.time);

        game.Run("tap btn_resume", "wait 1");
        Assert.Null(game.Popup);
        Assert.True(Time.time > time);
    }

    [Fact]
    public void ShapeGameScoresGrowsTheGridAndEndsOnAWrongShape()
    {
        using Game game = Home();
        game.Run("tap btn_play", "wait 1.5");
        Assert.Null(game.Popup);
        Assert.Equal(4, ActiveGridCells(game));
        // Five right taps must score 1 to 5 and grow the grid from 4 active cells to 9.
        for (int score = 1; score <= 5; score++)
        {
            game.Run("tap grid " + Different(game), "wait 1");
            Assert.Equal(score.ToString(), game.Label("m_labelScore"));
        }
        Assert.Equal(9, ActiveGridCells(game));

        // Different % 9 + 1 names the cell after the odd one, wrapping 9 to 1 (3 gives 4, 9 gives
        // 1), so the tap is always wrong while 9 cells are active.
        game.Run("tap grid " + (Different(game) % 9 + 1), "wait 6");
        Assert.Equal(GAME_STATE.DIE, game.Scene.GameManager.m_eState);
        Assert.Equal(5, OG.db.Game.BestScore);
        Assert.Equal("9", Text(game.Scene.GameManager.m_labelCurrency));
        Assert.True(game.Scene.GameManager.m_objectResultsUI.activeSelf);
        Assert.Equal("SShopPopup", game.Popup);

        game.Run("tap btn_retry", "wait 1");
        Assert.Equal(GAME_STATE.WAITING, game.Scene.GameManager.m_eState);
        Assert.Equal(4, ActiveGridCells(game));
        Assert.All(game.Scene.GameManager.m_listShapeButtons, grid => Assert.Equal(Color.white, grid.GetComponent<SpriteRenderer>().color));
        game.Scene.GameMgr.HidePopup();
        game.Run("tap btn_shop", "wait 0.5");
        Assert.Equal("SShopPopup", game.Popup);
    }

    [Fact]
    public void ShapeGameTimesOut()
    {
        using Game game = Home();
        game.Run("tap btn_play", "wait 1.5");
        // One right tap and then 8.5 idle seconds are expected to end the round with TIME OUT!.
        game.Run("tap grid " + Different(game), "wait 8.5");
        Assert.Equal("TIME OUT!", game.Label("m_labelMessage"));
        Assert.Equal(GAME_STATE.DIE, game.Scene.GameManager.m_eState);
        game.Run("wait 6");
        Assert.True(game.Scene.GameManager.m_objectResultsUI.activeSelf);
    }
}
