/*
 * Plain data types for the cross-sell feature: the XML-deserialized config of apps and priority
 * strings, the stored db of per-app counters, and CsApp, which pairs one app's stored data with
 * its config entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class OGCrossSellConfig
{
    public string configSource = "local";

    public int configVersion = 1;

    /// <summary>
    /// Each list item serializes as a csAppConfig element.
    /// </summary>
    [XmlArrayItemAttribute("csAppConfig")]
    public List<CsAppConfig> appConfigs = new List<CsAppConfig>();

    public List<string> crossPriorities = new List<string>(); // Each comma-delimited list indicates NPTA (ORA) for each sku group.
}

public class CsAppConfig
{
    public string sku;

    public string appTitle;

    public string shortAppTitle;

    public string itunesAppId;

    public string androidPackage;

    public string deepLinkScheme;

    public int rotationLimit;

    public string fullAdPortraitUrl;

    public string fullAdPortraitHash;

    public string fullAdLandscapeUrl;

    public string fullAdLandscapeHash;
}

public class OGCrossSellDb
{
    public int dbCrossSellDsVersion;

    public List<CsAppData> appData = new List<CsAppData>();
}

public class CsAppData
{
    public string sku;

    public int impressionCount;

    /// <summary>
    /// Starts at rotationLimit and grows by it on each rotation refill, while impressionCount keeps
    /// counting across refills.
    /// </summary>
    public int currentRotationLimit;

    public int clickCount;

    public CsAppStatus status;

    public string fullAdHash;

    public string fullAdFilename;
}

public class CsApp
{
    public CsAppData appData;

    public CsAppConfig appConfig;

    public CsApp()
    {

    }

    public CsApp(CsAppData appData, CsAppConfig appConfig)
    {
        this.appData = appData;
        this.appConfig = appConfig;
    }
}
