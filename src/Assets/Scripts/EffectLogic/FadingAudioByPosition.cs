/*
 * Fades an attached AudioSource in from silence when the object starts, then fades it out as the
 * object moves down its z axis toward GameConstants.Game.UnityScreenMin. Start launches the
 * fade-in, and FixedUpdate keeps checking the position and starts the fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadingAudioByPosition : MonoBehaviour {

	public float appearingTime = 4f;
	public float fadingTime = 4f;
	public float fadeLen = 2.5f;

	protected AudioSource _audioSource;

	protected Coroutine _fadeCor;

	// Use this for initialization
	void Start () {
		_audioSource = GetComponent<AudioSource>();

		StartCoroutine(SmoothAppearing());
	}
	
	void FixedUpdate () {
		StartFadeIfNeeded();
	}


	void StartFadeIfNeeded()
	{
		
		// _fadeCor is never cleared, so the fade-out starts only once per object.
		if(HaveToFade() && _fadeCor == null)
		{
			_fadeCor = StartCoroutine(FadeAudio());
		}
	}


	bool HaveToFade()
	{
		if(transform.position.z - fadeLen <= GameConstants.Game.UnityScreenMin)
			return true;
		return false;
	}

	IEnumerator FadeAudio()
	{
		var startPos = transform.position.z;
		var deltaPos = transform.position.z - startPos;
		// Volume drops in proportion to the z distance travelled from here toward the screen
		// minimum: with a start z of 10 and a minimum of 5, the fraction at z 7.5 is 0.5, so the
		// volume is half its starting value.
		var distance = startPos - GameConstants.Game.UnityScreenMin;
		var from = _audioSource.volume;
		while(distance >= deltaPos)
		{
			deltaPos = startPos - transform.position.z;
			var fractJourney = deltaPos / distance;

			_audioSource.volume = Mathf.Lerp(from, 0f, fractJourney);
			yield return null;
		}
	}

	IEnumerator SmoothAppearing()
	{

		var startTime = Time.time;
		var deltaTime = Time.time - startTime;


		int startVolume = 0;

		_audioSource.volume = startVolume;


		while(deltaTime <= appearingTime)
		{
			deltaTime = Time.time - startTime;
			var fractJourney = deltaTime / appearingTime;

			_audioSource.volume = Mathf.Lerp(startVolume, 1f, fractJourney);

			yield return new WaitForSeconds(GameConstants.SlowUpdateTime);
		}
	}
}
