/*
 * Loops a tutorial tap animation: the hand switches to its pressed sprite while a point marker
 * grows and then fades out. A second, short coroutine flips the hand back, so the press and the
 * marker effect overlap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialHand : MonoBehaviour {
	public Image hand;
	public Image point;

	Sprite hand1;
	Sprite hand2;

	float timeBetweenHand = 0.3f;
	float timePause = 2f;
	float timeScale = 0.15f;
	float timeAlpha = 0.25f;

	void Start () {
		hand1 = Resources.Load<Sprite>("Textures/Tutorial/hand_1");
		hand2 = Resources.Load<Sprite>("Textures/Tutorial/hand_2");

		StartCoroutine (StartAnimation ());
	}

	void OnDisable()
	{
		StopCoroutine (StartAnimation ());
	}

	IEnumerator StartAnimation()
	{
		while(true) {
			hand.sprite = hand1;
			yield return new WaitForSeconds (timeBetweenHand);

			hand.sprite = hand2;
			// Runs alongside this loop and restores hand1 0.3 s later, while the marker is fading.
			StartCoroutine (SetDefaultHandImage ());			
			// The scale and alpha are reset on every pass so each tween starts from the same
			// state.
			point.gameObject.transform.localScale = new Vector3 (1, 1, 0);
			point.color = Color.white;

			Tween.ScaleTo (point.gameObject, new Vector3 (1.5f, 1.5f, 0), timeScale, Tween.EaseType.CubeIn);
			yield return new WaitForSeconds (timeScale);			

			Tween.ImageColorTo (point.gameObject, new Color(1, 1, 1, 0), timeAlpha, Tween.EaseType.Linear);
			// Waits 2 - 0.15 - 0.25 = 1.6 s, and the fade runs inside this wait; with the 0.3 s
			// and 0.15 s waits, each cycle lasts 2.05 s.
			yield return new WaitForSeconds (timePause - timeScale - timeAlpha);
		}
	}

	IEnumerator SetDefaultHandImage()
	{
		yield return new WaitForSeconds (timeBetweenHand);
		hand.sprite = hand1;
	}
}
