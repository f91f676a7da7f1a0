/*
 * Picks sun, wind or rain at random every 20 to 30 seconds and blends the scene toward it.
 * SetNewWeather also picks the wind side, crossfades the ambient sound through one coroutine at a
 * time, and sets the next change time. Update calls it when that time is up, then fades the
 * darkness overlay and the dust and rain particle alphas toward the active weather each frame. For
 * rain, it also re-aims the rain every few seconds. It also writes the shared shadow flag and wind
 * direction that other scripts read.
 */
using UnityEngine;
using System.Collections;

public class WheaherManager : MonoBehaviour {
	enum Weather {
		sun,
		rain,
		wind
	}

	float nextTime;
	Weather activeWeather;
	public AudioSource audioSource;

	public SpriteRenderer Darkness;
	bool isFirstStart = true;
	public ParticleSystem Rain;
	public ParticleSystem DustLeft;
	public ParticleSystem DustRight;
	float rainTime;

	AudioClip rainSound;
	AudioClip windSound;



	/// <summary>
	/// A later copy destroys its own GameObject so that Instance stays the first one.
	/// </summary>
	public static WheaherManager Instance{get; private set;}

	void Awake()
	{
	if (Instance == null)
		Instance = this;
	else if (Instance != this)
		Destroy (gameObject);

		rainSound = Resources.Load<AudioClip>("Sounds/rain_fall");
		windSound = Resources.Load<AudioClip>("Sounds/wind01");
		SetNewWeather ();
	}

	public void SetNewWeather()
	{				
		int SUN_CHANCE = 60;
		int WIND_CHANCE = 20;
		int RAIN_CHANCE = 20;
		GameConstants.Weather.isLeftDirection = Utils.RandomBool ();	
		// Until the tutorial is complete, the roll is fixed at 1, which gives sun. Otherwise, up
		// to 60 gives sun, 61 to 80 gives wind and 81 to 100 gives rain, so a roll of 75 gives
		// wind.
		int weatherRandom = GameConstants.Tutorial.isComplete ? Utils.RandomRange (0, SUN_CHANCE + WIND_CHANCE + RAIN_CHANCE) : 1;
		Weather newWeather = Weather.sun;
						
						if (weatherRandom <= SUN_CHANCE)
								newWeather = Weather.sun;
						else if (weatherRandom > SUN_CHANCE && weatherRandom <= SUN_CHANCE + WIND_CHANCE)
								newWeather = Weather.wind;
						else if (weatherRandom > SUN_CHANCE + WIND_CHANCE && weatherRandom <= SUN_CHANCE + WIND_CHANCE + RAIN_CHANCE)
								newWeather = Weather.rain;

		// Sound changes only when the weather type changes; with sound effects off, wind and rain
		// fade out instead.
		if (newWeather != activeWeather) {
			activeWeather = newWeather;
			switch (activeWeather) {
			case Weather.sun:
				SmoothStopSound (audioSource);
				break;
			case Weather.wind:
				if (!GameConstants.Settings.isSfxOn) {
					SmoothStopSound (audioSource);
				} else {
					SmoothChangeSound (audioSource, windSound);
				}
				break;
			case Weather.rain:
				if (!GameConstants.Settings.isSfxOn) {
					SmoothStopSound (audioSource);
				} else {
					SmoothChangeSound (audioSource, rainSound);
				}
				break;
			}
		}

		nextTime = Time.time + GetNextTime ();

		// On the first pick, rain is turned off unless it is raining. Later it is turned on every
		// time, and HideParticle turns it off again once it has faded.
		if (isFirstStart) {
			if (activeWeather != Weather.rain) {
				Rain.gameObject.SetActive (false);
			}
			isFirstStart = false;
		} else {
			Rain.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Holds the one running fade; while it is set, new sound requests are ignored, and each
	/// coroutine clears it when it finishes.
	/// </summary>
	protected Coroutine _changeAudio;

	protected float _audioFadingTime = 2.0f;	

	void SmoothChangeSound(AudioSource audioSource, AudioClip newSound)
	{		
		if (_changeAudio == null)
			_changeAudio = StartCoroutine (ChangeTheSound (audioSource, _audioFadingTime, _audioFadingTime, newSound));		
	}

	/// <summary>
	/// Like SmoothChangeSound, but with no fade-out time, so the new clip starts at once and only
	/// fades in.
	/// </summary>
	void SmoothStartSound(AudioSource audioSource, AudioClip newSound)
	{		
		if (_changeAudio == null)
			_changeAudio = StartCoroutine (ChangeTheSound (audioSource, 0, _audioFadingTime, newSound));
	}

	void SmoothStopSound(AudioSource audioSource)
	{
		if (_changeAudio == null)
			_changeAudio = StartCoroutine (FadeAudioSource (audioSource, _audioFadingTime));
	}

	/// <summary>
	/// Lowers the volume from its current level to zero over timeDown, stepping every
	/// SlowUpdateTime, then stops the source and restores its volume for later use.
	/// </summary>
	IEnumerator FadeAudioSource(AudioSource source, float timeDown)
	{
		float startVolume = source.volume;
		float startTime = Time.time;
		float deltaTime = Time.time - startTime;

		if (!source.isPlaying) {
			timeDown = 0;
		}

		while (deltaTime <= timeDown) {
			deltaTime = Time.time - startTime;
			float fractJourney = deltaTime / timeDown;
			source.volume = Mathf.Lerp (startVolume, 0.0f, fractJourney);
			yield return new WaitForSeconds(GameConstants.SlowUpdateTime);
		}		
		source.Stop ();
		source.volume = startVolume;
		_changeAudio = null;
	}

	/// <summary>
	/// Fades out the current clip over timeDown (skipped if nothing is playing), swaps in the new
	/// clip, then fades back up to the starting volume over timeUp.
	/// </summary>
	IEnumerator ChangeTheSound(AudioSource source, float timeDown, float timeUp, AudioClip newSound)
	{
		float startVolume = source.volume;
		float startTime = Time.time;
		float deltaTime = Time.time - startTime;

		if (!source.isPlaying)
		{
			timeDown = 0;			
		}										

		while (deltaTime <= timeDown) {
			deltaTime = Time.time - startTime;
			float fractJourney = deltaTime / timeDown;
			source.volume = Mathf.Lerp (startVolume, 0.0f, fractJourney);
			yield return new WaitForSeconds(GameConstants.SlowUpdateTime);
		}		

		source.clip = newSound;
		source.Play ();

		startTime = Time.time;
		deltaTime = Time.time - startTime;

					while (deltaTime <= timeUp) {
						deltaTime = Time.time - startTime;
						float fractJourney = deltaTime / timeUp;
			source.volume = Mathf.Lerp (0f, startVolume, fractJourney);
			yield return new WaitForSeconds(GameConstants.SlowUpdateTime);
		}
		
		_changeAudio = null;
		
	}

	float GetNextTime()
	{
		return Utils.RandomRange (20, 30);
	}

	void Update()
	{
		if (Time.time > nextTime) {
			SetNewWeather ();
		}


		// The darkness alpha moves 100/255 of a unit per TimeToChange seconds; with deltaTime 0.02
		// and TimeToChange 1, the step is about 0.0078, and particles move ten times that.
		float step = 100*(Time.deltaTime /GameConstants.Weather.TimeToChange)/255;
		if (activeWeather == Weather.sun) {
			GameConstants.Weather.isShadowEnabled = true;
			HideParticle(DustLeft, step);
			HideParticle(DustRight, step);
			HideParticle(Rain, step);
			// Sun fades the overlay out and turns shadows on; wind and rain darken it up to an
			// alpha of 0.215.
			Darkness.color = new Color(0, 0, 0, Darkness.color.a - step);
			if (Darkness.color.a < 0)
				Darkness.color = new Color(1,1,1,0);
		}

		if (activeWeather == Weather.wind) {
			GameConstants.Weather.isShadowEnabled = false;
			if (GameConstants.Weather.isLeftDirection) {
				HideParticle (DustRight, step);
				ShowParticle (DustLeft, step);
			} else {
				HideParticle (DustLeft, step);
				ShowParticle (DustRight, step);
			}
			HideParticle(Rain, step);

			Darkness.color = new Color(0, 0, 0, Darkness.color.a + step);
			if (Darkness.color.a >= 0.215f)
				Darkness.color = new Color(1,1,1,0.215f);
		}

		if (activeWeather == Weather.rain) {
			GameConstants.Weather.isShadowEnabled = false;
			HideParticle(DustLeft, step);
			HideParticle(DustRight, step);
			ShowParticle(Rain, step);
			Darkness.color = new Color(0, 0, 0, Darkness.color.a + step);
			if (Darkness.color.a >= 0.215f)
				Darkness.color = new Color(1,1,1,0.215f);
			 
			// The tilt is 100–110 degrees for a wind from the left and 70–80 for one from the
			// right, with a matching start rotation. For example, 75 gives 5·π/90 ≈ 0.175 and 105
			// gives −15·π/90 ≈ −0.524.
			if (rainTime < Time.time) {
				rainTime = Time.time + Utils.RandomRange(2f, 7f);
				float dir = GameConstants.Weather.isLeftDirection ? Utils.RandomRange(100f, 110f) : Utils.RandomRange(70f, 80f);
				Rain.transform.localEulerAngles = new Vector3(dir, -90, -90);
				var main = Rain.main;
				float rot = Mathf.PI/90 * (GameConstants.Weather.isLeftDirection ? 90 - dir : dir - 70);
				main.startRotation = rot;
			}
		}

	}

	/// <summary>
	/// Lowers both start-color alphas by ten steps, floors them at zero, and turns the object off
	/// once the max alpha is about zero.
	/// </summary>
	void HideParticle(ParticleSystem ps, float step)
	{
		step *= 10;
		var main = ps.main;
		var minMaxGradient = main.startColor;
		minMaxGradient.colorMin = new Color(minMaxGradient.colorMin.r, minMaxGradient.colorMin.g, minMaxGradient.colorMin.b, minMaxGradient.colorMin.a - step);
		if (minMaxGradient.colorMin.a < 0) {
			minMaxGradient.colorMin = new Color (minMaxGradient.colorMin.r, minMaxGradient.colorMin.g, minMaxGradient.colorMin.b, 0);
		}
			
		minMaxGradient.colorMax = new Color(minMaxGradient.colorMax.r, minMaxGradient.colorMax.g, minMaxGradient.colorMax.b, minMaxGradient.colorMax.a - step);
		if (minMaxGradient.colorMax.a < 0) {
			minMaxGradient.colorMax = new Color (minMaxGradient.colorMax.r, minMaxGradient.colorMax.g, minMaxGradient.colorMax.b, 0);
		}

		main.startColor = minMaxGradient;

		if (ps.gameObject.activeSelf) {
			if (Mathf.Approximately (minMaxGradient.colorMax.a, 0)) {
				ps.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Raises both start-color alphas by ten steps up to 1, and turns the object back on once the
	/// max alpha is above zero.
	/// </summary>
	void ShowParticle(ParticleSystem ps, float step)
	{
		step *= 10;
		var main = ps.main;
		var minMaxGradient = main.startColor;
		minMaxGradient.colorMin = new Color(minMaxGradient.colorMin.r, minMaxGradient.colorMin.g, minMaxGradient.colorMin.b, minMaxGradient.colorMin.a + step);
		if (minMaxGradient.colorMin.a > 1) {
			minMaxGradient.colorMin = new Color (minMaxGradient.colorMin.r, minMaxGradient.colorMin.g, minMaxGradient.colorMin.b, 1);
		}

		minMaxGradient.colorMax = new Color(minMaxGradient.colorMax.r, minMaxGradient.colorMax.g, minMaxGradient.colorMax.b, minMaxGradient.colorMax.a + step);
		if (minMaxGradient.colorMax.a > 1) {
			minMaxGradient.colorMax = new Color (minMaxGradient.colorMax.r, minMaxGradient.colorMax.g, minMaxGradient.colorMax.b, 1);
		}
		main.startColor = minMaxGradient;
		if (!ps.gameObject.activeSelf) {
			if (!Mathf.Approximately (minMaxGradient.colorMax.a, 0)) {
				ps.gameObject.SetActive (true);
			}
		}
	}
}
