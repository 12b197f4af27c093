/*
 * Cross-sell full-screen ad service. Init takes a sku, a server host and an environment,
 * ShowFullAdIfLongerThan reports through its bool whether an ad was shown after a minimum gap, and
 * delegate properties receive close and click notifications.
 */
using System.Collections.Generic;
using UnityEngine;


public interface IOGCrossSell {

    void EnableLogging(bool enableLogging);
    void Init(string sku, string serverHost, string environment, bool isPortrait = true);
    OGCrossSell.OnFullAdClosedDelegate onFullAdClosedDelegate { set; get; }
    OGCrossSell.OnFullAdClickedDelegate onFullAdClickedDelegate { set; get; }

    bool ShowFullAdIfLongerThan(int secondsAfterPreviousShow);
    void FullAdClosed();
    void FullAdClicked();
    void ClearData();
    Dictionary<string, string> GetAnalyticsAttributes();
}
