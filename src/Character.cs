/*
 * Runs the player car and its rounds. Each frame Update steers and pushes the Rigidbody2D or ramps
 * braking drag by m_eState, adds a point whenever distance from the start passes the score, and
 * reads the last touch or the mouse to pick a side or brake on release. Reset rebuilds a round
 * from saved data through ChooseCar, the game button calls Accelerate, and a collision calls Die,
 * which saves bests, records analytics and schedules the results popup. States run IDLE, then
 * ACCELERATE or STOP, then DIE; AD freezes Update while a full ad shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake stores this component in the static Instance, so if several exist in a scene the last one
/// to wake is the one Instance points to.
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>
    /// ChooseCar indexes this list with the saved CharacterChosen value, while the saved per-car
    /// records are looked up by each car's count field.
    /// </summary>
    public List<CCar> m_listCars;
    public CCar m_currentCarObject;

    public SpriteRenderer m_spriteRenderer;

    public OLabel m_labelScore;
    public OLabel m_labelBestScore;
    public OLabel m_labelCarBestScore;
    public OLabel m_labelCurrency;

    /// <summary>
    /// Round state; Update, Accelerate, Break and Die all branch on it, and AD makes Update return
    /// at once.
    /// </summary>
    public CGAME_STATE m_eState;

    public AudioClip m_audioAccelerate;
    public AudioClip m_audioDie;
    public AudioClip m_audioBreak;
    public AudioClip m_audioBreakShort;
    public AudioClip m_audioCarHorn;
    public AudioClip m_audioScore;
    public AudioClip m_audioCurrency;
    public AudioClip m_audioNearMiss;
    public AudioClip m_audioResults;
    public AudioClip m_audioStart;
    public AudioClip m_audioBest;

    public GameObject m_objectRootChar;
    public GameObject m_objectRetry;
    public GameObject m_objectBestIndicator;

    public GameObject m_objectBG;

    public Camera m_cameraGame;
    public CFollowCamera m_scriptFollowCamera;
    public CDimensionHandler m_scriptDimensionHandler;

    public CSFXHandler m_audioListDie;

    public GameObject m_objectRootCameraObject;
    public GameObject m_objectRootCameraTarget;
    public GameObject m_objectTitle;
    public GameObject m_objectBest;
    public GameObject m_objectTutorial;

    // tutorial button
    public GameObject m_objectBrake;
    public SpriteRenderer m_spriteRendererLeft;
    public SpriteRenderer m_spriteRendererRight;
    public SpriteRenderer m_spriteRendererAccee;

    public GameObject m_objectTitleName;
    public Vector3 m_vectorTitleNameDefault;
    public Vector3 m_vectorTitleNameUI;

    public ParticleSystem m_particleTireBot;
    public ParticleSystem m_particleTireTop;

    public GameObject m_objectCamera;

    public SpriteRenderer m_spriteLeft;
    public SpriteRenderer m_spriteRight;

    public Sprite m_spriteActive;
    public Sprite m_spriteInactive;

    public Color m_colorTutorial;

    public Color m_colorTutorialActive;
    public Color m_colorTutorialInactive;

    public OLabel m_objectNearMiss;

    public OLabel m_objectTopSpeed;
    public SHOP_TYPE m_eShopType;

    public SShopPopup m_scriptShopPopup;
    public SResultsPopup m_scriptResultsPopup;

    /// <summary>
    /// True from Reset until the first Accelerate, which uses it to tear down the tutorial hints
    /// only once per round.
    /// </summary>
    public bool m_isFirstAccelerate;

    public GameObject m_objectLeft;
    public GameObject m_objectRight;

    /// <summary>
    /// Side last touched; Update steers toward it while accelerating, and sideways velocity is
    /// zeroed whenever it flips.
    /// </summary>
    bool m_isLeft;

    /// <summary>
    /// Static, so the round's score is readable without the instance; Update also uses it as the
    /// distance threshold for the next point.
    /// </summary>
    public static int m_currentScore;

    // car tweakable
    float m_currentBreakValue;
    /// <summary>
    /// ChooseCar overwrites these four from the chosen car's stats; the literals only apply before
    /// the first Reset runs.
    /// </summary>
    float DEFAULT_BREAK_VALUE = 10;
    float m_currentSpeedValue;
    float DEFAULT_MAX_SPEED_VALUE = 8.0f;
    float DEFAULT_ACCELERATION_VALUE = 100;
    float DEFAULT_HANDLING_VALUE = 20f;

    public static Character Instance = null; // Instance of Character Class	

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        Instance = this; // Set up this class as Singleton
    }

    void Start()
    {
        // Starts a horn loop that reschedules itself every 5 to 10 seconds.
        CarHorn();
        // The first round is set up one second later, while EnableBG shows the title background
        // right away.
        LeanTween.delayedCall(1f, ResetCharacter);
        Instance.EnableBG();
    }

    void ResetCharacter()
    {
        Reset();
    }

	void Update()
	{
        // While a full-screen ad is up nothing moves or reads input; ResetState is the only method
        // here that moves the state back to IDLE.
        if (m_eState == CGAME_STATE.AD)
        {
            return;
        }

        // engine pitch follows speed
        float pitch = 1;

        switch (m_eState) {
            case CGAME_STATE.ACCELERATE:
                // Steering keeps the car between local x = -1.5 and x = 0: past an edge sideways
                // velocity is zeroed, otherwise a force of handling times deltaTime pushes toward
                // the held side.
                if (m_isLeft)
                {
                    if (transform.localPosition.x < -1.5f)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector3(0, GetComponent<Rigidbody2D>().velocity.y, 0);
                    }
                    else
                    {
                        GetComponent<Rigidbody2D>().AddForce(new Vector3(-DEFAULT_HANDLING_VALUE * Time.deltaTime, 0, 0));
                    }
                }
                else
                {
                    if (transform.localPosition.x > 0)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector3(0, GetComponent<Rigidbody2D>().velocity.y, 0);
                    }
                    else
                    {
                        GetComponent<Rigidbody2D>().AddForce(new Vector3(DEFAULT_HANDLING_VALUE * Time.deltaTime, 0, 0));
                    }
                }

                // Forward force is added only while y velocity is below the car's max speed.
                if (GetComponent<Rigidbody2D>().velocity.y < DEFAULT_MAX_SPEED_VALUE)
                {
                    GetComponent<Rigidbody2D>().AddForce(new Vector3(0, DEFAULT_ACCELERATION_VALUE * Time.deltaTime, 0));
                }

                // Accelerating resets the braking ramp and clears drag, so the next brake starts
                // from zero drag.
                m_currentBreakValue = 0;
                GetComponent<Rigidbody2D>().drag = 0;

                // Pitch grows with speed: a magnitude of 8 gives pitch 2, and at rest it is
                // clamped to 1; STOP uses the same formula so the sound winds down while braking.
                pitch = 1 + GetComponent<Rigidbody2D>().velocity.magnitude / 8;
                if (pitch <= 1) { pitch = 1; }
                Singleton<OAudioMgr>.Instance.SetSFXPitch(0, pitch);
                break;
            case CGAME_STATE.STOP:
                pitch = 1 + GetComponent<Rigidbody2D>().velocity.magnitude / 8;
                if (pitch <= 1) { pitch = 1; }
                Singleton<OAudioMgr>.Instance.SetSFXPitch(0, pitch);
                // Braking works through linear drag that grows by DEFAULT_BREAK_VALUE per second
                // until it reaches 100; with a value of 10 that takes about ten seconds of
                // braking.
                GetComponent<Rigidbody2D>().drag = m_currentBreakValue;
                if (m_currentBreakValue < 100) { m_currentBreakValue += DEFAULT_BREAK_VALUE * Time.deltaTime; }
                break;
        }

        // Score is distance from the start point in whole units: each frame the distance exceeds
        // the score, it rises by only one, so a large jump in distance is counted over several
        // frames.
        if (m_eState != CGAME_STATE.DIE && Vector3.Distance(transform.position, m_objectRootChar.transform.position) > m_currentScore)
        {
            Score();
        }

        // No touch means released: braking starts once, and the STOP state keeps it from
        // repeating; Break itself ignores IDLE and DIE, so nothing happens before the first
        // Accelerate.
        if (Singleton<OInputMgr>.Instance.getTouchCount() - 1 < 0)
        {
            if (m_eState != CGAME_STATE.STOP)
            {
                Break();
            }
            return;
        }

        if (m_eState == CGAME_STATE.AD)
        {
            return;
        }

        // --------------------------------------------------------------
        // cache touch count
        int touchCount = Singleton<OInputMgr>.Instance.getTouchCount() - 1;

        // Only the last touch is read, and in the editor the mouse stands in for it. Lifting a
        // finger brakes only when it was the only touch, so releasing one of two fingers keeps
        // driving.
        if ((Application.isEditor == false && Input.GetTouch(touchCount).phase == TouchPhase.Ended) || (Application.isEditor == true && Input.GetMouseButtonUp(0)))
        {
            if (Singleton<OInputMgr>.Instance.getTouchCount() <= 1)
            {
                Break();
            }
        }
        else if ((Application.isEditor == false && Input.GetTouch(touchCount).phase != TouchPhase.Canceled) || (Application.isEditor == true && Input.GetMouseButton(0))
            || (Application.isEditor == false && Input.GetTouch(touchCount).phase == TouchPhase.Began) || (Application.isEditor == true && Input.GetMouseButtonDown(0)))
        {
            // The sign of the touch x from OInputMgr picks the side, with negative meaning left;
            // switching sides zeroes sideways velocity so the car turns without carrying drift
            // from the other direction.
            if (Singleton<OInputMgr>.Instance.getTouchPos(touchCount).x < 0)
            {
                if (m_isLeft == false)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector3(0, GetComponent<Rigidbody2D>().velocity.y, 0);
                }
                m_isLeft = true;
            }
            else
            {
                if (m_isLeft == true)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector3(0, GetComponent<Rigidbody2D>().velocity.y, 0);
                }
                m_isLeft = false;
            }
        }
	}

    /// <summary>
    /// Called once per unit of distance from Update. The best-score sounds apply only once the
    /// saved best is above 30: matching it plays m_audioBest, passing it plays the score sound with
    /// an extra 1.1f argument.
    /// </summary>
    public void Score()
    {
        m_currentScore++;
        m_labelScore.UpdateLabel("" + m_currentScore + "m");
        m_labelScore.gameObject.SetActive(true);

        if (OG.db.Game.BestScore > 30 && m_currentScore == OG.db.Game.BestScore) 
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioBest);
        }

        if (OG.db.Game.BestScore > 30 && m_currentScore > OG.db.Game.BestScore)
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioScore, 1.1f);
        }
        else
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioScore);
        }
    }

    /// <summary>
    /// Adds to both the saved total and this round's tally; Die folds the round tally into
    /// analytics and then zeroes it.
    /// </summary>
    public void AddCurrency(int count)
    {
        OG.db.Game.Currency += count;
        OG.db.ThisRoundCurrency += count;
        m_labelCurrency.UpdateLabel(OG.db.Game.Currency + "");
        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioCurrency);
    }

    /// <summary>
    /// Starts a fresh round. Free cars (price 0 or less) are unlocked, every car refreshes its
    /// values, the car returns to the start point with the camera at z -50, and level objects and
    /// the level are reset. The saved car is then reloaded through ChooseCar. The round ends in
    /// IDLE, so releasing cannot brake until Accelerate runs.
    /// </summary>
    public void Reset()
    {
        int index = 0;
        foreach (CCar objCar in m_listCars)
        {
            if (objCar.price <= 0)
            {
                objCar.unlocked = true;
                objCar.UnlockChar();
            }

            objCar.UpdateValues();
            index++;
        }

        m_particleTireBot.GetComponent<Renderer>().sortingOrder = -1;
        m_particleTireTop.GetComponent<Renderer>().sortingOrder = -1;

        m_isFirstAccelerate = true;

	    transform.position = m_objectRootChar.transform.position;
        m_objectCamera.transform.position = new Vector3(transform.position.x, transform.position.y, -50);

        Singleton<OObjectMgr>.Instance.ResetAll();
        CLevelManager.Instance.Reset();

        m_labelScore.gameObject.SetActive(false);
        m_objectNearMiss.gameObject.SetActive(false);
        m_objectTopSpeed.gameObject.SetActive(false);

        ChooseCar(OG.db.Game.CharacterChosen);

        m_objectRetry.SetActive(false);
        m_objectTitle.SetActive(true);
        m_objectBest.SetActive(false);
        m_objectTutorial.SetActive(true);

        m_labelCarBestScore.gameObject.SetActive(false);

        m_spriteRendererLeft.color = new Color(1, 1, 1, 1);
        m_spriteRendererRight.color = new Color(1, 1, 1, 1);
        m_spriteRendererLeft.GetComponent<FJHorizontaler>().enabled = true;
        m_spriteRendererRight.GetComponent<FJHorizontaler>().enabled = true;

        m_currentBreakValue = 0;

        m_currentScore = 0;

        m_isLeft = false;

        // update labels
        m_labelScore.UpdateLabel("0m");
        m_labelBestScore.UpdateLabel("BEST " + OG.db.Game.BestScore);
        m_labelCarBestScore.UpdateLabel("CAR BEST " + OG.db.Game.Character[m_currentCarObject.count].best);

        // A best under 20 sends the best marker far off screen; otherwise it sits at the best
        // distance above the start, so a best of 50 puts it at start y + 49.5.
        if (OG.db.Game.BestScore < 20)
        {
            m_objectBestIndicator.transform.localPosition = m_objectRootChar.transform.localPosition - new Vector3(999, -990, 0);
        }
        else
        {
            m_objectBestIndicator.transform.localPosition = new Vector3(0.26f, m_objectRootChar.transform.localPosition.y + OG.db.Game.BestScore - 0.5f, m_objectRootChar.transform.localPosition.z);
        }
        
        m_labelCurrency.UpdateLabel(OG.db.Game.Currency + "");

        // Undoes Die, which made the body kinematic and disabled the follow camera.
        GetComponent<Rigidbody2D>().isKinematic = false;
        m_scriptFollowCamera.enabled = true;
        m_scriptDimensionHandler.collidedObject = null;

        Singleton<OAudioMgr>.Instance.PlayBGM(m_audioAccelerate, true);

        m_eState = CGAME_STATE.IDLE;
        m_eShopType = SHOP_TYPE.NORMAL;

        // Tire particles are cleared after a short delay, once the car is back at the start;
        // RemoveBG then fades the title background out.
        LeanTween.delayedCall(0.1f, ClearParticles);
        LeanTween.delayedCall(0.4f, RemoveBG);
    }

    /// <summary>
    /// Sets the title-screen look: the title moves and tilts to its UI position on layer 5 and the
    /// background fades in; RemoveBG reverses each of these steps.
    /// </summary>
    public void EnableBG()
    {
        m_objectTitleName.transform.localPosition = m_vectorTitleNameUI;
        m_objectTitleName.transform.localEulerAngles = new Vector3(0, 0, -60);
        m_objectTitleName.GetComponent<FJBlinker>().enabled = false;
        m_objectTitleName.layer = 5;
        LeanTween.alpha(m_objectBG, 1, 0.4f).setEase(LeanTweenType.easeOutQuad);
        Singleton<OAudioMgr>.Instance.Stop(m_audioAccelerate);
        Singleton<OAudioMgr>.Instance.PlaySFXHack(m_audioStart);
    }

    void RemoveBG()
    {
        m_objectTitleName.transform.localPosition = m_vectorTitleNameDefault;
        m_objectTitleName.transform.localEulerAngles = Vector3.zero;
        m_objectTitleName.GetComponent<FJBlinker>().enabled = true;
        m_objectTitleName.layer = 0;
        ShowCrossSell();
        LeanTween.alpha(m_objectBG, 0, 0.2f).setEase(LeanTweenType.easeOutQuad);
    }

    /// <summary>
    /// When the cross-sell service shows a full ad, which happens only once its interval has
    /// passed, the banner is hidden and the state becomes AD so Update freezes; otherwise the
    /// banner is shown.
    /// </summary>
    void ShowCrossSell()
    {
        if (Singleton<OGCrossSell>.Instance.ShowFullAdIfLongerThan(OGConstant.CrossSellFullAdIntervalInSecs))
        {
            Singleton<OGMmediaAd>.Instance.HideBannerAd();
            Singleton<OGCrossSell>.Instance.onFullAdClosedDelegate = ResetState;
            Singleton<OGCrossSell>.Instance.onFullAdClickedDelegate = ResetState;

            m_eState = CGAME_STATE.AD;
        }
        else
        {
            Singleton<OGMmediaAd>.Instance.ShowBannerAd();
        }
    }

    void ClearParticles()
    {
        m_particleTireBot.Clear();
        m_particleTireTop.Clear();
    }

    /// <summary>
    /// Shows only the sprite of the car at the saved CharacterChosen, which also becomes
    /// m_currentCarObject, then saves index as the choice. Each driving value is the default plus
    /// upgrades times step: a brake default of 10 with 2 upgrades of 3 gives 16. Upgrade counts
    /// come from the saved record keyed by the current car's count.
    /// </summary>
    public void ChooseCar(int index)
    {
        CCar obj = m_listCars[index];

        int i = 0;
        foreach (CCar objCar in m_listCars)
        {
            if (i != OG.db.Game.CharacterChosen)
            {
                objCar.sprite.gameObject.SetActive(false);
            }
            else
            {
                objCar.sprite.gameObject.SetActive(true);
                m_currentCarObject = objCar;
            }
            i++;
        }

        OG.db.Game.CharacterChosen = index;
        Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);

        // Reset plays this clip as looping BGM.
        m_audioAccelerate = obj.engineAudio;
        obj.breakUp_Count = OG.db.Game.Character[m_currentCarObject.count].UpgradeBreak;
        obj.handlingUp_Count = OG.db.Game.Character[m_currentCarObject.count].UpgradeHandling;
        obj.acceUp_Count = OG.db.Game.Character[m_currentCarObject.count].UpgradeAcceleration;
        DEFAULT_BREAK_VALUE = obj.breakDefault_Value + obj.breakUp_Count * obj.breakUp_Magnitude;
        DEFAULT_MAX_SPEED_VALUE = obj.maxSpeedDefault_Value + obj.maxSpdUp_Count * obj.maxSpdUp_Magnitude;
        DEFAULT_ACCELERATION_VALUE = obj.acceDefault_Value + obj.acceUp_Count * obj.acceUp_Magnitude;
        DEFAULT_HANDLING_VALUE = obj.handlingDefault_Value + obj.handlingUp_Count * obj.handlingUp_Magnitude;
    }

    /// <summary>
    /// Called from the game button and ignored once dead or during an ad; tire smoke stops while
    /// driving.
    /// </summary>
    public void Accelerate()
    {
        if (m_eState == CGAME_STATE.DIE) { return; }
        if (m_eState == CGAME_STATE.AD) { return; }

        m_eState = CGAME_STATE.ACCELERATE;

        m_particleTireBot.emissionRate = 0;
        m_particleTireTop.emissionRate = 0;

        // The first press of a round ends the tutorial hints: the side arrows stop sliding and
        // blinking and drop to half alpha, and the title and brake hint are hidden.
        if (m_isFirstAccelerate)
        {
            LeanTween.cancel(m_spriteRendererLeft.gameObject);
            LeanTween.cancel(m_spriteRendererRight.gameObject);
            m_spriteRendererLeft.GetComponent<FJHorizontaler>().enabled = false;
            m_spriteRendererRight.GetComponent<FJHorizontaler>().enabled = false;
            m_isFirstAccelerate = false;
            m_objectBrake.SetActive(false);
            m_objectTitle.SetActive(false);
            m_spriteRendererLeft.color = new Color(1, 1, 1, 0.5f);
            m_spriteRendererRight.color = new Color(1, 1, 1, 0.5f);
            m_spriteRendererLeft.GetComponent<FJBlinker>().enabled = false;
            m_spriteRendererRight.GetComponent<FJBlinker>().enabled = false;
        }
    }

    /// <summary>
    /// Ignored in IDLE and DIE. Sideways velocity is zeroed before the speed check, and the long
    /// skid sound plays only above forward speed 5.
    /// </summary>
    public void Break()
    {        
        if (m_eState == CGAME_STATE.DIE || m_eState == CGAME_STATE.IDLE) { return; }

        m_particleTireBot.emissionRate = 20;
        m_particleTireTop.emissionRate = 20;
        m_objectBrake.SetActive(true);

        GetComponent<Rigidbody2D>().velocity = new Vector3(0, GetComponent<Rigidbody2D>().velocity.y, 0);

        if (GetComponent<Rigidbody2D>().velocity.y > 5)
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioBreak);
        }
        else
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioBreakShort);
        }

        m_eState = CGAME_STATE.STOP;
    }

    void ParticleOff()
    {
    }

    /// <summary>
    /// Guarded so that a second collision in the same crash does nothing. Order matters: the new
    /// best is compared with the saved value before it is overwritten, and the round's coins go
    /// into analytics before ThisRoundCurrency is zeroed.
    /// </summary>
    public void Die()
    {
        if (m_eState == CGAME_STATE.DIE) { return; }

        GetComponent<Rigidbody2D>().isKinematic = true;

        Singleton<OAudioMgr>.Instance.Stop(m_audioAccelerate);
        Bump();

        // The overall best and the per-car best are checked separately, so a round can set one
        // without the other.
        if (m_currentScore > OG.db.Game.BestScore)
        {
            OG.analyticsDb.playerAttributes.highscore = m_currentScore;
            OG.analyticsDb.gameAttributes.lastScore = m_currentScore;
            OG.analyticsDb.gameAttributes.lastIsNewHighscore = true;
            Singleton<OGAnalytics>.Instance.TagEventOnlyOnce("Highscore Reached", Convert.ToString(OG.analyticsDb.playerAttributes.highscoreIntervaled));

            OG.db.Game.BestScore = m_currentScore;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
            m_labelBestScore.UpdateLabel("BEST : " + m_currentScore);
            m_scriptResultsPopup.m_enableNewBest = true;
        }
        else
        {
            m_scriptResultsPopup.m_enableNewBest = false;
        }

        if (m_currentScore > OG.db.Game.Character[m_currentCarObject.count].best)
        {
            OG.db.Game.Character[m_currentCarObject.count].best = m_currentScore;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
            m_labelCarBestScore.UpdateLabel("CAR BEST " + OG.db.Game.Character[m_currentCarObject.count].best);
        }

        OG.analyticsDb.gameAttributes.lastScore = m_currentScore;

        OG.analyticsDb.playerAttributes.coinsEarned += OG.db.ThisRoundCurrency;
        OG.analyticsDb.gameAttributes.lastCoinEarned = OG.db.ThisRoundCurrency;
        OG.analyticsDb.gameAttributes.lastCharacterUsed = OG.db.Game.CharacterChosen;

        Singleton<OGAnalytics>.Instance.TagEvent("Game Ended");
        OG.db.ThisRoundCurrency = 0;

        Singleton<OCameraMgr>.Instance.CameraShake(0.1f, 0.1f, m_cameraGame);

        m_scriptFollowCamera.enabled = false;

        m_objectTutorial.SetActive(false);
        m_objectLeft.transform.localPosition = new Vector3(0.5f, 1.3f, 0);
        m_objectRight.transform.localPosition = new Vector3(0.5f, 1.3f, 0);

        // Results come in two steps: the die sound list plays after 0.5 s and the results popup
        // opens after 1.5 s.
        LeanTween.delayedCall(0.5f, OhNoRoutine);
        LeanTween.delayedCall(1.5f, DieRoutine);

        // Finds the cheapest locked car's price for the results popup; if every car is unlocked it
        // stays 9999999.
        int minPrice = 9999999;
        int count = 0;

        foreach (CCar objCar in m_listCars)
        {
            if (objCar.price < minPrice && objCar.unlocked == false)
            {
                Debug.Log("======Character objCar.price " + objCar.price);
                minPrice = objCar.price;
            }

            count++;
        }

        Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);

        m_scriptResultsPopup.m_nextCarPrice = minPrice;

        m_eState = CGAME_STATE.DIE;
    }

    /// <summary>
    /// Returns to IDLE from any state, including AD and DIE.
    /// </summary>
    public void ResetState()
    {
        m_eState = CGAME_STATE.IDLE;
    }

    void OhNoRoutine()
    {
        m_audioListDie.PlaySFX();
    }

    /// <summary>
    /// Randomizes the results popup values, plays the results sound, opens the popup by name and
    /// then shows the best labels.
    /// </summary>
    void DieRoutine()
    {
        m_scriptResultsPopup.RandomizeValues();
        int minPrice = 9999999;
        int containing = 99;
        int count = 0;

        foreach (CCar objCar in m_listCars)
        {
            if (objCar.price < minPrice && objCar.unlocked == false)
            {
                minPrice = objCar.price;
                containing = count;
            }

            count++;
        }
        
        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioResults);
        Singleton<OGameMgr>.Instance.ShowPopup("SResultsPopup");

        m_objectBest.SetActive(true);
        m_labelCarBestScore.gameObject.SetActive(true);
    }

    public void Bump()
    {
        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioDie);
    }

    /// <summary>
    /// Reschedules itself after a random 5 to 10 seconds, so once Start calls it the loop keeps
    /// running.
    /// </summary>
    void CarHorn()
    {
        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioCarHorn);
        LeanTween.delayedCall(UnityEngine.Random.Range(5f, 10f), CarHorn);
    }

    public void OnButtonDown(OButton button)
    {
        if(button.m_buttonId == "btn_game")
        {
            Accelerate();
        }
    }

    /// <summary>
    /// Pays only while moving forward at speed 1 or more. Cancelling running tweens first lets
    /// back-to-back near misses restart the float-up and fade from full opacity at the same spot.
    /// </summary>
    public void NearMiss()
    {
        if (GetComponent<Rigidbody2D>().velocity.y < 1) { return; }
        LeanTween.cancel(m_objectNearMiss.gameObject);
        AddCurrency(2);
        Singleton<OAudioMgr>.Instance.PlaySFX(m_audioNearMiss);
        m_objectNearMiss.gameObject.SetActive(true);
        m_objectNearMiss.GetComponent<TextMesh>().color = new Color(1, 1, 1, 1);
        m_objectNearMiss.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
        m_objectNearMiss.transform.localPosition = new Vector3(-2.07f, 0, 0);
        LeanTween.moveLocalY(m_objectNearMiss.gameObject, 2, 1);
        LeanTween.alpha(m_objectNearMiss.gameObject, 0, 1);
    }
    
    public void OnButtonUp(OButton button)
    {
    }

    /// <summary>
    /// The Obstacle tag also ends the other car through its CLevelIntersectionCar, while
    /// ObstacleDie ends only the player.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Obstacle")
        {
            coll.gameObject.GetComponent<CLevelIntersectionCar>().Die();
            Die();
        }

        if (coll.gameObject.tag == "ObstacleDie")
        {
            Die();
        }
    }
}
