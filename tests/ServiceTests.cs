/*
 * xUnit tests that drive a scripted Game harness through commands such as wait, tap, press and
 * pause, then check the state left in the service singletons: cross-sell ad caching, display and
 * rotation, datastore save files, once-only analytics events and the native app bridges. Each test
 * owns a Game in a using block so it is disposed at the end. Tests about persistence dispose a
 * first Game, then start a second with keepData: true so it reads what the first left on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Reads one cross-sell analytics attribute by name; the tests use it to see which ad is active
    /// and how many clicks were counted.
    /// </summary>
    static string Attribute(string name) { return Singleton<OGCrossSell>.Instance.GetAnalyticsAttributes()[name]; }

    [Fact]
    public void CrossSellCachesTheServersAdsAndShowsOneAtRoundStart()
    {
        using Game game = new Game();
        // The asserts that follow expect the config and both portrait images to be cached within a
        // tenth of a second of start.
        game.Run("wait 0.1");
        Assert.True(File.Exists(Game.Data("CrossSell/OGCrossSellConfig.xml")));
        Assert.True(File.Exists(Game.Data("CrossSell/portrait_eskimo.png")));
        Assert.True(File.Exists(Game.Data("CrossSell/portrait_unicycle.png")));

        // By 1.5 s the round-start full ad is up: the character is held in the AD state and the
        // banner is hidden.
        game.Run("wait 1.5");
        Assert.Equal(CGAME_STATE.AD, game.Character.m_eState);
        Assert.True(game.Logged("[MMedia] HideBannerAd"));
        Assert.Equal("eskimo", Attribute("active ad sku"));

        // Tapping the ad counts one click and releases the character back to IDLE.
        game.Run("tap ad_open");
        Assert.Equal("1", Attribute("total ads clicks"));
        Assert.Equal(CGAME_STATE.IDLE, game.Character.m_eState);
        game.Run("wait 2");
        Assert.False(Object.FindObjectOfType<OGCrossSellPrefabScript>().adCanvas.activeSelf);

        // A landscape app caches the landscape images.
        Singleton<OGCrossSell>.Instance.ClearData();
        // ClearData removes the portrait files first, so their absence afterwards shows this Init,
        // with false, fetched only landscape images.
        Singleton<OGCrossSell>.Instance.Init(GameCloudConfigModel.Sku, Object.FindObjectOfType<OGRoot>().m_crossSellServerHost, OGCrossSell.EnvironmentLive, false);
        game.Run("wait 0.1");
        Assert.True(File.Exists(Game.Data("CrossSell/landscape_eskimo.png")));
        Assert.False(File.Exists(Game.Data("CrossSell/portrait_eskimo.png")));
    }

    [Fact]
    public void ClosingTheAdLetsTheCarDriveAndTheNextRoundShowsTheBanner()
    {
        using Game game = new Game();
        int bannersShown = 0;
        // The lambda is kept in a variable so the same delegate can be removed from the static
        // event before the test ends.
        System.Action shown = () => bannersShown++;
        MmediaAdAgent.OnAdShown += shown;
        game.Run("wait 1.5", "tap ad_close");
        Assert.Equal(CGAME_STATE.IDLE, game.Character.m_eState);
        Assert.False(Object.FindObjectOfType<OGCrossSellPrefabScript>().adCanvas.activeSelf);

        // Plays a full round so that the next tap starts a new one.
        game.Run("press btn_game", "wait 1", "collide Car", "release", "wait 3");
        // With the cross-sell data cleared no full ad can show, so the new round is expected to
        // show the banner exactly once.
        Singleton<OGCrossSell>.Instance.ClearData();
        game.Run("tap btn_play", "wait 2");
        MmediaAdAgent.OnAdShown -= shown;
        Assert.Equal(CGAME_STATE.IDLE, game.Character.m_eState);
        Assert.Equal(1, bannersShown);
    }

    [Fact]
    public void AdImpressionsRotateAppsByTheirLimits()
    {
        using Game game = new Game();
        game.Run("wait 0.1");
        OGCrossSell crossSell = Singleton<OGCrossSell>.Instance;
        List<string> shown = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            Assert.True(crossSell.ShowFullAdIfLongerThan(0));
            shown.Add(Attribute("active ad sku"));
            crossSell.FullAdClosed();
            // Sleeps past one second of real time between impressions; the expected list shows
            // eskimo twice before its limit hands the turn to riskyrider.
            Thread.Sleep(1100);
        }
        Assert.Equal(new[] { "eskimo", "eskimo", "riskyrider" }, shown);
    }

    [Fact]
    public void CrossSellClearsItsCacheAndItsSampleConfigLoadsBack()
    {
        using Game game = new Game();
        OGCrossSell crossSell = Singleton<OGCrossSell>.Instance;
        string xml = crossSell.GenerateSampleCrossSellConfig();
        // Round-trips the sample through XmlSerializer to prove it loads back as a config.
        OGCrossSellConfig config = (OGCrossSellConfig)new XmlSerializer(typeof(OGCrossSellConfig)).Deserialize(XmlReader.Create(new StringReader(xml)));
        Assert.Equal(new[] { "eskimo", "riskyrider" }, config.appConfigs.ConvertAll(app => app.sku));
        Assert.Equal(2, config.crossPriorities.Count);
        Assert.DoesNotContain("xmlns", xml);

        crossSell.ClearData();
        Assert.False(Directory.Exists(Game.Data("CrossSell")));
        // With the cache gone no ad is available, even with a zero threshold.
        Assert.False(crossSell.ShowFullAdIfLongerThan(0));
    }

    [Fact]
    public void SaveDataIsReadBackOnTheNextStartAndCanBeReadAndDeleted()
    {
        using (Game first = new Game())
        {
            first.Round();
            OG.db.Game.Currency = 77;
            // Pausing is the step that must write the save data the next start reads back.
            first.Run("pause");
        }
        using Game game = new Game(keepData: true);
        Assert.Equal(77, OG.db.Game.Currency);
        Assert.Equal(10, OG.db.Game.Character.Count);

        OGDatastore store = Singleton<OGDatastore>.Instance;
        Assert.Contains("<Currency>77</Currency>", store.ReadModelFromDiskAsXmlString<GameDb>());
        Assert.Contains("<AnalyticsDb", store.ReadAllModelsFromDiskAsXmlString());
        // Reads return null once the model, and then every model, is deleted.
        store.DeleteModelFromDisk<GameDb>();
        Assert.Null(store.ReadModelFromDiskAsXmlString<GameDb>());
        store.DeleteAllModelsFromDisk();
        Assert.Null(store.ReadAllModelsFromDiskAsXmlString());
    }

    [Fact]
    public void OnceOnlyEventsAreTaggedOnceEverWithTheBasicAttributes()
    {
        using (Game first = new Game())
        {
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Rated Us");
            // The repeat is ignored, so only one TagEvent line is logged.
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Rated Us");
            Assert.Single(first.Log.FindAll(line => line.StartsWith("[Localytics] TagEvent Rated Us {retries=0")));
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Highscore Reached", "10");
            // Different values count as separate events, so both are tagged.
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Highscore Reached", "20");
            Assert.Equal(2, first.Log.FindAll(line => line.StartsWith("[Localytics] TagEvent Highscore Reached")).Count);
        }
        using Game game = new Game(keepData: true);
        // The kept data remembers the earlier tag across the restart.
        Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Rated Us");
        Assert.False(game.Logged("TagEvent Rated Us"));
        Assert.True(game.Logged("[Localytics] TagScreen Home"));
    }

    [Fact]
    public void NativeBridgesInTheEditor()
    {
        using Game game = new Game();
        Assert.False(Singleton<OGNativeDeepLink>.Instance.DetectApp("eskimo://", "com.samplestudio.eskimo"));
        int closed = 0;
        Singleton<OGNativeAppStore>.Instance.onAppStoreCloseDelegate += () => closed++;
        // A resume before the store was opened must not fire the close delegate.
        game.Run("resume");
        Assert.Equal(0, closed);
        Singleton<OGNativeAppStore>.Instance.OpenDeviceAppStore("0", "com.samplestudio.eskimo");
        // Opening the store, then pausing and resuming, fires the delegate once; the second resume
        // adds nothing.
        game.Run("pause", "resume", "resume");
        Assert.Equal(1, closed);
    }
}
