/*
 * One tappable grid cell with main and shadow sprites, check and wrong labels, a pointing-hand
 * hint and a list of faces, of which ShowFace leaves at most one active. GameManager uses face 0
 * for normal, 1 for the odd cell, 2 for scored and coin, 3 for wrong and 4 for the end screen.
 * SetScale must run before Spawn, Reset, Currency or Pulsate, because they all tween toward
 * m_currentScale. Pulsate and PulsateRestart call each other in an endless loop until
 * LeanTween.cancel in Spawn or Reset stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SGridObject : MonoBehaviour {

	public SpriteRenderer main;

	public SpriteRenderer shadow;

	public OLabel check;
	public OLabel wrong;

	public GameObject m_objectHand;

	public List<GameObject> m_listFaces;

	private float m_currentAlpha;



	private Vector3 m_currentScale;

	private bool m_isSpawning;
	private bool m_mustPulsate;


	void Start() {
		check.gameObject.SetActive(false);
		wrong.gameObject.SetActive(false);
	}

	void Update() {
	}
	
	/// <summary>
	/// An index outside the list hides every face.
	/// </summary>
	public void ShowFace(int index) {
		int faceIndex = 0;
		foreach(GameObject face in m_listFaces) {
			if(index == faceIndex) {
				face.SetActive(true);
			} else {
				face.SetActive(false);
			}


			faceIndex++;
		}
	}

	/// <summary>
	/// Cancels running tweens so an old pulse cannot fight the grow-in, then grows the cell from a
	/// quarter size to full over 0.5-0.8s.
	/// </summary>
	public void Spawn() {
		gameObject.GetComponent<SpriteRenderer>().enabled = true;

		LeanTween.cancel(gameObject);
		transform.localScale = new Vector3(m_currentScale.x/4f, m_currentScale.y/4f, 1f);
		LeanTween.scale(transform.gameObject, new Vector3(m_currentScale.x, m_currentScale.y, 1f), Random.Range(0.5f, 0.8f)).setEase(LeanTweenType.easeOutElastic);

		m_isSpawning = false;
		
		m_objectHand.gameObject.SetActive(false);
	}

	IEnumerator SpawnRoutine() {
		yield return new WaitForSeconds(Random.Range(0f,0.2f));
		gameObject.GetComponent<SpriteRenderer>().enabled = true;

		LeanTween.cancel(gameObject);
		transform.localScale = new Vector3(m_currentScale.x/4f, m_currentScale.y/4f, 1f);
		LeanTween.scale(transform.gameObject, new Vector3(m_currentScale.x, m_currentScale.y, 1f), 0.5f).setEase(LeanTweenType.easeOutElastic);
		


		m_isSpawning = false;

		m_objectHand.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs a pulse that was requested while the cell was spawning.
	/// </summary>
	void SpawnFinish() {
		m_isSpawning = false;

		if(m_mustPulsate) {
			m_mustPulsate = false;
			transform.localScale = new Vector3(m_currentScale.x, m_currentScale.y, 1f);
			Pulsate();
		}
	}

	public void Score() {
		check.gameObject.SetActive(true);
		m_objectHand.gameObject.SetActive(false);
		ShowFace(2);
	}

	/// <summary>
	/// Shows the happy face and grows the cell again from a quarter size as its coin is counted.
	/// </summary>
	public void Currency() {
		ShowFace(2);
		transform.localScale = new Vector3(m_currentScale.x/4f, m_currentScale.y/4f, 1f);
		LeanTween.scale(transform.gameObject, new Vector3(m_currentScale.x, m_currentScale.y, 1f), Random.Range(0.5f, 0.8f)).setEase(LeanTweenType.easeOutElastic);
	}

	public void CurrencyOut() {
		LeanTween.scale(transform.gameObject, Vector3.zero, Random.Range(0.6f, 0.8f)).setEase(LeanTweenType.easeInElastic);
	}

	public void Die() {

		Pulsate();
	}

	public void WrongShape() { 
		
		wrong.gameObject.SetActive(true);
		ShowFace(3);
	}


	/// <summary>
	/// The request is stored first, so a pulse asked for during spawning is replayed by
	/// SpawnFinish.
	/// </summary>
	public void Pulsate() {
		m_mustPulsate = true;
		if(m_isSpawning) {
			return;
		}
		LeanTween.scale(gameObject, m_currentScale * 1.2f, 0.3f).setOnComplete(PulsateRestart).setEase(LeanTweenType.easeOutCubic);
	}
	
	private void PulsateRestart() {
		LeanTween.scale(gameObject, m_currentScale, 0.3f).setOnComplete(Pulsate).setEase(LeanTweenType.easeInCubic);
	}

	private void DieRestart() {
		LeanTween.alpha(gameObject, 1f, 0.2f).setOnComplete(Die);
	}

	public void SetScale(Vector3 scale) {
		m_currentScale = scale;
	}
	
	/// <summary>
	/// Stops all tweens, which also ends a pulse loop, and restores full scale, white color and
	/// hidden labels.
	/// </summary>
	public void Reset() {
		LeanTween.cancel(gameObject);

		LeanTween.alpha(gameObject, 1f, 0.01f);
		transform.localScale = new Vector3(m_currentScale.x, m_currentScale.y, 1f);
		main.color = Color.white;
		m_objectHand.gameObject.SetActive(false);

		check.gameObject.SetActive(false);
		wrong.gameObject.SetActive(false);

		m_isSpawning = false;
		m_mustPulsate = false;
	}
 }
