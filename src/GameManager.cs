/*
 * Runs a tap-the-odd-one-out round: a square grid of SGridObject buttons shows one shared sprite,
 * one slot shows a different face, and the player must tap that slot before a countdown runs out.
 * Control goes Start, then StartGame's drop-in tween, then StartGameRoutine and Reset, which
 * builds the first grid through SetupShapes. Taps arrive through OnButtonUp and ChooseShape: a hit
 * calls Score and rebuilds the grid after half a second, while a miss calls Die. Update counts the
 * timer down only in IDLE, so the clock waits for the first correct tap. Die leads into the
 * CoinAnimate chain and then DieRoutine, which shows the results. m_eState, the time fields,
 * m_currentDifferentIndex, m_gridsize and m_currentCurrency are shared by all of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SShape
{
	public string name;
	public int price;
	public bool unlocked;
	public List<Sprite> m_listSprites;

	/// <summary>
	/// Index 0 is the sprite every cell shows; index 1 is read only when SetupShapes places no odd
	/// cell. An index outside the list throws.
	/// </summary>
	public Sprite GetShape(int index) {
		return m_listSprites[index];
	}
}

[System.Serializable]
public class SPattern
{
	public List<int> pattern;
}

[System.Serializable]
public class SGridSkin
{
}

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it holds whichever GameManager woke last.
	/// </summary>
	public static GameManager	Instance;

	public GAME_STATE m_eState;

	public List<int> m_listDifficulty;
	public List<SShape> m_listShapes;
	public List<SPattern> m_listPatterns;
	/// <summary>
	/// Button id "grid N" maps to element N-1 of this list, while m_currentDifferentIndex indexes
	/// it from 0.
	/// </summary>
	public List<SGridObject> m_listShapeButtons;
	public List<SGridSkin> m_listGridSkin;


	public OLabel m_labelScore;
	public OLabel m_labelTutorial;
	public OLabel m_labelTimer;
	public OLabel m_labelBest;
	public OLabel m_labelMessage;
	public OLabel m_labelCurrency;


	public GameObject m_objectLoseMessage;
	public GameObject m_objectTimer;

	public GameObject m_objectGameUI;
	public GameObject m_objectTopUI;
	public GameObject m_objectResultsUI;
	public GameObject m_objectRootTimer;
	public GameObject m_buttonHome;
	public GameObject m_buttonRetry;
	public GameObject m_buttonShop;
	public GameObject m_buttonCoin;
	public GameObject m_buttonInGameHome;
	public GameObject m_buttonInGameShop;

	public Color m_colorWrong;
	public Color m_colorTimerNormal;
	public Color m_colorTimerIncrease;
	public Color m_colorDying;

	public AudioClip m_audioBGM;
	public AudioClip m_audioCountDown;
	public AudioClip m_audioCountWrong;
	public AudioClip m_audioCoin;
	public AudioClip m_audioSpawn;
	public AudioClip m_audioOK;
	public AudioClip m_audioWin;
	public AudioClip m_audioAnimFinished;

	/// <summary>
	/// Played in turn, wrapping to the first clip after the last; m_listAudioDie is used the same
	/// way.
	/// </summary>
	public List<AudioClip> m_listAudioSpawn;
	private int m_currentAudioSpawn;

	public List<AudioClip> m_listAudioDie;
	private int m_currentAudioDie;


	public CSFXHandler m_sfxOK;

	public GameObject m_objectAnimate;
	public AudioClip m_audioAnimate;

	public bool m_isSuggest;

	private int m_currentScore;
	private int m_currentDifferentIndex;
	private int m_currentShapeIndex;
	private SShape m_currentShape;
	private int m_currentPatternIndex;
	private int m_currentCurrency;
	private int m_currentSuggestions;
	private bool m_didSuggest;
	private int m_currentGridIndex;
	private int m_currentGridColorIndex;

	/// <summary>
	/// Upper limit for the clock; each game starts with half of it, 5.25 seconds.
	/// </summary>
	private float DEFAULT_TIME = 10.5f;
	private float m_currentTime;
	private float m_maxTime;
	/// <summary>
	/// Holds the last whole second reached, so the once-per-second branch in Update fires one time
	/// as each second passes.
	/// </summary>
	private float m_currentTimeReference;

	/// <summary>
	/// X positions of the shop and home buttons, read in Reset; the button tweens slide away from
	/// these and back to them.
	/// </summary>
	private float m_currentHomePos;
	private float m_currentShopPos;

	/// <summary>
	/// Index of the next button in the coin chain; Die sets it to 0.
	/// </summary>
	private int m_currentCurrencyCounter;
	/// <summary>
	/// Grid side length: 2 at reset, one more every 5 points, up to 6.
	/// </summary>
	private int m_gridsize = 2;

	void Awake () {
		Instance = this;
	}
	
	/// <summary>
	/// Shapes priced at 0 or less are saved as unlocked, then every shape copies its unlocked flag
	/// from the saved Character entry at the same position. The Character array must be at least as
	/// long as m_listShapes.
	/// </summary>
	public void Start () {
		m_objectGameUI.SetActive(false);
		m_objectTopUI.SetActive(false);
		m_objectResultsUI.SetActive(false);


		m_eState = GAME_STATE.HOME;

		ResetObjects();

		int characterIndex = 0;
		foreach(SShape shape in m_listShapes) {
			if(shape.price <= 0) {
				OG.db.Game.Character[characterIndex].Unlocked = true;
			}
			shape.unlocked = OG.db.Game.Character[characterIndex].Unlocked;

			characterIndex++;
		}

	}
	
	
	public void StartGame() {
		m_labelCurrency.UpdateLabel("" + m_currentCurrency);

		m_objectAnimate.gameObject.transform.localPosition = new Vector3(0f, 2, 0f);
		// The animated object starts 2 units up and springs down over 0.5s, and only when it lands
		// does StartGameRoutine reset and build the grid.
		LeanTween.moveLocalY(m_objectAnimate.gameObject, 0f, 0.5f).setOnComplete(StartGameRoutine).setEase(LeanTweenType.easeSpring);


		m_objectGameUI.SetActive(true);
		m_objectTopUI.SetActive(true);
		m_objectResultsUI.SetActive(false);

		m_objectTimer.transform.localScale = new Vector3(0.4f, 0.8f, 0.8f);
		m_labelBest.UpdateLabel("BEST " + OG.db.Game.BestScore);

		m_labelBest.gameObject.SetActive(false);
		m_labelMessage.gameObject.SetActive(false);
		m_objectRootTimer.SetActive(true);

		m_isSuggest = false;


		Singleton<OAudioMgr>.Instance.PlaySFX(m_audioAnimate, false);
		
	}

	void StartGameRoutine() {
		Reset();
		m_eState = GAME_STATE.WAITING;
	}

	/// <summary>
	/// Runs only in IDLE, which ChooseShapeRoutine sets after a correct tap; WAITING and DIE leave
	/// the clock frozen.
	/// </summary>
	void Update () {

		if(m_eState != GAME_STATE.IDLE)
			return;

		if(m_currentTime > 0) {
			m_currentTime -= Time.deltaTime;

			m_labelTimer.UpdateLabel(m_currentTime.ToString("0"));
			// Bar width is 0.8 times the fraction left, e.g. 5.25 of 10.5 gives 0.4; below 0.01 it
			// snaps to 0.
			m_objectTimer.transform.localScale = new Vector3(0.8f * (m_currentTime / m_maxTime), 0.8f, 0.8f);

			if(0.8f * (m_currentTime / m_maxTime) < 0.01f) {
				m_objectTimer.transform.localScale = new Vector3(0f, 0.8f, 0.8f);
			}
			// With the reference starting at 6.25 and time at 5.2, the floor is 5, so the branch
			// fires and the reference becomes 5.
			if(m_currentTimeReference > Mathf.FloorToInt(m_currentTime)) {
				m_currentTimeReference = Mathf.FloorToInt(m_currentTime);

				Debug.Log("Count");
				
			}
			// Pulses the odd cell once time drops below a quarter of the maximum (2.625s). Reset
			// allows one hint per game, since m_currentSuggestions starts at 1.
			if(m_didSuggest == false && m_currentSuggestions > 0) {
				if(m_currentTime < m_maxTime/4) {
					m_didSuggest = true;
					m_currentSuggestions--;
					

					m_listShapeButtons[m_currentDifferentIndex].Pulsate();
				}
			}

			if(m_currentTime < m_maxTime/4) {
				m_objectTimer.GetComponent<SpriteRenderer>().color = m_colorDying;
			}
			
		} else {
			m_eState = GAME_STATE.DIE;

			Singleton<OAudioMgr>.Instance.PlaySFX(m_listAudioDie[0], false);
			m_labelMessage.gameObject.SetActive(true);
			m_labelMessage.UpdateLabel("TIME OUT!");
			
			foreach(SGridObject spriteobj in m_listShapeButtons) {
				spriteobj.gameObject.GetComponent<OSpriteButton>().DisableNoSprite(true);
			}
			
			LeanTween.delayedCall(1.5f, Die);
		}
	}

	public void ResetObjects() {
		foreach(SGridObject spriteobj in m_listShapeButtons) {
			spriteobj.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Starts a new game from score 0 with the grid at 2x2. It can be called from StartGameRoutine
	/// or from Retry.
	/// </summary>
	public void Reset() {

		m_currentScore = 0;
		m_currentAudioSpawn = 0;

		int shapeIndex = 0;
		// The loop keeps the last unlocked shape, so the first grid uses it and SetupShapes then
		// moves on from there. If no shape is unlocked, the previous index stays.
		foreach(SShape shape in m_listShapes) {
			if(shape.unlocked) {
				m_currentShapeIndex = shapeIndex;
			}
			shapeIndex++;
		}
		m_isSuggest = false;
		m_currentGridIndex = 9;
		m_currentGridColorIndex = 0;
		m_currentPatternIndex = 0;
		// Starts the clock at half the maximum, matching the 0.4 bar width set below. The
		// reference sits one second above so the first tick fires at once.
		m_currentTime = DEFAULT_TIME/2f;
		m_currentTimeReference = m_currentTime + 1;
		m_maxTime = DEFAULT_TIME;

		m_labelCurrency.UpdateLabel("" + m_currentCurrency);
		m_objectTopUI.SetActive(true);

		m_objectTimer.SetActive(true);
		m_objectTimer.transform.localScale = new Vector3(0.4f, 0.8f, 0.8f);
		m_currentSuggestions = 1;
		m_didSuggest = false;
		
		m_labelScore.UpdateLabel("" + m_currentScore);
		m_labelTimer.UpdateLabel("" + Mathf.FloorToInt(m_currentTime));
		m_labelTutorial.UpdateLabel("TAP THE SLEEPY KID");
		m_labelBest.UpdateLabel("BEST " + OG.db.Game.BestScore);

		m_labelMessage.UpdateLabel("WRONG SHAPE!");
		m_labelMessage.gameObject.SetActive(false);
		m_labelBest.gameObject.SetActive(false);

		m_objectLoseMessage.SetActive(false);

		m_objectTimer.GetComponent<SpriteRenderer>().color = m_colorTimerNormal;
		
		// Read here so that later slide tweens return the buttons to these positions.
		m_currentShopPos = m_buttonShop.transform.localPosition.x;
		m_currentHomePos = m_buttonHome.transform.localPosition.x;


		foreach(SGridObject spriteobj in m_listShapeButtons) {
			spriteobj.gameObject.GetComponent<OSpriteButton>().DisableNoSprite(false);
		}

		m_gridsize = 2;

		SetupShapes(m_gridsize);
		
		
		// WAITING keeps the clock still until the first correct tap.
		m_eState = GAME_STATE.WAITING;

		
	}

	/// <summary>
	/// Lays out gridsize² cells, chooses the odd cell and the shape for this round, and plays the
	/// next spawn sound. A size outside 2-6 keeps the defaults of spacing 3.5, scale 0.8 and no
	/// offset.
	/// </summary>
	public void SetupShapes(int gridsize) {
		m_objectTimer.SetActive(true);
		float xOffset = 0;
		float yOffset = 0;
		float posOffset = 3.5f;
		float posOffsetY = 3.5f;
		float baseScale = 0.8f;
		switch(gridsize) {
		case 2:
			
			posOffset = 6f;
			posOffsetY = 6f;
			baseScale = 1.2f;
			break;
		case 3:
			xOffset = -1f;
			yOffset = 1f;
			posOffset = 4f;
			posOffsetY = 4f;
			baseScale = 0.8f;
			break;
		case 4:
			xOffset = -1.5f;
			yOffset = 1.5f;
			posOffset = 3f;
			posOffsetY = 3f;
			baseScale = 0.6f;
			break;
		case 5:
			xOffset = -1.75f;
			yOffset = 1.8f;
			posOffset = 2.35f;
			posOffsetY = 2.35f;
			baseScale = 0.5f;
			break;
		case 6:
			
			xOffset = -2f;
			yOffset = 1.9f;
			posOffset = 2f;
			posOffsetY = 2f;

			baseScale = 0.4f;
			break;
		}


		m_didSuggest = false;


		m_labelTimer.UpdateLabel(m_currentTime.ToString("0"));
		// The shape is taken before the index moves on, so this round uses the current shape and
		// the next round uses the next unlocked one.
		m_currentShape = m_listShapes[m_currentShapeIndex % m_listShapes.Count];
		
		m_currentDifferentIndex = -1;


		int currentIndex = m_currentShapeIndex+1;
		// Searches forward from the slot after the current one, wrapping around, and stops at the
		// first unlocked shape; if none is found, the index does not change.
		for(int shapeCount = 0; shapeCount < m_listShapes.Count; shapeCount++) {
			Debug.LogError("Check : " + currentIndex);
			if(m_listShapes[(shapeCount + currentIndex) % m_listShapes.Count].unlocked) {
				m_currentShapeIndex = (shapeCount + currentIndex) % m_listShapes.Count;
				Debug.LogError("Unlocked : " + m_currentShapeIndex);
				
				break;
			}
		}
		Debug.LogError("Unlocked : " + m_currentShapeIndex);

		m_currentPatternIndex = Random.Range(0, m_listPatterns.Count);
		
		List<int> patternArray = m_listPatterns[m_currentPatternIndex].pattern;
		Debug.Log("Different : " + m_currentDifferentIndex + ", Pattern : " + m_currentPatternIndex + ", SCORE : " + m_currentScore);


		int shapeBaseIndex = 1;

		
		int findResult = -1;

		int normalIndex = -1;
		SGridObject normalObj = m_listShapeButtons[0];

		int patternIndex = 0;

		// Random.Range with ints excludes the upper bound, so the odd cell is in 0..gridsize²-1.
		m_currentDifferentIndex = Random.Range(0, gridsize * gridsize);

		foreach(SGridObject shapeObject in m_listShapeButtons) {
			shapeObject.Reset();
			// Slots past the grid hide their main sprite but still advance patternIndex, so the
			// grid positions stay aligned with the list order.
			if(patternIndex > gridsize * gridsize - 1) {
				shapeObject.main.gameObject.SetActive(false);
				patternIndex++;
				continue;
			}

			shapeObject.gameObject.GetComponent<OSpriteButton>().DisableNoSprite(false);
			
			// Column is i % gridsize and row is i / gridsize. For a 3x3 grid, slot 5 is column 2,
			// row 1: x = 4*2-1 = 7 and y = -4*1+1 = -3.
			shapeObject.transform.localPosition = new Vector3(posOffset * (patternIndex % gridsize) + xOffset, -posOffsetY * (patternIndex / gridsize) + yOffset, 0);

			shapeObject.SetScale(new Vector3(baseScale, baseScale, 1));
			shapeObject.Spawn();
			shapeObject.main.gameObject.SetActive(true);
			shapeObject.main.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
			shapeObject.main.sprite = m_currentShape.GetShape(0);
			
			if(m_currentDifferentIndex == patternIndex) {
				// The pointing hand appears only on the first grid of a game, while the score is
				// still 0.
				if(m_currentScore == 0) {
					shapeObject.m_objectHand.gameObject.SetActive(true);
				}

				shapeObject.ShowFace(1);

				findResult = patternIndex;
			} else {
				shapeObject.ShowFace(0);
			}


			normalIndex = patternIndex;
			normalObj = shapeObject;

			patternIndex++;
		}



		// If the odd slot was never reached, the last laid-out cell gets sprite 1 and becomes the
		// target.
		if(findResult == -1) {
			normalObj.main.sprite = m_currentShape.GetShape(shapeBaseIndex);
			normalObj.shadow.sprite = normalObj.main.sprite;
			
			m_currentDifferentIndex = normalIndex;
		}


		Singleton<OAudioMgr>.Instance.PlaySFX(m_listAudioSpawn[m_currentAudioSpawn], false);
		m_currentAudioSpawn++;
		if(m_currentAudioSpawn >= m_listAudioSpawn.Count) {
			m_currentAudioSpawn = 0;
		}
		
	}

	/// <summary>
	/// index is 1-based, taken from the "grid N" id. The clock bonus below is added for hits and
	/// misses alike, capped at m_maxTime.
	/// </summary>
	public void ChooseShape(int index) {
		Debug.Log("Choose Shape : " + index);

		if(index == m_currentDifferentIndex + 1) {
			Score();
			
			// Marks the tapped cell; the grid is rebuilt 0.5s later by ChooseShapeRoutine.
			m_listShapeButtons[index- 1].Score();
			StartCoroutine(ChooseShapeRoutine());
			m_sfxOK.PlaySFX();


			m_objectTimer.GetComponent<SpriteRenderer>().color = m_colorTimerIncrease;
			
		} else {
			Die();
			
			m_listShapeButtons[index- 1].gameObject.GetComponent<SpriteRenderer>().color = m_colorWrong;
			
			m_listShapeButtons[index- 1].WrongShape();
		}

		GameObject tweenObj = m_listShapeButtons[index - 1].gameObject;
		// Pops the cell to 1.2x and then eases it to 0.9x of that size; with scale 1.2 this goes
		// 1.44 and then 1.296.
		tweenObj.transform.localScale = tweenObj.transform.localScale*1.2f;
		LeanTween.scale(tweenObj.gameObject, tweenObj.transform.localScale*0.9f, 0.5f).setEase(LeanTweenType.easeOutElastic);

		// All cells ignore taps until SetupShapes or Reset turns them back on.
		foreach(SGridObject spriteobj in m_listShapeButtons) {
			spriteobj.gameObject.GetComponent<OSpriteButton>().DisableNoSprite(true);
		}

		switch(m_gridsize) {
		case 2:
			m_currentTime += 1.75f;
			break;
		case 3:
			m_currentTime += 1.75f;
			break;
		case 4:
			m_currentTime += 1.75f;
			break;
		case 5:
			m_currentTime += 1.75f;
			break;
		case 6:
			m_currentTime += 2f;
			break;
		}

		if(m_currentTime > m_maxTime) {
			m_currentTime = m_maxTime;
		}
		
		// At score 0 or 1, home and shop slide 2 units off-screen, and the top bar is hidden once
		// the home slide finishes.
		if(m_currentScore <= 1) {

			tweenObj = m_buttonHome;
			LeanTween.moveLocalX(tweenObj, m_currentHomePos-2, 0.2f).setEase(LeanTweenType.easeOutCubic).setOnComplete(ChooseShapeFinish);
			
			tweenObj = m_buttonShop;
			LeanTween.moveLocalX(tweenObj, m_currentShopPos+2, 0.2f).setEase(LeanTweenType.easeOutCubic);
		}
	}

	void ChooseShapeFinish() {
		m_objectTopUI.SetActive(false);
	}

	/// <summary>
	/// Shows the bonus color for 0.08s, then rebuilds the grid once 0.5s have passed since the tap.
	/// Only then does the clock run.
	/// </summary>
	IEnumerator ChooseShapeRoutine() {
		yield return new WaitForSeconds(0.08f);

		m_objectTimer.GetComponent<SpriteRenderer>().color = m_colorTimerNormal;

		yield return new WaitForSeconds(0.42f);

		SetupShapes(m_gridsize);
		
		
		m_eState = GAME_STATE.IDLE;
		
	}



	public void Score() {
		m_currentScore++;

		m_labelScore.UpdateLabel("" + m_currentScore);
		m_labelScore.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

		LeanTween.scale(m_labelScore.gameObject, new Vector3(0.15f, 0.15f, 0.15f), 0.2f);

		// At scores 5, 10, 15 and 20 the grid grows to 3, 4, 5 and 6; the new size takes effect at
		// the next SetupShapes.
		if(m_currentScore % 5 == 0) {
			if(m_gridsize < 6) {
				m_gridsize++;
				
			}
			
		}
	}

	/// <summary>
	/// Reached from a wrong tap or from a timeout. It pulses the correct cell, saves a new best
	/// score, and starts the coin chain 1.5s later.
	/// </summary>
	public void Die() {
		m_listShapeButtons[m_currentDifferentIndex].Die();

		if(m_currentScore > OG.db.Game.BestScore) {
			OG.db.Game.BestScore = m_currentScore;
			Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
			m_labelTutorial.UpdateLabel("NEW BEST");
		} else {
			m_labelTutorial.UpdateLabel("Die");
		}
		
		m_labelBest.UpdateLabel("BEST " + OG.db.Game.BestScore);
		
		m_labelMessage.gameObject.SetActive(false);

		foreach(SGridObject spriteobj in m_listShapeButtons) {
			spriteobj.gameObject.GetComponent<OSpriteButton>().DisableNoSprite(true);
		}

		Singleton<OAudioMgr>.Instance.PlaySFX(m_listAudioDie[m_currentAudioDie], false);
		m_currentAudioDie++;

		if(m_currentAudioDie >= m_listAudioDie.Count) {
			m_currentAudioDie = 0;
		}

		m_currentCurrencyCounter = 0;
		LeanTween.delayedCall(1.5f, CoinAnimateStart);


		m_eState = GAME_STATE.DIE;
	}

	void CoinAnimateStart() {
		m_objectRootTimer.SetActive(false);

		m_labelMessage.gameObject.SetActive(false);
		
		foreach(SGridObject spriteobj in m_listShapeButtons) {
			spriteobj.Reset();
		}
		CoinAnimate();
	}

	/// <summary>
	/// Each call turns one active cell into a coin and schedules the next call after 0.05 +
	/// counter/200 seconds, so the 4th cell waits 0.065s. The chain ends at the list end or at the
	/// first cell whose GameObject is inactive.
	/// </summary>
	void CoinAnimate() {
		if(m_currentCurrencyCounter == m_listShapeButtons.Count) {
			StartCoroutine(DieRoutine());
			Singleton<OAudioMgr>.Instance.PlaySFX(m_audioWin, false);

			
			foreach(SGridObject spriteobj in m_listShapeButtons) {
				if(spriteobj.gameObject.activeSelf) {
					spriteobj.ShowFace(4);
				}
			}
			return;
		}

		int arrayIndex = m_currentCurrencyCounter;

		SGridObject obj = m_listShapeButtons[arrayIndex];
		if(!obj.gameObject.activeSelf) {
			StartCoroutine(DieRoutine());
			Singleton<OAudioMgr>.Instance.PlaySFX(m_audioWin, false);
			
			
			foreach(SGridObject spriteobj in m_listShapeButtons) {
				if(spriteobj.gameObject.activeSelf) {
					spriteobj.ShowFace(4);
				}
			}
			return;
		}
		LeanTween.delayedCall(0.05f+m_currentCurrencyCounter/200f, CoinAnimate);

		m_currentCurrency++;

		m_labelCurrency.UpdateLabel("" + m_currentCurrency);

		obj.Currency();
		
		m_currentCurrencyCounter++;
		
		m_labelCurrency.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
		
		LeanTween.scale(m_labelCurrency.gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.2f);

		// Pitch rises with each coin: 1 + counter/30.
		Singleton<OAudioMgr>.Instance.PlaySFX(m_audioCoin, 1f+m_currentCurrencyCounter/30f);
	}

	/// <summary>
	/// Waits 0.2s, bumps the score label, and waits 1.5s before the cells shrink away. After 0.8s
	/// more, the results UI and buttons come in.
	/// </summary>
	IEnumerator DieRoutine() {

		yield return new WaitForSeconds(0.2f);

		m_labelScore.gameObject.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		LeanTween.scale(m_labelScore.gameObject, new Vector3(0.15f, 0.15f, 0.15f), 0.2f);

		yield return new WaitForSeconds(1.5f);

		foreach(SGridObject spriteobj in m_listShapeButtons) {
			if(spriteobj.gameObject.activeSelf) {
				spriteobj.CurrencyOut();
			}
		}

		yield return new WaitForSeconds(0.8f);

		m_objectTopUI.SetActive(true);
		m_objectResultsUI.SetActive(true);
		m_labelBest.gameObject.SetActive(true);
		
		
		GameObject tweenObj = m_buttonCoin;
		tweenObj.transform.localPosition += new Vector3(2, 0f, 0f);
		LeanTween.moveLocalX(tweenObj, tweenObj.transform.localPosition.x-2, 0.2f).setEase(LeanTweenType.easeOutCubic);
		
		ResultsButtonAnimateIn();

		int targetIndex = 0;
		int targetprice = 999999;
		// Finds the price of the first locked shape in list order. If none is locked, the price
		// stays 999999 and the shop popup does not open.
		foreach(SShape objshape in m_listShapes) {
			if(objshape.unlocked == false) {
				targetprice = objshape.price;
				break;
			}
			targetIndex++;
		}
		if(m_currentCurrency >= targetprice) {
			m_isSuggest = true;
			
			Singleton<OGameMgr>.Instance.ShowPopup("SShopPopup");
		}

		Singleton<OAudioMgr>.Instance.PlaySFX(m_audioAnimFinished, false);
	}

	/// <summary>
	/// Slides shop and home back to the positions saved in Reset and springs Retry from 0.4 to full
	/// size.
	/// </summary>
	public void ResultsButtonAnimateIn() {
		GameObject tweenObj = m_buttonShop;
		LeanTween.moveLocalX(tweenObj, m_currentShopPos, 0.2f).setEase(LeanTweenType.easeOutCubic);
		
		tweenObj = m_buttonHome;
		LeanTween.moveLocalX(tweenObj, m_currentHomePos, 0.2f).setEase(LeanTweenType.easeOutCubic);
		
		tweenObj = m_buttonRetry;
		tweenObj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		LeanTween.scale(tweenObj, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeSpring);
	}

	/// <summary>
	/// Slides shop and home 4 units off-screen, then opens the shop popup after 0.4s.
	/// </summary>
	void ResultsButtonAnimateOut() {
		GameObject tweenObj = m_buttonShop;
		LeanTween.moveLocalX(tweenObj, m_currentShopPos+4f, 0.2f).setEase(LeanTweenType.easeOutCubic);
		
		tweenObj = m_buttonHome;
		LeanTween.moveLocalX(tweenObj, m_currentHomePos-4f, 0.2f).setEase(LeanTweenType.easeOutCubic);
		
		tweenObj = m_buttonRetry;
		LeanTween.delayedCall(0.4f, ResultsButtonAnimateOutFinish);
	}

	void ResultsButtonAnimateOutFinish() {
		Singleton<OGameMgr>.Instance.ShowPopup("SShopPopup");
	}

	public void OnButtonUp (OButton button) {
		// Any id containing "grid" must have an integer as its second space-separated word, or
		// Split and Parse throw.
		if(button.m_buttonId.Contains("grid")) {
			Debug.Log("Grid : " + button.m_buttonId.Split(' ')[1]);
			ChooseShape(int.Parse(button.m_buttonId.Split(' ')[1]));
		} else if(button.m_buttonId == "btn_setting") {
			Singleton<OGameMgr>.Instance.ShowPopup("SHomePopup");
		} else if(button.m_buttonId == "btn_shop") {
			ResultsButtonAnimateOut();
		} else if(button.m_buttonId == "btn_retry") {
			// Retry clears the highlighted cell, brings the timer back and hides the results
			// before starting a new game.
			m_listShapeButtons[m_currentDifferentIndex].Reset();
			m_objectRootTimer.SetActive(true);
			m_objectResultsUI.SetActive(false);
			
			Reset();
		}
	}
}
