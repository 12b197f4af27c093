/*
 * Drives the results screen shown after a run. It fills in the selected car's upgrade levels and
 * prices, then plays a chained slide-in: one random upgrade button, optionally an earn button,
 * optionally a new-best banner, and finally the play button. RandomizeValues picks the upgrade and
 * earn buttons and arms the banner, so it must run before the popup is enabled, because OnEnable
 * indexes the upgrade list with its choice. OnEnable also adds up play time until full-screen ads
 * are allowed, and after that it requests banner and interstitial refreshes. Buttons buy upgrades,
 * restart play, open popups, reset saved progress, share a screenshot or open the device app
 * store, and the return from the store is handled in OnApplicationPause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SResultsPopup : OPopupScene
{
    public OLabel m_labelTurningLevel;
    public OLabel m_labelBreakLevel;
    public OLabel m_labelSpeedLevel;

    public OLabel m_labelTurningPrice;
    public OLabel m_labelBreakPrice;
    public OLabel m_labelSpeedPrice;
    public OLabel m_labelNewCar;

    public AudioClip m_audioResults;
    public AudioClip m_audioResultsTick;
    public AudioClip m_audioResultsNewBest;

    public SShopPopup m_scriptShopPopup;

    public GameObject m_objectPlay;
    public GameObject m_objectUpgrades;
    public List<GameObject> m_listButtonsUpgrades;
    public List<GameObject> m_listButtonsEarn;
    public GameObject m_objectEarn;
    public OLabel m_labelEarn;

    public GameObject m_objectNewBest;
    public OLabel m_labelNewBest;

    bool m_isViewingAd;
    bool m_isRateUs;

    /// <summary>
    /// Starts at -99; a negative value sends RandomizeValues to its second earn branch, and 9999999
    /// makes AnimateEarn skip the earn button.
    /// </summary>
    public int m_nextCarPrice = -99;
    /// <summary>
    /// Index into m_listButtonsEarn (0, 1 or 2 once RandomizeValues runs); a negative value makes
    /// AnimateEarn skip the earn button.
    /// </summary>
    private int m_randomEarn = -99;
    /// <summary>
    /// Must hold a valid index into m_listButtonsUpgrades before OnEnable, which indexes the list
    /// with it.
    /// </summary>
    private int m_randomUpgrade = -99;
    private int m_currencyCalculated;

    /// <summary>
    /// Armed by RandomizeValues and cleared by EnableNewBest, so the banner animates at most once
    /// per randomization.
    /// </summary>
    bool m_isBestShowOnce;
    public bool m_enableNewBest;

    bool m_isNewBest;

    void OnEnable()
    {
        var characterObject = Character.Instance.m_listCars[OG.db.Game.CharacterChosen];

        m_labelTurningLevel.UpdateLabel("LVL " + characterObject.handlingUp_Count + "/20");
        m_labelBreakLevel.UpdateLabel("LVL " + characterObject.breakUp_Count + "/20");
        m_labelSpeedLevel.UpdateLabel("LVL " + characterObject.acceUp_Count + "/20");

        m_labelTurningPrice.UpdateLabel(characterObject.GetHandlingPrice());
        m_labelBreakPrice.UpdateLabel(characterObject.GetBreakPrice());
        m_labelSpeedPrice.UpdateLabel(characterObject.GetAccelerationPrice());

        // Levels are shown out of 20; at 20 or more the price label is replaced with MAX.
        if (characterObject.breakUp_Count >= 20)
        {
            m_labelBreakPrice.UpdateLabel("MAX");
        }

        if ( characterObject.handlingUp_Count >= 20)
        {
            m_labelTurningPrice.UpdateLabel("MAX");
        }

        if (characterObject.acceUp_Count >= 20)
        {
            m_labelSpeedPrice.UpdateLabel("MAX");
        }

        m_objectEarn.SetActive(false);
        m_objectPlay.SetActive(false);

        m_isViewingAd = false;
        m_isRateUs = false;

        m_objectNewBest.SetActive(false);

        foreach (var buttons in m_listButtonsEarn)
            buttons.SetActive(false);

        m_isNewBest = false;

        // Starts the slide-in chain; the objects hidden above are reactivated one by one as the
        // chain reaches them.
        EnableUpgrades();


        m_labelNewBest.UpdateLabel("NEW BEST " + OG.db.Game.BestScore);


        // game has a minimum of 4:30! :P
        if (!OG.db.CanShowFullAd)
        {
            // Adds the gap since the last results screen: NowPlayTime 100 and Time.time 160 add 60
            // s. Once the total passes 270 s the flag flips, and later visits request ads instead
            // of counting.
            float nowTime = Time.time;
            float durationDiff = nowTime - OG.db.NowPlayTime;
            OG.db.NowPlayTime = nowTime;
            OG.db.TotalPlayTime += durationDiff;

            if (OG.db.TotalPlayTime > 270) OG.db.CanShowFullAd = true;
        }
        else
        {
            Singleton<OGMmediaAd>.Instance.RefreshBannerAdIfLongerThan(OGConstant.MMediaSecondsBeforeNextBannerRefresh);
            Singleton<OGMmediaAd>.Instance.ShowInterstitialAdIfLongerThan(OGConstant.MMediaSecondsBeforeNextInterstitial);
        }
        Singleton<OGAnalytics>.Instance.TagScreen("Result");
    }

    public void RandomizeValues()
    {
        // Coins still needed: price 500 with 200 coins gives 300, which is shown; a zero or
        // negative result leaves the label untouched.
        m_currencyCalculated = m_nextCarPrice - OG.db.Game.Currency;

        if ( m_currencyCalculated > 0 )
        {
            m_labelNewCar.UpdateLabel(m_currencyCalculated);
        }

        m_randomEarn = -99;

        Debug.Log("SResultsPopup RandomizeValues == m_currencyCalculated " + m_currencyCalculated + " m_nextCarPrice " + m_nextCarPrice + "");

        Debug.Log("OGRoot.Instance.m_gameCC.inReview false");
        // When both values are non-negative, a coin flip gives index 0 or 2, and 2 becomes 0 once
        // the rate bonus has been given; otherwise index 1 is used, or 0 after the bonus.
        if (m_currencyCalculated >= 0 && m_nextCarPrice >= 0)
        {
            Debug.Log("m_currencyCalculated >= 0 && m_nextCarPrice >= 0 true");
            m_randomEarn = Random.Range(0, 2);

            Debug.Log ("==== m_randomEarn " + m_randomEarn );

            if (m_randomEarn == 1 )
            {
                m_randomEarn = 2;
                if (OG.db.Game.isGiveRateUsBouns)
                    m_randomEarn = 0;
            }
            else
            {
                m_randomEarn = 0; // ad
            }
        }else{
            
            if ( OG.db.Game.isGiveRateUsBouns )
                m_randomEarn = 0; // ad
            else
                m_randomEarn = 1;
        }

        m_isBestShowOnce = true;
        //==== random upgrades

        m_randomUpgrade = Random.Range(0, m_listButtonsUpgrades.Count);
    }

    void EnableNewBest()
    {
        if (!m_isBestShowOnce)
            return;

        m_isBestShowOnce = false;

        // Slides the banner from x -2 to 4.5 over 0.3 s and schedules AnimatePlay at the same 0.3
        // s, so the play button starts as the banner lands.
        m_objectNewBest.transform.localPosition = new Vector3(-2, 4.96f, 0);
        m_objectNewBest.SetActive(true);

        LeanTween.moveLocalX(m_objectNewBest, 4.5f, 0.3f).setEase(LeanTweenType.easeOutQuad);

        LeanTween.delayedCall(0.3f, AnimatePlay);

        m_isNewBest = true;

        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioResultsTick, 1.6f);
    }

    void EnableEarn()
    {
        AnimateEarn();
    }

    void AnimateEarn()
    {
        Debug.Log("====== SResultsPopup AnimateEarn m_nextCarPrice " + m_nextCarPrice + " m_randomEarn " + m_randomEarn);
        // When m_nextCarPrice is 9999999 or no earn index was chosen, the chain skips straight to
        // the banner or the play button after 0.05 s.
        if ( m_nextCarPrice == 9999999 || m_randomEarn < 0 )
        {

            if (m_isBestShowOnce && m_enableNewBest)
            {
                LeanTween.delayedCall(0.05f, EnableNewBest);
            }
            else
            {
                LeanTween.delayedCall(0.05f, AnimatePlay);
            }

            return;
        }

        Debug.Log ("====== SResultsPopup AnimateEarn m_randomEarn " + m_randomEarn);

        // The list is indexed directly, so m_listButtonsEarn needs at least three entries for the
        // values RandomizeValues produces.
        var earnObject = m_listButtonsEarn[m_randomEarn];
        earnObject.transform.localPosition = new Vector3(-2, -2.9f, 0);
        earnObject.SetActive(true);

        // The banner runs only if it is both armed and enabled; either path ends in AnimatePlay.
        if (m_isBestShowOnce && m_enableNewBest)
        {
            LeanTween.moveLocalX(earnObject, 4.5f, 0.3f).setOnComplete(EnableNewBest).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            LeanTween.moveLocalX(earnObject, 4.5f, 0.3f).setOnComplete(AnimatePlay).setEase(LeanTweenType.easeOutQuad);
        }

        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioResultsTick, 1.2f);
    }

    void EnableUpgrades()
    {
        // Random an upgrade

        var index = 0;

        // Activates only the button at m_randomUpgrade and hides the rest.
        foreach (var buttons in m_listButtonsUpgrades)
        {
            if (index != m_randomUpgrade)
            {
                buttons.SetActive(false);
            }
            else
            {
                buttons.SetActive(true);
            }

            index++;
        }
        
        // Replaces the m_objectUpgrades reference with the chosen button, whose slide-in
        // completion continues the chain into EnableEarn.
        m_objectUpgrades = m_listButtonsUpgrades[m_randomUpgrade];
        m_objectUpgrades.transform.localPosition = new Vector3(-2, 0, 0);
        LeanTween.moveLocalX(m_objectUpgrades, 4.5f, 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(EnableEarn);
    }

    void AnimatePlay()
    {
        m_objectPlay.SetActive(true);
        // The play button rises 2 units, from y -16.11 to -14.11, over 0.2 s; the results sound
        // gets 1.8 instead of 1.6 when the banner ran.
        m_objectPlay.transform.localPosition = new Vector3(0, -16.11f,0);
        LeanTween.moveLocalY(m_objectPlay, -14.11f, 0.2f).setEase(LeanTweenType.easeOutQuad);

        if ( !m_isNewBest )
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioResults, 1.6f);
        else
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioResults, 1.8f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ResetCharacter()
    {
        Character.Instance.Reset();
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns; each case
    /// acts only if the matching button flag was set.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("SResultsPopup OnApplicationPause pauseStatus " + pauseStatus);
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (pauseStatus)
        {
            if (m_isViewingAd == true)
            {
                //try again
                m_objectEarn.SetActive(true);
                m_labelEarn.UpdateLabel("THANK YOU FOR RATE US");
                m_listButtonsEarn[m_randomEarn].SetActive(false);
                m_isViewingAd = false;
            }
        }
        else
        {
            if (m_isRateUs == true)
            {
                //in app viewed compelte
                m_objectEarn.SetActive(true);
                m_labelEarn.UpdateLabel("THANK YOU FOR RATE US");
                m_listButtonsEarn[m_randomEarn].SetActive(false);

                OG.db.Game.isGiveRateUsBouns = true;
                Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);

                // Recomputes and shows the coins still needed only when the earlier result and the
                // price were non-negative, then sets the earn index to 0; otherwise it sets it to
                // 2.
                if (m_currencyCalculated >= 0 && m_nextCarPrice >= 0)
                {
                    m_currencyCalculated = m_nextCarPrice - OG.db.Game.Currency;
                    m_labelNewCar.UpdateLabel(m_currencyCalculated);

                    m_randomEarn = 0; // ad
                }
                else
                {
                    m_randomEarn = 2; // rates
                }

                // Cleared so a later resume does not grant the bonus again.
                m_isRateUs = false;
            }
        }
    }

    public override void OnButtonUp(OButton button)
    {
        // These are separate ifs, but each compares a distinct id, so at most one branch runs per
        // press.
        if (button.m_buttonId == "btn_play")
        {
            Singleton<OGameMgr>.Instance.HidePopup();
            // The character reset waits 0.6 s after the popup is hidden.
            LeanTween.delayedCall(0.6f, ResetCharacter);
            Character.Instance.EnableBG();
            OG.analyticsDb.playerAttributes.retries++;
            Singleton<OGAnalytics>.Instance.TagScreen("In Game");

        }

        // Runs only when the selected car can afford it; the price is added to coinsUsed before
        // UpgradeStat, so analytics records the price as it was at the press.
        if (button.m_buttonId == "btn_handling" && Character.Instance.m_listCars[OG.db.Game.CharacterChosen].CanAffordUpgrade(CAR_UPGRADE_TYPE.HANDLING))
        {
            var characterObject = Character.Instance.m_listCars[OG.db.Game.CharacterChosen];

            OG.analyticsDb.playerAttributes.coinsUsed += characterObject.GetHandlingPrice();
            characterObject.UpgradeStat(CAR_UPGRADE_TYPE.HANDLING);
            m_labelTurningLevel.UpdateLabel("LVL " + characterObject.handlingUp_Count + "/20");
            m_labelTurningPrice.UpdateLabel(characterObject.GetHandlingPrice());

            // Refreshes the shared currency label after the purchase.
            Character.Instance.m_labelCurrency.UpdateLabel(OG.db.Game.Currency+"");

            if (characterObject.handlingUp_Count >= 20)
            {
                m_labelTurningPrice.UpdateLabel("MAX");
            }

        }

        if (button.m_buttonId == "btn_break" && Character.Instance.m_listCars[OG.db.Game.CharacterChosen].CanAffordUpgrade(CAR_UPGRADE_TYPE.BREAK))
        {
            var characterObject = Character.Instance.m_listCars[OG.db.Game.CharacterChosen];
            OG.analyticsDb.playerAttributes.coinsUsed += characterObject.GetBreakPrice();
            characterObject.UpgradeStat(CAR_UPGRADE_TYPE.BREAK);
            m_labelBreakLevel.UpdateLabel("LVL " + characterObject.breakUp_Count + "/20");
            m_labelBreakPrice.UpdateLabel(characterObject.GetBreakPrice());

            Character.Instance.m_labelCurrency.UpdateLabel(OG.db.Game.Currency+"");

            if ( characterObject.breakUp_Count >= 20 )
            {
                m_labelBreakPrice.UpdateLabel("MAX");
            }

        }

        if (button.m_buttonId == "btn_speed" && Character.Instance.m_listCars[OG.db.Game.CharacterChosen].CanAffordUpgrade(CAR_UPGRADE_TYPE.SPEED))
        {
            var characterObject = Character.Instance.m_listCars[OG.db.Game.CharacterChosen];
            OG.analyticsDb.playerAttributes.coinsUsed += characterObject.GetAccelerationPrice();
            characterObject.UpgradeStat(CAR_UPGRADE_TYPE.SPEED);
            m_labelSpeedLevel.UpdateLabel("LVL " + characterObject.acceUp_Count + "/20");
            m_labelSpeedPrice.UpdateLabel(characterObject.GetAccelerationPrice());



            Character.Instance.m_labelCurrency.UpdateLabel(OG.db.Game.Currency+"");

            if (characterObject.acceUp_Count >= 20)
            {
                m_labelSpeedPrice.UpdateLabel("MAX");
            }
        }

        if (button.m_buttonId == "btn_gold")
        {
            // Sets coins to 100000 and saves immediately.
            OG.db.Game.Currency = 100000;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
        }

        if (button.m_buttonId == "btn_watch")
        {
            m_isViewingAd = true;
        }

        if (button.m_buttonId == "btn_save")
        {
            // Resets saved progress: the character list is rebuilt with 10 fresh entries, best
            // score, currency and chosen index go to 0, and everything is saved.
            OG.db.Game.Character.Clear();
            for (int ii = 0; ii < 10; ii++)
            {
                OG.db.Game.Character.Add(new GameDb.DCharacter());
            }
            OG.db.Game.BestScore = 0;
            OG.db.Game.Currency = 0;
            OG.db.Game.CharacterChosen = 0;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
        }

        if (button.m_buttonId == "btn_settings")
        {
            Singleton<OGameMgr>.Instance.ShowPopup("SAboutPopup");
        }

        if (button.m_buttonId == "btn_shop")
        {
            // SetState(99) is applied to the shop script before its popup is shown.
            m_scriptShopPopup.SetState(99);

            Singleton<OGAnalytics>.Instance.TagScreen("Character Shop");
            Singleton<OGameMgr>.Instance.ShowPopup("SShopPopup");
        }

        if (button.m_buttonId == "btn_share")
        {
            Debug.Log("===== Share");
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Result Shared");
            share();
        }

        if (button.m_buttonId == "btn_rateUs1" ||
            button.m_buttonId == "btn_rateUs2")
        {
            // Read by OnApplicationPause when the app returns from the store.
            m_isRateUs = true;
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Rated Us");
            // Removing before adding keeps exactly one subscription, however often a rate button
            // is pressed.
            Singleton<OGNativeAppStore>.Instance.onAppStoreCloseDelegate -= PerformStoreCloseProcess;
            Singleton<OGNativeAppStore>.Instance.onAppStoreCloseDelegate += PerformStoreCloseProcess;
            Singleton<OGNativeAppStore>.Instance.OpenDeviceAppStore("YOUR_IOS_APP_ID", "YOUR_ANDROID_BUNDLE_ID");
        }

    }


    private void share()
    {
        // Started by name, so renaming takeScreenshotAndShare breaks this call without a compile
        // error.
        StartCoroutine("takeScreenshotAndShare");
    }

    void PerformStoreCloseProcess()
    {
        Debug.Log("In OGNativeAppStoreSample.PerformStoreCloseProcess() called received");
    }

    IEnumerator takeScreenshotAndShare()
    {
        // Waiting for the end of the frame lets the current frame finish rendering before the
        // screenshot is taken.
        yield return new WaitForEndOfFrame();

        string msg = string.Format("What an awesome ride! I reached {0} miles in Speedy Car!", Character.m_currentScore);
        Singleton<OGNativeShare>.Instance.TakeScreenshotAndShare(msg, "http://r.yoz.io/wB.c.l");
    }

}
