using UnityEngine;

/// <summary>
/// The game's start: loads the saved game and analytics data into OG, applies the saved sound
/// setting, then starts analytics, cross-sell and ads. The scene fills in the keys, ad ids and the
/// cross-sell server host.
/// </summary>
public class OGRoot : MonoBehaviour
{
    public string m_localyticsAppKey;
    public string m_crossSellServerHost;

    public string m_iOSBannerApId;
    public string m_iOSRectangleApId;
    public string m_iOSInterstitialApId;
    public string m_androidBannerApId;
    public string m_androidRectangleApId;
    public string m_androidInterstitialApId;

    void Awake()
    {
        OG.db = Singleton<OGDatastore>.Instance.gameDb;
        while (OG.db.Game.Character.Count < 10)
        {
            OG.db.Game.Character.Add(new GameDb.DCharacter());
        }
        Singleton<OAudioMgr>.Instance.SetEnabledBGM(OG.db.Game.IsBgmEnable);
        Singleton<OAudioMgr>.Instance.SetEnabledSFX(OG.db.Game.IsBgmEnable);
        OG.analyticsDb = Singleton<OGDatastore>.Instance.GetModel<AnalyticsDb>() as AnalyticsDb;

        Singleton<OGAnalytics>.Instance.InitLocalytics(m_localyticsAppKey);
        Singleton<OGAnalytics>.Instance.StartSession();

        Singleton<OGCrossSell>.Instance.Init(GameCloudConfigModel.Sku, m_crossSellServerHost, OGCrossSell.EnvironmentLive);

        Singleton<OGMmediaAd>.Instance.Init(m_iOSBannerApId, m_iOSRectangleApId, m_iOSInterstitialApId,
            m_androidBannerApId, m_androidRectangleApId, m_androidInterstitialApId);
        Singleton<OGMmediaAd>.Instance.LoadBannerAd(MmediaAd.AdLayout.Bottom_Centered);
        Singleton<OGMmediaAd>.Instance.LoadInterstitialAd();
    }
}
