/*
 * Runs a cross-promotion interstitial inside a Unity app. Init resets state, loads the stored
 * per-app counters and any cached XML config, and merges them into a priority-ordered list of
 * CsApp entries. A coroutine then refreshes the config from the server and caches each entry's
 * full-screen image on disk. ShowFullAdIfLongerThan picks the first entry whose status is
 * ReadyToServe, turns its cached file into a sprite, counts the impression and animates the canvas
 * in. PerformAdRotation refills every app's impression budget once the non-installed apps have
 * none left. Init must run before any show, and resuming the app reruns the refresh coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

/// <summary>
/// Every coroutine below is started on this component, so they all share its fields;
/// ApplicationResumeCoroutineLock keeps only one refresh pass running at a time.
/// </summary>
public class OGCrossSell : Singleton<OGCrossSell>, IOGCrossSell
{
    /// <summary>
    /// Environment values: staging forces a config download on every refresh pass, and the
    /// environment is also sent as a query parameter on the config request.
    /// </summary>
    public const string EnvironmentStaging = "staging";
    public const string EnvironmentLive = "live";

    /// <summary>
    /// The cached config XML and the downloaded ad images all live in this folder; ClearData
    /// deletes it recursively and Init recreates it.
    /// </summary>
    private static readonly string CrossSellFolderPath = Application.persistentDataPath + "/CrossSell";
    private static readonly string ConfigFilePath = CrossSellFolderPath + "/OGCrossSellConfig.xml";
    private static readonly string CrossSellConfigKey = "cross_sell";
    /// <summary>
    /// IsConfigTooOld compares this with the config file's last write time: with a file written at
    /// 10:00, a resume at 13:59 skips the download and one at 14:00 fetches it.
    /// </summary>
    private static readonly int DownloadConfigOnlyAfterXHours = 4;
    /// <summary>
    /// The priority entry keyed by this wildcard is the fallback list, used when no entry names our
    /// own sku.
    /// </summary>
    private static readonly string DefaultPriorityKeyword = "*";
    /// <summary>
    /// Target schema number for the stored db; LoadDb raises the stored dbCrossSellDsVersion until
    /// it is no longer below this.
    /// </summary>
    private const int AppCrossSellDsVersion = 1;
    public delegate void OnFullAdClosedDelegate();
    public delegate void OnFullAdClickedDelegate();

    private string ourSku;
    private OGCrossSellConfig config;
    private OGCrossSellDb db;
    /// <summary>
    /// Built by MergeDbAndConfig in priority order, without our own sku. Each CsApp holds the same
    /// CsAppData object that sits in db.appData, so counters and statuses changed through this list
    /// change the db's entries.
    /// </summary>
    private List<CsApp> crossableCsApps;
    /// <summary>
    /// Set by ShowFullAdIfLongerThan to the app whose image was loaded, read by FullAdClicked,
    /// GetAnalyticsAttributes and the summary, and cleared by FullAdClosed.
    /// </summary>
    private CsApp selectedCsApp;
    private bool initCompleted;
    private string environment = "live";
    /// <summary>
    /// MinValue lets the first ShowFullAdIfLongerThan call pass the interval check.
    /// </summary>
    private DateTime lastShowFullAds = DateTime.MinValue;
    /// <summary>
    /// Chooses between the portrait and landscape URL and hash when images are cached.
    /// </summary>
    private bool isPortrait = true;

    /// <summary>
    /// Holds the sprite built from the last loaded ad file, together with the key it was built for:
    /// the sku joined to the image hash, so eskimo with 000001 gives eskimo000001. A matching key
    /// lets LoadAdImageFromDisk reuse the sprite instead of reading the file again.
    /// </summary>
    private Sprite cachedSprite;
    private string cachedSpriteHash;

    private string serverHost;

    /// <summary>
    /// Resting scale of the ad image; AnimateUIAdImage overshoots past this before settling back to
    /// it.
    /// </summary>
    private float finalImageScale = 0.9f;

    // Custom on click action (for user to set manually)
    public OnFullAdClosedDelegate onFullAdClosedDelegate { get; set; } // This is called when the (close) button on the ad is clicked
    public OnFullAdClickedDelegate onFullAdClickedDelegate { get; set; } // This is called when the ad is clicked

    // For ad-rotation
    private GameObject uiCanvas;
    /// <summary>
    /// Both stay null until SetAdCanvasAndImage is called, and ShowFullAdIfLongerThan refuses to
    /// show while either is null; Reset does not clear them.
    /// </summary>
    private GameObject uiImage;

    /// <summary>
    /// Set while ApplicationResumeCoroutine runs a refresh pass, so a resume or a failed show
    /// during a pass does not start a second pass; Reset leaves it alone.
    /// </summary>
    private bool ApplicationResumeCoroutineLock = false;

    private bool enableLogging = false;

    /// <summary>
    /// Instantiates the cross-sell prefab from Resources when this component wakes.
    /// </summary>
    private void  Awake()
    {
        GameObject.Instantiate(Resources.Load("Technologies/OGCrossSell/CrossSellPrefab") as GameObject);
    }

    /// <summary>
    /// Only the informational logs check this flag; errors, and several warnings in the image
    /// download, are logged regardless.
    /// </summary>
    public void EnableLogging(bool enableLogging)
    {
        this.enableLogging = enableLogging;
    }

    /// <summary>
    /// Initialize Cross-Sell library.
    /// </summary>
    /// <remarks>Called when app starts + with Coroutine.</remarks>
    /// <param name="ourSku">The app's SKU to initialize.</param>
    /// <param name="serverHost">Cross-Sell server host to communicate with.</param>
    public void Init(string sku, string serverHost, string environment, bool isPortrait = true)
    {
        // Remove any existing config first
        Reset();

        // Set internal variables
        ourSku = sku;
        // These assignments must follow Reset, which cleared the sku, host and environment. Reset
        // leaves the logging flag, the UI references, the delegates and the resume lock as they
        // were.
        this.serverHost = serverHost;
        this.environment = environment;
        this.isPortrait = isPortrait;

        // Load DB and Config file
        initCompleted = false;
        if (!Directory.Exists(CrossSellFolderPath))
        {
            Directory.CreateDirectory(CrossSellFolderPath);
        }
        // The db must load before the merge, because MergeDbAndConfig adds new CsAppData entries
        // to db.appData and does nothing while either the db or the config is null. With no config
        // file on disk yet, crossableCsApps stays null until a download in the coroutine succeeds.
        LoadDb();
        LoadConfig();
        MergeDbAndConfig();
        // Set even when config is null, so a show then fails with the config message rather than
        // the init message, and the refresh coroutine is allowed to run.
        initCompleted = true;

        if(enableLogging)
        {
            Debug.Log("InitializeCrossSellCoroutine() :: Cross Sell initialized from disk Completed.\n" + GetAppStatusSummary());
        }

        // Download latest config and cached-images in a coroutine
        StartCoroutine(ApplicationResumeCoroutine());
    }

    /// <summary>
    /// Shows full ad after X defined in intervalInSeconds.
    /// </summary>
    /// <remarks>Called from user with Coroutine.</remarks>
    /// <param name="intervalInSeconds">Show full ad only after 'this' seconds elapsed.
    /// It will return TRUE if we showed an ad, FALSE if we did not.</param>
    public bool ShowFullAdIfLongerThan(int intervalInSeconds)
    {
        // Before Init, or after ClearData, nothing is loaded, so the call returns false without
        // touching the UI.
        if (!initCompleted)
        {
            if(enableLogging)
            {
                Debug.Log("In OGCrossSell.FullAdShow() :: FAILED :: Please call InitializeCrossSell() with your SKU first.");
            }
            return false;
        }

        // Load Ad image to sprite and return selected Cs App
        bool canShowAd = true;
        // Loading happens before the UI and interval checks, so a new sprite may be built and
        // selectedCsApp replaced even when this call ends up returning false.
        selectedCsApp = LoadAdImageFromDisk();

        // Check for a valid UI components and an image is pending to be shown based on our priority configuration.
        if (uiImage == null || uiCanvas == null)
        {
            Debug.LogError("In OGCrossSell.FullAdShow() :: FAILED :: Ad Canvas or Ad Image provided is null. Ensure you have OGCrossSellPrefabCanvas in your scene.");
            return false;
        }

        // In debug builds the caller's interval is replaced by one second, so ads can be tested
        // back to back.
        if (Debug.isDebugBuild)
        {
            intervalInSeconds = 1;
        }

        // Waits for intervalInSeconds to elapsed before we could show another ad.
        if (db != null && DateTime.Now < lastShowFullAds.AddSeconds(intervalInSeconds))
        {
            // Example: with an interval of 60 and the last ad shown 45 seconds ago, elapsed is 45
            // and the logged wait is 15.
            int elapsedSeconds = Convert.ToInt32(DateTime.Now.Subtract(lastShowFullAds).TotalSeconds);
            if(enableLogging)
            {
                Debug.LogFormat("In OGCrossSell.FullAdShow() :: FAILED :: We have just shown an ad {0} seconds ago. Waiting for {1} seconds before we can show another ad.", elapsedSeconds, intervalInSeconds - elapsedSeconds);
            }
            return false;
        }

        // Show default image in case we errored out.
        Image uiAdImage = uiImage.GetComponent<Image>();
        // Each failed check appends its message and clears canShowAd, so all reasons are reported
        // together rather than only the first.
        string errorMsg = string.Empty;
        if (uiAdImage == null)
        {
            errorMsg += "GameObject provided does not have an Image component.";
            canShowAd = false;
        }
        if (config == null)
        {
            errorMsg += "Cross Sell Config not loaded, probably not downloaded yet.";
            canShowAd = false;
        }
        if (crossableCsApps == null)
        {
            errorMsg += "No available ad to display. Priority list is empty for [ " + ourSku + " ].";
            canShowAd = false;
        }
        if (selectedCsApp == null)
        {
            errorMsg += "No available ad to display. Check Priority List in log.";
            canShowAd = false;
        }

        if (canShowAd == false)
        {
            if(Debug.isDebugBuild && enableLogging)
            {
                Debug.Log("In OGCrossSell.FullAdShow() :: Failed to display ads, reasons:\n" + errorMsg
                    + "\n[ Priority List ]=\n" + GetAppStatusSummary());
            }

            // A failed show starts the refresh pass, so a missing config or image may be
            // downloaded for a later call; the lock in ApplicationResumeCoroutine stops repeated
            // failures from starting overlapping passes.
            StartCoroutine(ApplicationResumeCoroutine());
        }
        else
        {
            // LoadAdImageFromDisk returns an app only after it has matched or created
            // cachedSprite, so this branch is a guard.
            if (cachedSprite == null)
            {
                Debug.LogError("In OGCrossSell.FullAdShow() :: FAILED :: Error = this.cachedSprite is null, probably a bug, check code.");
                return false;
            }

            // Increateu impression count, set sprite, update last displayed and CsApp status if neeeded
            selectedCsApp.appData.impressionCount += 1;
            uiAdImage.sprite = cachedSprite;
            lastShowFullAds = DateTime.Now;
            // Example: with currentRotationLimit 5, the fifth impression moves the app to
            // LimitReached, and LoadAdImageFromDisk skips it until PerformAdRotation raises the
            // limit.
            if (selectedCsApp.appData.impressionCount >= selectedCsApp.appData.currentRotationLimit)
            {
                selectedCsApp.appData.status = CsAppStatus.LimitReached;
            }
            // The animation runs as its own coroutine, so this method returns true before the ad
            // has finished appearing. PerformAdRotation runs right after, so if this impression
            // used the last remaining one across all apps, every limit is refilled before the next
            // show.
            StartCoroutine(AnimateUIAdImage());

            // Before leaving, let's update the impression count of the app we just displayed
            PerformAdRotation();

            if(enableLogging)
            {
                Debug.Log("In OGCrossSell.FullAdShow() :: Ad Available. Displaying App [ " + selectedCsApp.appConfig.sku + " ] ... Priority List:\n"
                    + GetAppStatusSummary());
            }
        }

        return canShowAd;

    }

    /// <summary>
    /// Set the Cross Sell ad canvas & ad image.
    /// </summary>
    /// <remarks>This should only be called whenever you are using your own custom UI canvas.</remarks>
    /// <param name="uiAdCanvas">UI Canvas.</param>
    /// <param name="uiAdImage">UI Image to adjust sprite and use for animations.</param>
    public void SetAdCanvasAndImage(GameObject uiAdCanvas, GameObject uiAdImage)
    {
        // Replaces the UI targets used by ShowFullAdIfLongerThan and AnimateUIAdImage; the image
        // object must carry Image and RectTransform components.
        this.uiCanvas = uiAdCanvas;
        this.uiImage = uiAdImage;
    }

    /// <summary>
    /// Mandatory for tracking download of ad to be counted.
    /// Takes the current displaying app of ad image and opens it in iOS and Android's native app store.
    /// You can change what to do during the click of the ad by adding a method to onFullAdClickedDelegate. 
    /// </summary>
    public void FullAdClicked()
    {
        if (selectedCsApp != null)
        {
            // Only acts while an ad is selected, so after FullAdClosed a click neither counts nor
            // opens the store. The click is counted on the shared CsAppData, so it reaches the db
            // entry and GetAnalyticsAttributes.
            selectedCsApp.appData.clickCount += 1;
            OGNativeAppStore.Instance.OpenInAppAppStore(selectedCsApp.appConfig.itunesAppId, selectedCsApp.appConfig.androidPackage);
            if (onFullAdClickedDelegate != null)
            {
                onFullAdClickedDelegate();
            }
        }
    }

    /// <summary>
    /// You can change what to do during the (close) button of the ad by adding a method to onFullAdClosedDelegate. 
    /// </summary>
    public void FullAdClosed()
    {
        // Clearing the selection stops later FullAdClicked calls from counting against the closed
        // ad; this method does not deactivate the canvas itself.
        this.selectedCsApp = null;
        if (onFullAdClosedDelegate != null)
        {
            onFullAdClosedDelegate();
        }
    }

    /// <summary>
    /// Clears loaded data and caches so Init and ClearData start from nothing. Because
    /// initCompleted becomes false, ShowFullAdIfLongerThan refuses and ApplicationResumeCoroutine
    /// does nothing until Init runs again.
    /// </summary>
    private void Reset()
    {
        this.ourSku = null;
        this.serverHost = null;
        this.config = null;
        this.db = null;
        this.crossableCsApps = null;
        this.selectedCsApp = null;
        this.cachedSprite = null;
        this.cachedSpriteHash = null;
        this.environment = null;
        this.initCompleted = false;
        this.isPortrait = true;
        this.lastShowFullAds = DateTime.MinValue;
    }

    /// <summary>
    /// This is just a helper function to generate sample config xml string.
    /// </summary>
    /// <returns>Cross Sell Config XML String.</returns>
    public string GenerateSampleCrossSellConfig()
    {
        // Builds the sample in memory only; the local variable shadows the config field, so the
        // live config and the disk are untouched.
        OGCrossSellConfig config = new OGCrossSellConfig();
        config.appConfigs = new List<CsAppConfig>();

        CsAppConfig eskimo = new CsAppConfig();
        eskimo.sku = "eskimo";
        eskimo.appTitle = "Eskimo Must Jump";
        eskimo.shortAppTitle = "Eskimo Jump";
        eskimo.itunesAppId = "000000000";
        eskimo.androidPackage = "com.samplestudio.eskimo";
        eskimo.deepLinkScheme = "com.samplestudio.eskimo";
        eskimo.rotationLimit = 5;
        eskimo.fullAdPortraitUrl = "http://studio.example/mockserver/OGCrossSell/portrait_eskimo.jpg";
        eskimo.fullAdPortraitHash = "000001";
        eskimo.fullAdLandscapeUrl = "http://studio.example/mockserver/OGCrossSell/landscape_eskimo.jpg";
        eskimo.fullAdLandscapeHash = "000001";
        config.appConfigs.Add(eskimo);

        CsAppConfig riskyrider = new CsAppConfig();
        riskyrider.sku = "riskyrider";
        riskyrider.appTitle = "Motor Hero";
        riskyrider.shortAppTitle = "Motor Hero";
        riskyrider.itunesAppId = "000000000";
        riskyrider.androidPackage = "com.samplestudio.riskyrider";
        riskyrider.deepLinkScheme = "com.samplestudio.riskyrider";
        riskyrider.rotationLimit = 5;
        riskyrider.fullAdPortraitUrl = "http://studio.example/mockserver/OGCrossSell/portrait_absorption.jpg";
        riskyrider.fullAdPortraitHash = "000001";
        riskyrider.fullAdLandscapeUrl = "http://studio.example/mockserver/OGCrossSell/landscape_absorption.jpg";
        riskyrider.fullAdLandscapeHash = "000001";
        config.appConfigs.Add(riskyrider);

        config.crossPriorities = new List<string>();
        // Several skus in these lists have no CsAppConfig above. MergeDbAndConfig skips such skus
        // with a warning, and it also skips our own sku, so at most the two configured apps would
        // be crossable.
        config.crossPriorities.Add("*: eskimo, riskyrider, unicycle");
        config.crossPriorities.Add("eskimo: eskimo, riskyrider, eggcar, suila, unicycle");

        string xml = config.ConvertObjectToXmlString(null, false);

        // Remove default xmlnamespace returned by .NET serializer
        xml = xml.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", string.Empty);

        // Remove UTF-16 no-no in PHP
        xml = xml.Replace("utf-16", "utf-8");

        if(enableLogging)
        {
            Debug.Log("In OGCrossSell.GenerateSampleCrossSellConfig() :: sample xml:\n" + xml + "\n\n\n");
        }

        return xml;
    }

    /// <summary>
    /// Will clear OpenScroll and Cross-Sell folder in Application.persistentDataPath.
    /// </summary>
    public void ClearData()
    {
        // Delete Cross Sell directory and files
        if (Directory.Exists(CrossSellFolderPath))
        {
            // Removes the cached images and the config file along with the folder; the next Init
            // recreates the folder.
            Directory.Delete(CrossSellFolderPath, true);
        }
        // Also deletes the stored OGCrossSellDb model through OGDatastore, so the per-app counters
        // and statuses are removed along with the files.
        OGDatastore.Instance.DeleteModelFromDisk<OGCrossSellDb>();

        Reset();

        if (enableLogging)
        {
            Debug.Log("OGCrossSell.ClearData() :: Completed!");
        }
    }

    /// <summary>
    /// Returns string-valued counters for analytics. The active-ad keys appear only while an ad is
    /// selected, and the totals only once a db is loaded, so the dictionary may be empty.
    /// </summary>
    public Dictionary<string, string> GetAnalyticsAttributes()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        if (selectedCsApp != null)
        {
            dict.Add("active ad sku", selectedCsApp.appData.sku);
            dict.Add("active ad impression", Convert.ToString(selectedCsApp.appData.impressionCount));
            dict.Add("active ad clicks", Convert.ToString(selectedCsApp.appData.clickCount));
        }

        if (db != null && db.appData != null)
        {
            int totalImpressionsCount = 0;
            int totalClicksCount = 0;
            int totalInstallCount = 0;
            int totalAppClickedAndInstalledCount = 0;

            foreach (var appData in db.appData)
            {
                totalImpressionsCount += appData.impressionCount;
                totalClicksCount += appData.clickCount;
                // Example: of three apps, one Installed with 2 clicks and one Installed with 0
                // clicks gives total apps installed 2 and total apps clicked and installed 1.
                if (appData.status == CsAppStatus.Installed)
                {
                    totalInstallCount += 1;
                    if (appData.clickCount > 0)
                    {
                        totalAppClickedAndInstalledCount += 1;
                    }
                }
            }

            dict.Add("total ads impressions", Convert.ToString(totalImpressionsCount));
            dict.Add("total ads clicks", Convert.ToString(totalClicksCount));
            dict.Add("total apps installed", Convert.ToString(totalInstallCount));
            dict.Add("total apps clicked and installed", Convert.ToString(totalAppClickedAndInstalledCount));
        }

        return dict;
    }

    private void
        LoadDb()
    {
        // The model returned by GetModel is cast with as; the loop below then upgrades its stored
        // schema number.
        db = OGDatastore.Instance.GetModel<OGCrossSellDb>() as OGCrossSellDb;

        // Each pass applies the switch step for the current stored version and then increments it,
        // and the loop ends once the number is no longer below AppCrossSellDsVersion.
        while (db.dbCrossSellDsVersion < AppCrossSellDsVersion)
        {
            switch (db.dbCrossSellDsVersion)
            {
                case 0:
                    db.dbCrossSellDsVersion = 1;
                    break;
            }

            db.dbCrossSellDsVersion += 1;
        }
    }

    private void LoadConfig()
    {
        // xmlStr stays null when no file exists, and config keeps whatever it held, which after
        // Init's Reset is null.
        string xmlStr = null;
        if (File.Exists(ConfigFilePath) == true)
        {
            xmlStr = File.ReadAllText(ConfigFilePath);
            // A file that fails to parse yields null from DeserializeXmlToConfig and is treated
            // the same as a missing file.
            config = DeserializeXmlToConfig(xmlStr);
        }

        if (config != null)
        {
            if(enableLogging)
            {
                Debug.LogFormat("Cross Sell Config, Version: [ {0}-v{1} ] read from disk successfully!\nConfig XML:\n\n{2}\n\n", config.configSource, config.configVersion, xmlStr);
            }
        }
        else
        {
            if(enableLogging)
            {
                Debug.Log("LoadConfig :: Config file not downloaded yet. Waiting for downloading to complete before re-loading.");
            }
        }
    }

    private void MergeDbAndConfig()
    {
        // Needs both config and db; if either is missing, the previous crossableCsApps is left
        // untouched.
        if (config != null && db != null)
        {
            crossableCsApps = null;
            // A null priority list (no entry for our sku and no wildcard) leaves crossableCsApps
            // null, which ShowFullAdIfLongerThan reports as an empty priority list.
            List<string> priorityList = DetermineSkuPriorityFromConfig();
            if (priorityList != null)
            {
                crossableCsApps = new List<CsApp>();
                foreach (string sku in priorityList)
                {
                    // Our own app is never advertised to itself. This comparison is
                    // case-sensitive, while the priority keyword and the lookups ignore case.
                    if (sku == ourSku)
                    {
                        continue;
                    }

                    CsAppConfig appConfig = GetAppConfigFromConfig(sku);
                    if (appConfig == null)
                    {
                        if(enableLogging)
                        {
                            Debug.LogWarning("There's a sku [ " + sku + " ] in our priority list but without an AppConfig defined in xml, let's skip this sku.");
                        }
                        continue;
                    }

                    // Counters live in the db, keyed by sku. The first time a sku appears it gets
                    // a fresh entry whose limit starts at the configured rotationLimit.
                    CsAppData appData = GetAppDataFromDb(sku);
                    if (appData == null)
                    {
                        appData = new CsAppData();
                        appData.sku = sku;
                        appData.currentRotationLimit = appConfig.rotationLimit;
                        db.appData.Add(appData);
                    }
                    else
                    {
                        // If the Db appData Rotation limit is lower than our appConfig (After config update), lets update the appData rotation to match config.
                        if (appData.currentRotationLimit < appConfig.rotationLimit)
                        {
                            // Example: a stored limit of 5 with the config now at 8 becomes 8,
                            // allowing three more impressions; a lowered config value leaves the
                            // stored limit alone.
                            appData.currentRotationLimit = appConfig.rotationLimit;
                        }
                    }

                    CsApp csApp = new CsApp(appData, appConfig);
                    crossableCsApps.Add(csApp);
                }

                // Rotation is re-checked over the rebuilt list, since new entries or raised limits
                // change the remaining-impression sum.
                PerformAdRotation();
            }

            if(enableLogging)
            {
                if (crossableCsApps != null && crossableCsApps.Count > 0)
                {
                    Debug.Log("Cross Sell Config Re-loaded. Both Config and Db loaded successfully!\n"
                          + "Apps Available:\n\n"
                          + crossableCsApps.ConvertObjectToXmlString("List of Crossable Apps (Prioritized)", false)
                          + "\n\n");
                }
                else
                {
                    Debug.Log("Cross Sell Config Re-loaded. Both Config and Db loaded successfully!\n"
                    + "No available apps for crossing under [ " + ourSku + " ].\n");
                }
            }
        }
    }

    /// <summary>
    /// Marks apps found on the device as Installed and drops their cached image file and hash, so
    /// they are neither served nor downloaded again. Only apps not yet Installed are checked on
    /// each pass. Installed apps drop out of PerformAdRotation's sum, which is why rotation re-runs
    /// after the loop.
    /// </summary>
    private void CheckDeviceInstalledApps()
    {
        if (crossableCsApps != null)
        {
            foreach (CsApp csApp in crossableCsApps)
            {
                if (csApp.appData.status != CsAppStatus.Installed
                    && IsAppInstalled(csApp.appConfig.deepLinkScheme, csApp.appConfig.androidPackage))
                {
                    csApp.appData.status = CsAppStatus.Installed;

                    // Delete cached file used for that csApp
                    if (csApp.appData.fullAdFilename != null)
                    {
                        string cachedFilePath = Path.Combine(CrossSellFolderPath, csApp.appData.fullAdFilename);
                        if (File.Exists(cachedFilePath))
                        {
                            File.Delete(cachedFilePath);
                        }
                    }
                    
                    csApp.appData.fullAdFilename = null;
                    csApp.appData.fullAdHash = null;
                }
            }

            // Since we just updated our list, we need to re-check rotation to see if need to add any new apps in our needed ad array.
            PerformAdRotation();
        }
    }

    /// <summary>
    /// Walks crossableCsApps in priority order and returns the first ReadyToServe app whose image
    /// can be turned into a sprite, or null when none can.
    /// </summary>
    private CsApp LoadAdImageFromDisk()
    {
        if (crossableCsApps != null)
        {
            foreach (CsApp csApp in crossableCsApps)
            {
                // Check what is available in disk to load one by one from priority list.
                if (csApp.appData.status == CsAppStatus.ReadyToServe)
                {
                    // If already cached and is the same hash and sku, return the sprite directly.
                    if (cachedSpriteHash != null && cachedSpriteHash.Equals(csApp.appData.sku + csApp.appData.fullAdHash)
                        && cachedSprite != null)
                    {
                        if(enableLogging)
                        {
                            Debug.Log("IN LoadAdImageFromDisk :: Image [ " + csApp.appData.fullAdFilename + " ] texture loaded previously. Returning previous texture.");
                        }
                        return csApp;
                    }

                    // Read the file to memory bytestream and convert to a new texture.
                    string filePath = null;
                    if (csApp.appData.fullAdFilename != null)
                    {
                        filePath = Path.Combine(CrossSellFolderPath, csApp.appData.fullAdFilename);
                    }
                    // A ReadyToServe app whose file is gone drops back to PreparingAd with its
                    // hash cleared. The next DownloadAdImagesIfNeeded then sees a hash mismatch
                    // and fetches the image again, while this loop moves on to the next app.
                    if (filePath == null || File.Exists(filePath) == false)
                    {
                        if(enableLogging)
                        {
                            Debug.LogWarningFormat("In PrepareFullAd :: [ {0} ] App Status = readyToServe but cannot find file in [ {1} ]. Resetting status to PreparingAd.", csApp.appData.sku, filePath);
                        }
                        csApp.appData.status = CsAppStatus.PreparingAd;
                        csApp.appData.fullAdHash = null;
                        csApp.appData.fullAdFilename = null;
                    }
                    else
                    {
                        try
                        {
                            byte[] bytes = File.ReadAllBytes(filePath);
                            // LoadImage replaces the 2x2 size with the decoded image's dimensions.
                            // The previous sprite and its texture are destroyed before
                            // replacement, so textures from earlier ads do not pile up in memory.
                            var tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
                            tex.LoadImage(bytes);
                            if (cachedSprite != null)
                            {
                                Destroy(cachedSprite.texture);
                                Destroy(cachedSprite);
                            }
                            cachedSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                            // The cache key is recorded only after the new sprite exists, pairing
                            // it with the app just loaded.
                            cachedSpriteHash = csApp.appData.sku + csApp.appData.fullAdHash;

                            if (enableLogging)
                            {
                                Debug.Log("IN ProcessCsAppForFullPageAd :: Image [ " + csApp.appData.fullAdFilename + " ] texture loaded successfully!");
                            }

                            return csApp;
                        }
                        catch (System.Exception e)
                        {
                            // A failed read or decode is logged and the loop tries the next app,
                            // leaving this one ReadyToServe.
                            Debug.LogError("Error during loading of texture [ " + csApp.appData.fullAdFilename + " ] : " + e);
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Refresh pass, run after Init, after a failed show and on resume. It downloads the config
    /// when the file is at least four hours old or the environment is staging; otherwise it only
    /// rechecks installs and missing images.
    /// </summary>
    private IEnumerator ApplicationResumeCoroutine()
    {
        if (initCompleted && ApplicationResumeCoroutineLock == false)
        {
            // The lock is released only after the inner coroutine finishes, so triggers that
            // arrive meanwhile simply return.
            ApplicationResumeCoroutineLock = true;

            if (IsConfigTooOld() || this.environment == EnvironmentStaging)
            {
                yield return StartCoroutine(DownloadConfig_MergeConfigAndDb_CheckInstall_DownloadImages());
            }
            else
            {
                yield return StartCoroutine(CheckInstall_DownloadImages());
            }

            ApplicationResumeCoroutineLock = false;
        }

        yield return null;
    }

    /// <summary>
    /// Order matters: the merge needs the freshly loaded config, the install check needs the
    /// rebuilt list, and image caching then covers only apps still not installed. If the download
    /// fails, the old config stays in place and the later steps run on it.
    /// </summary>
    private IEnumerator DownloadConfig_MergeConfigAndDb_CheckInstall_DownloadImages()
    {
        yield return StartCoroutine(DownloadAndLoadConfig()); // 1 - Check config timestamp if needed to download, and also load it.
        MergeDbAndConfig();
        CheckDeviceInstalledApps();
        yield return StartCoroutine(DownloadAdImagesIfNeeded()); // 2 - Check all crossable images if needs to cache only if config is reloaded

        yield return null;
    }

    private IEnumerator DownloadAndLoadConfig()
    {
        if (serverHost == null)
        {
            if(enableLogging)
            {
                Debug.Log("In OGCrossSell.DownloadAndLoadConfig () :: Downloading Config ... FAILED. ServerHost is null.");
            }
            yield break;
        }

        // The request carries the fixed key and the current environment as query parameters; a
        // host containing /mockserver is requested as-is.
        string url = serverHost + "/GetConfig?key=" + CrossSellConfigKey + "&environment=" + environment;
        if (serverHost.Contains("/mockserver"))
        {
            // This is just so when we use mockserver as our crosssell source, we don't need any key and environment.
            url = serverHost;
        }

        if(enableLogging)
        {
            Debug.Log("In DownloadAndLoadConfig() :: Starting to download config, config url = " + url);
        }

        string fileContent;
        // The response is polled once per frame until the request is done.
        using (WWW www = new WWW(url))
        {
            // Wait for download to complete
            while (!www.isDone)
                yield return null;

            if (!string.IsNullOrEmpty(www.error))
            {
                // VULNERABILITY! If we cannot download the config, then we shall skip downloading of the images. (Because astoute developer will then use invalid asset)
                if(enableLogging)
                {
                    Debug.LogWarning("In OGCrossSell.DownloadAndLoadConfig - www.error = " + www.error);
                }
                yield break;
            }

            // Load the new downloaded config, if it has problems let's exit and discard the downloaded files.
            OGCrossSellConfig tempConfig = DeserializeXmlToConfig(www.text);            
            // The new config replaces the old one, and is written to disk, only after it parses,
            // so a bad response leaves both untouched. Writing also refreshes the file time that
            // IsConfigTooOld reads.
            if (tempConfig == null)
            {
                if(enableLogging)
                {
                    Debug.LogWarning("In OGCrossSell.DownloadAndLoadConfig() - Unable to deserialize cross sell config: \n\n" + www.text);
                }
                yield break;
            }

            this.config = tempConfig;
            fileContent = www.text;
            File.WriteAllText(ConfigFilePath, www.text);
        }

        // Re-load config to see the newly downloaded config
        if (config != null)
        {
            if(enableLogging)
            {
                Debug.Log("In OGCrossSell.DownloadAndLoadConfig () :: Config downloaded successfully! ... [ DONE ]. Config Content:\n\n" + fileContent + "\n\n");
            }
        }

        yield return null;
    }

    private IEnumerator CheckInstall_DownloadImages()
    {
        CheckDeviceInstalledApps();
        yield return StartCoroutine(DownloadAdImagesIfNeeded()); // 2 - Check all crossable images if needs to cache only if config is reloaded

        yield return null;
    }

    /// <summary>
    /// Downloads the orientation-specific image of each crossable app whose stored hash differs
    /// from the config's, so a changed hash in the config forces a fresh download and an unchanged
    /// one skips the app.
    /// </summary>
    private IEnumerator DownloadAdImagesIfNeeded()
    {
        if (crossableCsApps == null || crossableCsApps.Count == 0)
        {
            if(enableLogging)
            {
                Debug.Log("In OGCrossSell.DownloadAdImagesIfNeeded() - No priority found in config or Config is not downloaded yet. Skipping image caching routine.");
            }
            yield break;
        }

        // Ensure that directory is created
        if (Directory.Exists(CrossSellFolderPath) == false)
        {
            Directory.CreateDirectory(CrossSellFolderPath);
        }

        int downloadCount = 0;

        foreach (var app in crossableCsApps)
        {
            // This one only checks for full image for now, we are not adding display flow for interstitial image yet.
            string imageUrl = isPortrait ? app.appConfig.fullAdPortraitUrl : app.appConfig.fullAdLandscapeUrl;
            string imageHash = isPortrait ? app.appConfig.fullAdPortraitHash : app.appConfig.fullAdLandscapeHash;
            // A missing URL or hash, like a download error further down, ends the whole pass with
            // yield break, so apps later in the priority list wait for the next pass.
            if (imageUrl == null || imageUrl.Length == 0)
            {
                Debug.LogWarningFormat("In OGCrossSell.DownloadAdImagesIfNeeded() - imageUrl of [ {0} ] is empty in config.\nVerify OGServer cross sell config.", app.appConfig.sku);
                yield break;
            }
            if (imageHash == null || imageHash.Length == 0)
            {
                Debug.LogWarningFormat("In OGCrossSell.DownloadAdImagesIfNeeded() - imageHash of [ {0} ] is empty in config.\nVerify OGServer cross sell config.", app.appConfig.sku);
                yield break;
            }

            // Skip if we have this file cached already
            if (app.appData.fullAdHash == null || app.appData.fullAdHash.Equals(imageHash) == false)
            {
                // Installed apps have their hash cleared by CheckDeviceInstalledApps, so they
                // always reach this branch and are skipped here.
                if (app.appData.status == CsAppStatus.Installed)
                {
                    continue;
                }

                // Download the latest image
                if(enableLogging)
                {
                    Debug.Log("In OGCrossSell.DownloadAdImagesIfNeeded () :: Downloading [ " + imageUrl + " ]...");
                }
                using (WWW www = new WWW(imageUrl))
                {
                    while (!www.isDone)
                        yield return null;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogWarning("In OGCrossSell.DownloadAdImagesIfNeeded() - www.error = " + www.error);                        
                        yield break;
                    }

                    // Cache image to disk as is
                    string filename = Path.GetFileName(imageUrl);
                    string filepath = Path.Combine(CrossSellFolderPath, filename);
                    File.WriteAllBytes(filepath, www.bytes);

                    // Update dictionary/local DB
                    app.appData.fullAdHash = imageHash;
                    app.appData.fullAdFilename = filename;
                    // An app already at its limit keeps LimitReached, so a new image does not
                    // return it to rotation early; PerformAdRotation restores it later.
                    if (app.appData.status != CsAppStatus.LimitReached)
                    {
                        app.appData.status = CsAppStatus.ReadyToServe;
                    }

                    downloadCount++;

                    if(enableLogging)
                    {
                        Debug.Log("In OGCrossSell.DownloadAdImagesIfNeeded () :: Image [ " + imageUrl + " ] downloaded successfully. File size = " + Mathf.RoundToInt(www.bytesDownloaded / 1024f) + " kb");
                    }
                }
            }
        }

        if(enableLogging)
        {
            Debug.Log("Check if need to download images rountine completed! New images downloaded=[ "
                + downloadCount
                + " ]. Priority List:\n" + GetAppStatusSummary());
        }

        yield return null;
    }
    
    /// <summary>
    /// Pop-in animation: the canvas is shown with the image at scale 0, then after 0.3 s the image
    /// grows 0.15 per frame past finalImageScale times 1.1 and shrinks 0.1 per frame. With 0.9 the
    /// frames show 0, 0.15 … 0.9, then 1.05 and 0.95, and the final step snaps to exactly 0.9.
    /// </summary>
    private IEnumerator AnimateUIAdImage()
    {
        // Remember the image may be recached
        if (uiImage == null)
        {
            yield break;
        }

        // Play an ad-show animation
        RectTransform uiAdImageRT = uiImage.GetComponent<RectTransform>();
        float uiAdImageScale = 0f;
        uiAdImageRT.localScale = new Vector3(uiAdImageScale, uiAdImageScale, 1f);
        uiCanvas.SetActive(true);
        yield return new WaitForSeconds(0.3f);

        while (uiAdImageScale < finalImageScale * 1.1)
        {
            uiAdImageRT.localScale = new Vector3(uiAdImageScale, uiAdImageScale, 1f);
            uiAdImageScale += 0.15f;
            yield return null;
        }

        while (uiAdImageScale > finalImageScale)
        {
            uiAdImageRT.localScale = new Vector3(uiAdImageScale, uiAdImageScale, 1f);
            uiAdImageScale -= 0.1f;
            yield return null;
        }

        // Extra measure to make sure we're 100% when animation completes
        uiAdImageScale = finalImageScale;
        uiAdImageRT.localScale = new Vector3(uiAdImageScale, uiAdImageScale, 1f);

    }

    /// <summary>
    /// Builds log-only text of the priority list, one line per app such as [1]: riskyrider
    /// [ReadyToServe, impression=2/5]. Our own sku and skus lacking either data or config are left
    /// out, and the selected app is marked.
    /// </summary>
    private string GetAppStatusSummary()
    {
        if (config == null)
        {
            return string.Format("0 available app, config not found!");
        }

        List<string> priority = DetermineSkuPriorityFromConfig();
        if (priority == null)
        {
            return string.Format("0 available app, Priority not found or not available for this sku {0}!", ourSku);
        }

        int totalApp = 0;
        int totalAvailableApp = 0;
        string summary = string.Empty;
        foreach (string sku in priority)
        {
            if (sku == ourSku)
            {
                continue;
            }

            CsAppData appData = GetAppDataFromDb(sku);
            CsAppConfig appConfig = GetAppConfigFromConfig(sku);
            if (appData != null && appConfig != null)
            {
                summary += string.Format("[{0}]: {1} \t[{2}, impression={3}/{4}]", ++totalApp, sku, appData.status, appData.impressionCount, appData.currentRotationLimit);
                if (appData.status == CsAppStatus.ReadyToServe)
                {
                    totalAvailableApp++;
                }

                if (selectedCsApp != null && appData.sku == selectedCsApp.appConfig.sku)
                {
                    summary += " <- CURRENTLY SHOWING THIS AD";
                }

                summary += "\n";
            }
        }
        summary = string.Format("Ads Summary: {0} of {1} available apps. Priority:\n{2}\n\n", totalAvailableApp, totalApp, summary);

        return summary;
    }

    /// <summary>
    /// Returns null for null input or any parse failure, which callers treat as no config; the
    /// exception's stack trace is logged together with the offending XML.
    /// </summary>
    private OGCrossSellConfig DeserializeXmlToConfig(string xmlStr)
    {
        OGCrossSellConfig config = null;
        if (xmlStr != null)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(OGCrossSellConfig));
                XmlReader reader = XmlReader.Create(new StringReader(xmlStr));
                config = (OGCrossSellConfig)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                Debug.LogError("In OGCrossSell.DeserializeXmlToObject() - exception: " + e.StackTrace + "\n\nFailed to serialize this xml:\n" + xmlStr);
            }
        }

        return config;
    }

    /// <summary>
    /// A missing file counts from DateTime.MinValue, so it is always too old and the first refresh
    /// pass downloads the config.
    /// </summary>
    private bool IsConfigTooOld()
    {
        DateTime oldestConfigTimestamp = DateTime.MinValue;
        if (File.Exists(ConfigFilePath))
        {
            oldestConfigTimestamp = File.GetLastWriteTime(ConfigFilePath);
        }

        if (DateTime.Now >= oldestConfigTimestamp.AddHours(DownloadConfigOnlyAfterXHours))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Linear, case-insensitive search that returns the first matching entry or null;
    /// GetAppConfigFromConfig below works the same way on the config.
    /// </summary>
    private CsAppData GetAppDataFromDb(string sku)
    {
        if (db != null && db.appData != null)
        {
            foreach (var Data in db.appData)
            {
                if (String.Equals(sku, Data.sku, StringComparison.OrdinalIgnoreCase) == true)
                {
                    return Data;
                }
            }
        }

        return null;
    }

    private CsAppConfig GetAppConfigFromConfig(string sku)
    {
        if (config != null && config.appConfigs != null)
        {
            foreach (var Config in config.appConfigs)
            {
                if (String.Equals(sku, Config.sku, StringComparison.OrdinalIgnoreCase) == true)
                {
                    return Config;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Entries read keyword: sku, sku. Spaces are removed and entries without exactly one colon are
    /// ignored. An entry naming our sku, ignoring case, beats the * entry, and a later duplicate
    /// overwrites an earlier one. Example: with ourSku eskimo, the sample config gives eskimo,
    /// riskyrider, eggcar, suila, unicycle; for any other sku it gives eskimo, riskyrider,
    /// unicycle.
    /// </summary>
    private List<string> DetermineSkuPriorityFromConfig()
    {
        if (config == null || config.crossPriorities == null)
        {
            return null;
        }

        string defaultPriorities = null;
        string customPriorities = null;
        foreach (var rawPriority in config.crossPriorities)
        {
            string priority = rawPriority.Replace(" ", string.Empty);
            string[] split = priority.Split(new char[] { ':' });
            if (split != null && split.Length == 2)
            {
                string appKeyword = split[0].Trim();
                string appPriorities = split[1].Trim();

                if (String.Equals(appKeyword, DefaultPriorityKeyword, StringComparison.OrdinalIgnoreCase) == true)
                {
                    defaultPriorities = appPriorities;
                }
                else if (String.Equals(appKeyword, ourSku, StringComparison.OrdinalIgnoreCase) == true)
                {
                    customPriorities = appPriorities;
                }
            }
        }

        string processedPriority = defaultPriorities;
        if (customPriorities != null)
        {
            processedPriority = customPriorities;
        }

        if (processedPriority == null)
        {
            // We probably forgot the wildcard when testing
            Debug.LogError("IN OGCrossSell.GetPriorityList() :: ERROR - Config file doesn't contain any priority list including wildcard *. Kindly check config file.");
            return null;
        }

        List<string> splitPriority = new List<string>();
        string[] skuPriorities = processedPriority.Split(new char[] { ',' });
        foreach (var skuPriority in skuPriorities)
        {
            splitPriority.Add(skuPriority.Trim());
        }

        return splitPriority;
    }

    private bool IsAppInstalled(string iOSDeepLink, string androidPackage)
    {
        return OGNativeDeepLink.Instance.DetectApp(iOSDeepLink, androidPackage);
    }

    /// <summary>
    /// Refills the rotation once no budget is left: remaining impressions (limit minus count,
    /// floored at zero) are summed over non-installed apps. At zero, every app in PreparingAd,
    /// ReadyToServe or LimitReached gets its rotationLimit added, and LimitReached apps return to
    /// ReadyToServe. Example: A at 5/5 and B at 3/3 sum to 0, so A becomes 5/10 and B 3/6; with B
    /// at 2/3 the sum is 1 and nothing changes.
    /// </summary>
    private void PerformAdRotation()
    {
        if (crossableCsApps != null)
        {
            // Check the total remaining impression count if the sum is less than or equal 0.
            int sumOfRemainingImpressionCount = 0;
            foreach (var csApp in crossableCsApps)
            {
                if (csApp.appData.status != CsAppStatus.Installed)
                {
                    int remainingImpressionCount = csApp.appData.currentRotationLimit - csApp.appData.impressionCount;
                    // Clamped so an app that went past its limit does not cancel out budget still
                    // left on other apps.
                    if (remainingImpressionCount < 0)
                    {
                        remainingImpressionCount = 0;
                    }
                    sumOfRemainingImpressionCount += remainingImpressionCount;
                }
            }

            // If we're less than or = 0, update all apps CurrentRotationLimit to add their base rotation count.
            if (sumOfRemainingImpressionCount <= 0)
            {
                foreach (var csApp in crossableCsApps)
                {
                    if (csApp.appData.status == CsAppStatus.PreparingAd
                        || csApp.appData.status == CsAppStatus.ReadyToServe
                        || csApp.appData.status == CsAppStatus.LimitReached)
                    {
                        csApp.appData.currentRotationLimit += csApp.appConfig.rotationLimit;

                        // If the previous app has reach limit, let's put it back in the rotation.
                        if (csApp.appData.status == CsAppStatus.LimitReached)
                        {
                            csApp.appData.status = CsAppStatus.ReadyToServe;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this on pause and on resume; only resume (pauseStatus false) starts the refresh
    /// pass, which does nothing before Init.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {

        }
        else
        {
            StartCoroutine(ApplicationResumeCoroutine());
        }
    }
}
