/*
 * Drives one hazard from spawn to removal: Initialize stores its parameters and activates it, and
 * Update then moves it each frame as a falling, horizontal or homing enemy. OnTriggerEnter decides
 * whether contact with the player is survived by matching the enemy's damage types against katana
 * or helmet charges, skills and god modes. A survived hit pays out stars, money and challenge
 * progress. A failed one routes to GameOver. A kill goes through HideObjectAndStartParticles,
 * which stops its sounds, throws debris or an explosion and destroys the object after a delay.
 * Most coordination with the rest of the game happens through static GameConstants flags and
 * counters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using E7.Native;
using JsonClasses;
using ToTheTop;
using UnityEngine;

public class Enemy : MonoBehaviour {
	[SerializeField]
	public SpriteRenderer spriteRenderer;

	[SerializeField]
	public SpriteRenderer shadowRenderer;

	/// <summary>
	/// Set only by Initialize; Update, OnTriggerEnter and the death path all read it, so Initialize
	/// must run before this object takes part in play.
	/// </summary>
	private EnemyParam enemyParam;
	/// <summary>
	/// Gates Update and OnTriggerEnter. It is turned on by Initialize and off by
	/// HideObjectAndStartParticles, so a dying enemy cannot trigger a second hit.
	/// </summary>
	private bool IsActive = false;
	private float nextStep;

	private float verticalStep;

	/// <summary>
	/// True only for DOUBLE_DOWN enemies. While it stays true, Update re-asserts the global whale
	/// god mode every frame. A click, or OnDestroy, drops it.
	/// </summary>
	private bool isWhale_petun = false;

	private Vector3 myNewPos = Vector3.zero;

	private GameObject enemy;

	/// <summary>
	/// Seconds the sprite and shadow stay hidden after spawn. Only MoveToEnemy counts it down.
	/// </summary>
	private float AnimationDelay = 0.0f;

	/// <summary>
	/// One-shot flag, so ShowAnimation restarts the parent animation a single time.
	/// </summary>
	bool showAnimation = true;

	NativeAudioController audioFallings;
	NativeAudioController audioDead;

	AudioSource aliveAudioSource;

	private static GameObject goCoin;

    /// <summary>
    /// Static across games. ShowOnDeadPopupTipIfNeed appends one floor per call, and this class
    /// never clears it.
    /// </summary>
    private static List<int> bestFloors = new List<int>();

	/// <summary>
	/// A finished game whose floor is below 13 counts as poor. Three poor games in a row are needed
	/// before the tutorial prompt.
	/// </summary>
	private static int offsetToShowMessage = 13;
	private static int countOfBadGamesToMessage = 3;

	/// <summary>
	/// Stays true until a target has been found at least once. MoveToEnemy uses it to decide
	/// whether a Rocket that loses its target is removed or keeps flying.
	/// </summary>
	bool firstRocketShoot = true;

    /// <summary>
    /// Stops the object's own looping sound at once when sound effects are switched off.
    /// </summary>
    public void Awake()
    {
        aliveAudioSource = GetComponent<AudioSource>();

		if (!GameConstants.Settings.isSfxOn && aliveAudioSource != null) {

			aliveAudioSource.Stop ();
		}
    }

	public void Initialize (EnemyParam enemyParam)
	{
		this.enemyParam = enemyParam;

		IsActive = true;
		if (enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.DOUBLE_DOWN) {
			isWhale_petun = true;
		}
		else {
			isWhale_petun = false;
		}

		// The handle is kept so HideObjectAndStartParticles can stop the falling sound when the
		// enemy dies.
		if (!string.IsNullOrEmpty(enemyParam.SoundFalling)) {
			audioFallings = InitializeTTT.PlaySound(enemyParam.SoundFalling);
		}

		// The delay applies only when both renderers exist. For example, a delay of 0.5 hides both
		// until MoveToEnemy has subtracted half a second of frame time.
		if (shadowRenderer != null && spriteRenderer != null) {

			AnimationDelay = enemyParam.AnimationDelay;

			spriteRenderer.enabled = AnimationDelay <= 0;
			shadowRenderer.enabled = AnimationDelay <= 0;
		}
	}

	/// <summary>
	/// Removes this enemy's entry from the shared rules table. It also clears whale god mode if
	/// this enemy still held it, so the mode does not outlive the enemy.
	/// </summary>
	void OnDestroy() {

		if (enemyParam != null && GameConstants.EnemyRules != null && GameConstants.EnemyRules.ContainsKey(enemyParam.ID)) {

			GameConstants.EnemyRules.Remove(enemyParam.ID);
		}

		if (isWhale_petun) {

			GameConstants.isWhalePetunGodMode = false;
		}
	}

	private void Update ()
	{
		if (GameConstants.isGameOver || GameConstants.Tutorial.isPaused)
			return;

		if (!IsActive)
			return;

		// Holding the primary mouse button while the enemy is below z 2 releases whale god mode
		// for good. The flag is cleared, so the next check no longer restores it.
		if (isWhale_petun && Input.GetKey(KeyCode.Mouse0) && transform.position.z < 2f)
        {
			GameConstants.isWhalePetunGodMode = false;

			isWhale_petun = false;
		}

		if (isWhale_petun)
        {
            GameConstants.isWhalePetunGodMode = true;
		}
		
		// Copying the sprite every frame keeps the shadow in step with animated sprite frames.
		if (shadowRenderer != null && spriteRenderer != null){
			shadowRenderer.sprite = spriteRenderer.sprite;
		}

		// Horizontal enemies use their own speed curve plus a vertical drift, and the other types
		// use the falling curve. Either way nextStep is a distance for this frame.
		if(enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.HORISONTAL)
		{
			nextStep = Time.deltaTime * Utils.GetHorisontalBirdPosition(enemyParam.Speed);
			verticalStep = Utils.GetNextStep();
		}
		else
		{
			nextStep = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);
		}
		// SPAWNED_TO_ENEMY does not use the nextStep field. MoveToEnemy computes its own local
		// step.
		switch(enemyParam.EnemyType)
		{
			case EnemyParam.ENEMY_TYPE.HORISONTAL:
				MoveHorisontalEnemy();
				break;
			case EnemyParam.ENEMY_TYPE.VERTICAL:
			case EnemyParam.ENEMY_TYPE.SPAWNED_DOWN:
			case EnemyParam.ENEMY_TYPE.DOUBLE_DOWN:
				Rotate();
				MoveToDirection();
				break;
			case EnemyParam.ENEMY_TYPE.SPAWNED_TO_ENEMY:
				MoveToEnemy();
				break;
		}
	}

	public void OnTriggerEnter (Collider collider)
	{
		if (!IsActive)
			return;

		// If the colliding object's name equals one of this enemy's damage IDs, the enemy is
		// killed whatever the object is. The ID is passed on so matching debris can be picked.
		if(enemyParam != null && enemyParam.Damage != null)
		{
			foreach(Damage d in enemyParam.Damage)
			{
				if(collider.gameObject.name.Equals(d.ID))
				{
					HideObjectAndStartParticles(d.ID);
				}
			}
		}

		if (collider.gameObject.name.Equals ("Player") || collider.gameObject.name.Equals ("Guard")) {

			bool breaked = false;
			// breaked means the contact is survived. Either god mode makes that true before any
			// item is checked.
			if (Utils.IsGodMode () || GameConstants.isWhalePetunGodMode) {
				breaked = true;
			}

			int IncreaseDeadEnemy = 0;
			// In the tutorial, every damage type listed needs its matching tutorial item, which is
			// consumed. With Damage {Katana_, Helmet_} and only a katana, the katana is used up,
			// canPass turns false, and GameOver runs anyway.
			if (!GameConstants.Tutorial.isComplete) {

				bool canPass = true;

				foreach (Damage d in enemyParam.Damage) {

					if (d.ID.Equals ("Katana_")) {

						if (GameConstants.Tutorial.haveKatana) {

							GameConstants.Tutorial.haveKatana = false;
                            Player.Instance.StartCut();
							InitializeTTT.PlaySound ("Sounds/SwordWhip01");

						} else {
							canPass = false;
						}
					}
					if (d.ID.Equals ("Helmet_")) {

						if (GameConstants.Tutorial.haveHelmet) {

							GameConstants.Tutorial.haveHelmet = false;

						} else {
							canPass = false;
						}
					}
				}

				if (!canPass) {

					GameOver ();
					return;

				} else {

					HideObjectAndStartParticles(string.Empty);

					return;
				}
			}

			// After the tutorial, damage types are tried in list order. The first one that
			// succeeds breaks the loop, so at most one charge is spent per contact.
			if (enemyParam.Damage != null && GameConstants.Tutorial.isComplete) {

				foreach (Damage d in enemyParam.Damage) {

					if (d.ID.Equals ("Katana_")) {

						// The shield roll happens before any charge check, so it can fire even on
						// a contact that then kills the player.
						CalculateEnergyShield();

						if (Utils.IsGodMode ()) {

							CheckOnCutSkills ();
							breaked = true;
							// The 3 here becomes the number of stars thrown by GiveRewerds.
							IncreaseDeadEnemy += 3;
							GiveRewerds (IncreaseDeadEnemy);

							if (!GameConstants.Achievements.FirstBlood) {

								GameConstants.Achievements.FirstBlood = true;
								CalculateAchievements.Calculate ("Blood", 1);
							}
							break;

						} else if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.UnlimitedKatana) {

							breaked = true;
							IncreaseDeadEnemy += 3;
							GiveRewerds (IncreaseDeadEnemy);

							if (!GameConstants.Achievements.FirstBlood) {

								GameConstants.Achievements.FirstBlood = true;
								CalculateAchievements.Calculate ("Blood", 1);
							}
                            Player.Instance.StartCut();
                            break;
                        } else if (GameConstants.Katana > 0 && GameConstants.Player.IsKatanaEnabled) {

							CheckOnCutSkills ();
							breaked = true;
							IncreaseDeadEnemy += 3;
							GiveRewerds (IncreaseDeadEnemy);
							GameConstants.Katana--;
							InitializeTTT.PlaySound ("Sounds/SwordWhip01");

							if (!GameConstants.Achievements.FirstBlood) {
								GameConstants.Achievements.FirstBlood = true;
								CalculateAchievements.Calculate ("Blood", 1);
							}
                            
                            Player.Instance.StartCut();
                            break;
                        }
					}

					// Helmet-type enemies are survived through unlimited helmet or god mode first.
					// Next comes the demon-sword skill, which spends a katana charge instead of a
					// helmet. Last is an ordinary helmet charge.
					if (d.ID.Equals ("Helmet_")) {

						CalculateEnergyShield();

						if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.UnlimitedHelmet || Utils.IsGodMode ()) {

							IncreaseDeadEnemy += 3;
							breaked = true;
							GiveRewerds (IncreaseDeadEnemy);

							if (!GameConstants.Achievements.FirstDestroy) {

								GameConstants.Achievements.FirstDestroy = true;
								CalculateAchievements.Calculate ("Destroy", 1);
							}
							break;

						} else {

							if (GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.demonsword") &&
								GameConstants.Katana > 0) {
								GoldShineOnSword.ShowEffect();

								IncreaseDeadEnemy += 3;
								breaked = true;
								GiveRewerds (IncreaseDeadEnemy);
								GameConstants.Katana--;
								InitializeTTT.PlaySound ("Sounds/SwordWhip01");
								Player.Instance.StartCut ();

								if (!GameConstants.Achievements.FirstDestroy) {

									GameConstants.Achievements.FirstDestroy = true;
									CalculateAchievements.Calculate ("Destroy", 1);
								}
								break;
							} else if (GameConstants.Helmet > 0 &&
							                GameConstants.Player.IsHelmetEnabled) {

								if (!GameConstants.Achievements.FirstDestroy) {

									GameConstants.Achievements.FirstDestroy = true;
									CalculateAchievements.Calculate ("Destroy", 1);
								}

								IncreaseDeadEnemy += 3;
								breaked = true;
								GiveRewerds (IncreaseDeadEnemy);
								GameConstants.Helmet--;
								break;
							}
						}
					}
				}
			}

			// breaked with IncreaseDeadEnemy still 0 happens under god mode when no damage type
			// matched; the player survives and the enemy stays intact. The vibration list limits
			// each instance to one buzz: a short one for a survived hit and a long one for death.
			if (breaked) {

				if (!Utils.BeenVibratedOnItSoon.Exists (x => x == gameObject.GetInstanceID ())) {

					Utils.AddToVibratedList (gameObject);
					Utils.Vibrate (50);
				}

				if (IncreaseDeadEnemy > 0) {
					HideObjectAndStartParticles (string.Empty);
				}

				return;

			} else {

				if (!Utils.BeenVibratedOnItSoon.Exists (x => x == gameObject.GetInstanceID ())) {

					Utils.AddToVibratedList (gameObject);
					Utils.Vibrate (200);
				}

				GameOver ();
			}
		}
	}

	/// <summary>
	/// Throws stars equal to the kill value, then starts the per-type counters and achievement
	/// update on the next frame.
	/// </summary>
	void GiveRewerds (int IncreaseDeadEnemy) {

		int countOfStars = IncreaseDeadEnemy;

		if (Thrower.Instance != null)
			Thrower.Instance.ThrowStars(countOfStars, Utils.FromWorldToUI(transform.position));

		StartCoroutine(EnemyAchievments());
	}

	/// <summary>
	/// Runs only for katana kills under god mode or with a spent charge, not for unlimited katana.
	/// Example money: influence 5 times multiplier 3 gives 15, shown as "+ 15", with 15/2 = 7 coins
	/// thrown in 3D by integer division.
	/// </summary>
	void CheckOnCutSkills () {
		var skill = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.revenueforeverycut");
		if (skill != null) {
			var money = skill.DegreeOfInfluence * GameConstants.Shop.MoneyMultiplier;
			TextThrower.Instance.ThrowText(Utils.FromWorldToUI(transform.position), "+ " + money.ToString(), -1, false);
			ShowMoneyAnim(money);
			Throw3D.ThrowCountMoney(money/2);
		}
		var bloodSkill = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.additionalblood");
		if (bloodSkill != null) {
			for (int i = 0; i < bloodSkill.DegreeOfInfluence; i++)
				ThrowBloodUpward();
		}
		var expSkill = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.expforeverycut");
		if (expSkill != null) {
			Thrower.Instance.ThrowStars(expSkill.DegreeOfInfluence, Utils.FromWorldToUI(transform.position));
			StarsFromSwordEffect.ShowEffect();
		}
		var pxSwordSkill = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.revenueforeverycutpxsword");
		if (pxSwordSkill != null) {
			var pxSwordMoney = pxSwordSkill.DegreeOfInfluence * GameConstants.Shop.MoneyMultiplier;
			Thrower.Instance.ThrowStars(pxSwordSkill.DegreeOfInfluence1, Utils.FromWorldToUI(transform.position));
			TextThrower.Instance.ThrowText(Utils.FromWorldToUI(transform.position), "+ " + pxSwordMoney.ToString(), -1, false);
			ShowMoneyAnim(pxSwordMoney);
			Throw3D.ThrowCountMoney(pxSwordMoney/2);
			StarsFromSwordEffect.ShowEffect();
		}
	}

	/// <summary>
	/// Skipped under god mode. With influence 30, any roll from 0 through 30 grants revive god mode
	/// for GuardFinishTime, and a Plasmacutter on the left arm adds a light effect.
	/// </summary>
	void CalculateEnergyShield() {
		if (!Utils.IsGodMode()) {
			var skill = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.energyshield");
			if (skill != null) {
				int triggerValue = skill.DegreeOfInfluence;
				int roll = Utils.RandomRange(0, 100);
				if (roll <= triggerValue) {
					GameConstants.isGodModeRevive = true;
					GameConstants.GodModeReviveTime = GameConstants.GuardFinishTime;

					if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Plasmacutter") {
						LightSwordEffect.SwordLightShow();
					}
				}
			}
		}
	}

	/// <summary>
	/// default(Vector3) serves as "not given", so an origin exactly at (0,0,0) is also replaced by
	/// the player's position.
	/// </summary>
	public static void ShowMoneyAnim (int moneyCount, Vector3 fromV = default(Vector3)) {

		if (fromV == default(Vector3)) {
			fromV = Player.Instance.transform.position;
		}

		fromV = Utils.FromWorldToUI(fromV);
		Thrower.Instance.ThrowCoins(moneyCount, fromV, false);
	}

	/// <summary>
	/// Splits money into coin tiers: 257 gives 2 gold, 5 silver and 7 bronze, with one tier spawned
	/// per frame. For throwFrom (0,0,0), X is 1 and Y is 2, so yOffsetAdd is 87.5 and each coin is
	/// anchored at (0, 87.5) before a random offset of up to 100 is added.
	/// </summary>
	public static IEnumerator ShowMoneyAnimation (int Money, Vector3 throwFrom) {

		int countOfGold = Money / 100;
		Money -= countOfGold * 100;
		int countOfSilver = Money / 10;
		Money -= countOfSilver * 10;
		int countOfBronze = Money;

		float throwFromX = throwFrom.x + 1f;
		float throwFromY = throwFrom.z + 2f;

		Transform parentOfAll = GameUI.Instance != null ? GameUI.Instance.coinsKeeper.transform : Thrower.Instance.transform;
		for (int i = 0; i < countOfGold; i++) {
			int xOffset = Utils.RandomRange (-100, 100);
			int yOffset = Utils.RandomRange (-100, 100);
			goCoin = Instantiate (Resources.Load ("Prefabs/Effects/CoinEffects/CoinEffectGold"), parentOfAll) as GameObject;
			float yOffsetAdd = 175 * (4 - throwFromY) / 4;
			goCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(-270 + 540 * throwFromX / 2, yOffsetAdd - 480 + 960 * throwFromY / 4);
			goCoin.transform.position += new Vector3 (xOffset, yOffset, 0);
		}
		yield return null;

		for (int i = 0; i < countOfSilver; i++) {
			int xOffset = Utils.RandomRange (-100, 100);
			int yOffset = Utils.RandomRange (-100, 100);
			goCoin = Instantiate (Resources.Load ("Prefabs/Effects/CoinEffects/CoinEffectSilver"), parentOfAll) as GameObject;
			float yOffsetAdd = 175 * (4 - throwFromY) / 4;
			goCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(-270 + 540 * throwFromX / 2, yOffsetAdd - 480 + 960 * throwFromY / 4);
			goCoin.transform.position += new Vector3 (xOffset, yOffset, 0);
		}
		yield return null;

		for (int i = 0; i < countOfBronze; i++) {
			int xOffset = Utils.RandomRange (-100, 100);
			int yOffset = Utils.RandomRange (-100, 100);
			goCoin = Instantiate (Resources.Load ("Prefabs/Effects/CoinEffects/CoinEffectBronze"), parentOfAll) as GameObject;
			float yOffsetAdd = 175 * (4 - throwFromY) / 4;
			goCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(-270 + 540 * throwFromX / 2, yOffsetAdd - 480 + 960 * throwFromY / 4);
			goCoin.transform.position += new Vector3 (xOffset, yOffset, 0);
		}
		yield return null;
	}

	/// <summary>
	/// Spawns a pickup under the falling-enemy container with its collider off. The arc coroutine
	/// is started on InitializeTTT so it keeps running after this enemy is destroyed, while Rolling
	/// is started on this component.
	/// </summary>
	void ThrowBloodUpward () {

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "Friday") {
			HelmetLight.HelmetLightShow();
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Yorick") {
			YorickLightEffect.SwordLightShow();
		}

		GameObject go = Instantiate (Resources.Load<GameObject> ("Prefabs/Items/AlienBlood"), GameObject.Find ("GameRoot").transform.Find ("EnemyManager").Find ("FallingEnemy"));
		go.transform.position = transform.position;
		go.name = "AlienBlood";

		var item = new ItemParams ();
		item.ID = "AlienBlood";
		item.Sound = "Sounds/take_bonus2";
		go.GetComponent<Item> ().Initialize (item);

		go.GetComponent<Collider> ().enabled = false;
		InitializeTTT.Instance.StartCoroutine (MoveByCurve (go));

	}

	/// <summary>
	/// Flips for each blood drop, so consecutive drops differ in start delay, nudge side and arc
	/// height (multiplier 4 or 5).
	/// </summary>
	private bool toggleMe = false;

	/// <summary>
	/// Three phases: a small sideways nudge, then a 1.2 second arc through SetCurrent, then a 3
	/// second drift before the object is destroyed.
	/// </summary>
	private IEnumerator MoveByCurve(GameObject moveMe)
	{
		// сначала катится
		toggleMe = !toggleMe;
		StartCoroutine (Rolling (moveMe.transform, 1f, false));
		yield return new WaitForSeconds (toggleMe ? 0f : 0.1f);
		moveMe.transform.position += toggleMe ? new Vector3 (0.1f, 0f, 0f) : new Vector3 (-0.1f, 0f, 0f);

		float startTime = Time.time;
		float deltaTime = Time.time - startTime;
		float forTime = 0.2f;

		int direction = 1;
		Vector3 startPos = moveMe.transform.localPosition;

		float fractJourney = 0;

		// The arc runs toward the centre: a drop on the positive local x side gets direction 1 and
		// moves toward negative x.
		direction *= moveMe.transform.localPosition.x > 0 ? 1 : -1;
		BoxCollider itsColl = moveMe.GetComponent<BoxCollider> ();
		itsColl.size = new Vector3 (0.9f, 0.9f, itsColl.size.z);

		startTime = Time.time;
		deltaTime = Time.time - startTime;
		forTime = 1.2f;
		startPos = moveMe.transform.localPosition;

		float mult = toggleMe ? 4f : 5f;

		while (deltaTime < forTime) {

			yield return null;

			deltaTime = Time.time - startTime;
			fractJourney = deltaTime / forTime;

			SetCurrent (moveMe, fractJourney, direction, startPos, mult);

			// The collider is turned back on only after half the arc (0.6 seconds), so the drop
			// cannot be collected at the spawn point.
			if (deltaTime > forTime / 2f && !itsColl.enabled) {

				itsColl.enabled = true;
			}
		}

		yield return null;

		startTime = Time.time;
		deltaTime = Time.time - startTime;
		forTime = 3f;

		while (true) {

			yield return null;

			deltaTime = Time.time - startTime;
			fractJourney = deltaTime / 1f;

			// increment x. y == ноль всегда
			moveMe.transform.position += new Vector3 (-direction * (1 / 50f * Mathf.Lerp(0.6f, 0f, fractJourney)), 0, -0.1f);

			if (deltaTime > forTime) {

				Destroy (moveMe);
				break;
			}
		}
	}

	/// <summary>
	/// Traces a parabola. With direction 1 and mult 4, fract 0 gives offset (0, 0), fract 0.5 gives
	/// (-0.7, 1.96), and fract 1 gives (-1.4, 0): the drop rises 1.96 and lands 1.4 across.
	/// </summary>
	private void SetCurrent(GameObject moveMe, float fractJourney, int direction, Vector3 startPosition, float mult) {

		float maxX = 0.7f;
		float x = GetX (maxX, fractJourney, direction);
		float xToDraw = GetXToDraw (x, maxX, direction);
		float y = GetY (x, -1, maxX, mult);
		moveMe.transform.localPosition = startPosition + new Vector3 (xToDraw, y, 0);
	}

	private float GetX(float maxX, float fractJourney, int direction) {

		if (direction > 0) {
			return Mathf.Lerp (maxX, -maxX, fractJourney);
		}
		return Mathf.Lerp (-maxX, maxX, fractJourney);
	}

	private float GetXToDraw(float x, float maxX, int direction) {

		return x + maxX * -direction;
	}

	/// <summary>
	/// Called with direction -1, this is (maxX² - x²) * mult. It is zero at both ends of the x
	/// range and peaks at x 0.
	/// </summary>
	private float GetY(float x, int direction, float maxX, float mult) {

		return (direction * x * x + maxX * maxX * -direction) * mult;
	}

	/// <summary>
	/// Spins the transform once per 1/rollingSpeed seconds around z and then restarts the spin. The
	/// loop ends once Unity reports the transform destroyed.
	/// </summary>
	private IEnumerator Rolling(Transform rotateMe, float rollingSpeed, bool yRotate = false) {

		float startTime = Time.time;
		int startAngle = 0;

		while (true) {

			float timeToSpine = 1 / rollingSpeed;
			float timePassed = Time.time - startTime;
			float fractJourney = timePassed / timeToSpine;

			float newAngle = Mathf.Lerp (startAngle, 360, fractJourney);

			if (yRotate) {
				rotateMe.eulerAngles = new Vector3 (90, newAngle, newAngle);
			} else {
				rotateMe.eulerAngles = new Vector3 (90, 0, newAngle);
			}

			yield return null;

			if (rotateMe == null) {
				break;
			}

			if (rotateMe.eulerAngles.x == 360 || fractJourney >= 1) {

				startTime = Time.time;
				rotateMe.eulerAngles = new Vector3 (90, 0, 0);
			}
		}
	}

	private float NextX(float y, float direction, float startXBeen) {
		
		float a = 0.2f;

		return ((a / y) * direction)/2 + startXBeen;
	}

	/// <summary>
	/// Hides the sprite, collider, child particles and shadow, then shows the first child, which
	/// holds the explosion for spawned and homing enemies.
	/// </summary>
	void ShowExplosion () {

		if (spriteRenderer != null) {
			spriteRenderer.enabled = false;
		}

		gameObject.GetComponent<BoxCollider>().enabled = false;

		if (gameObject.GetComponentInChildren<ParticleSystem> () != null) {
			gameObject.GetComponentInChildren<ParticleSystem> ().gameObject.SetActive (false);
		}

		HideShadow (true);

		transform.GetChild (0).gameObject.SetActive (true);
	}

	/// <summary>
	/// Bumps the per-game counter for known enemy IDs and takes a multiplier from a matching skill.
	/// It waits one frame before reporting the challenge and achievements with that multiplier.
	/// </summary>
	IEnumerator EnemyAchievments () {
		int mult = 1;
		if (enemyParam.ID.Equals ("Man")) {
			GameConstants.OneGameStatistics.ManCntr++;
			var skill = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.lawyermultiplier");
			if (skill != null) {
				mult = skill.DegreeOfInfluence;
				WhiteLiteOnSawEffect.ShowEffect();
			}
		}
		if (enemyParam.ID.Equals ("Tits")) {
			GameConstants.OneGameStatistics.TitsCntr++;
			var skill = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.titsmultiplier");
			if (skill != null) {
				mult = skill.DegreeOfInfluence;
			}
		}
		if (enemyParam.ID.Equals ("Cat")) {
			GameConstants.OneGameStatistics.CatCntr++;
			var skill = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.catsmultiplier");
			if (skill != null) {
				mult = skill.DegreeOfInfluence;
				WhiteShineOnSword.ShowEffect();
			}
		}
		if (enemyParam.ID.Equals ("Brick")) {
			GameConstants.OneGameStatistics.BrickCntr++;
		}
		if (enemyParam.ID.Equals ("Bottle")) {
			GameConstants.OneGameStatistics.BottleCntr++;
		}
		if (enemyParam.ID.Equals ("WFPot")) {
			GameConstants.OneGameStatistics.WFPotCntr++;
		}
		yield return null;
		ChallengeUtils.CheckChallenge (JsonClasses.Challenge.ACTION.Cut, enemyParam.ID, mult);
		CalculateAchievements.Calculate (enemyParam.ID, mult);
		// Only a multiplier of exactly 2 shows a floating label. Other skill values are applied
		// silently.
		if (mult == 2)
			TextThrower.Instance.ThrowText (Utils.FromWorldToUI(transform.position), "x2", 60, false);
		
		if (GameUI.Instance != null) {
			GameUI.Instance.UpdateData ();
		}
		
	}

	/// <summary>
	/// countOfSimilar ends as the length of the trailing run of floors below 13. For [5, 20, 3, 7,
	/// 9] the 20 resets it, leaving 3. The prompt also needs exactly two games played and no
	/// earlier showing.
	/// </summary>
	public static void ShowOnDeadPopupTipIfNeed () {
        bestFloors.Add(GameConstants.MaxFloor - 1);
        int countOfSimilar = 0;
		for (int i = 0; i < bestFloors.Count; i++) {
			if (bestFloors [i] < offsetToShowMessage) {
				countOfSimilar++;
			} else {
				countOfSimilar = 0;
			}				
		}
		
		if (countOfSimilar >= countOfBadGamesToMessage 
			&& GameConstants.Statistics.GamesCntr == 2 
			&& !GameConstants.BadPlayerPassTutorialBeenShowed) {
			
			ShowNeedGoTutorial ();
		}
	}

    private static float maxAngle = 360f;

    private static void ShowNeedGoTutorial () {

		// The prompt opens only if the Tutorial achievement's first parameter is not completed.
		// The flag set here stops it from being offered again.
		if (!CalculateAchievements.achievementsList.achievementsList.Any (x => x.ID == "Tutorial" && x.Params [0].Completed)) {

			GameConstants.BadPlayerPassTutorialBeenShowed = true;
			NeedPassTutorial.Open ();
		}
	}

	/// <summary>
	/// The early return stops repeat deaths. In the tutorial a death pauses and shows the dead
	/// screen without ending the game. The GodMode cheat returns after the sound, leaving game
	/// state untouched.
	/// </summary>
	private void GameOver () {
        if (GameConstants.isGameOver)
			return;
        
        ShowOnDeadPopupTipIfNeed ();
        InitializeTTT.PlaySound ("Sounds/death1");

		if (!GameConstants.Tutorial.isComplete) {

			GameConstants.Tutorial.deadCntd++;
			GameConstants.Tutorial.isDead = true;
			GameConstants.Tutorial.isPaused = true;

			GameConstants.WasKilledBy = gameObject.name;

			if (DeadUI.Instance != null) {
				DeadUI.Instance.ShowDeadUI (GameConstants.WasKilledBy);
			}
		} 

		else {
			if (GameConstants.Cheats.GodMode)
				return;
            
            GameConstants.isGameOver = true;
           
            ChallengeUtils.SaveChallenges ();

			GameConstants.WasKilledBy = gameObject.name;

			if (GameUI.Instance != null) {
				GameUI.Instance.transform.Find ("Pause").GetComponent<UnityEngine.UI.Button> ().interactable = false;
			}

			if (DeadUI.Instance != null) {
				DeadUI.Instance.ShowDeadUI (GameConstants.WasKilledBy);
			}

			SaveLoadData.SaveData ();
		}
	}

	/// <summary>
	/// Shared kill path. It stops the enemy's sounds, disables the collider and IsActive, lifts y
	/// by 2 and lays the enemy flat. Spawned enemies explode. The others throw debris when the
	/// DeadParts setting allows it, and are destroyed after 1 or 5 seconds.
	/// </summary>
	public void HideObjectAndStartParticles(string damageID) {

		if (audioFallings != null) {
			audioFallings.Stop ();
		}

		if (aliveAudioSource != null) {

			aliveAudioSource.Stop ();
		}

		if (spriteRenderer != null) {
			spriteRenderer.enabled = false;
		}

		if (enemyParam.SoundsDead != null) {
			enemyParam.SoundsDead.ToList().ForEach(x => { 
                if (!string.IsNullOrEmpty(x)) {
				    audioDead = InitializeTTT.PlaySound (x);
			    }
			});
		}

		GetComponent<BoxCollider>().enabled = false;

		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 2.0f, gameObject.transform.position.z);

		IsActive = false;
		transform.eulerAngles = new Vector3(90, 0, 0);
		float from = -75f;
		float to = 255f;
		float force = 2.0f;

		// Enemies with a Spawn entry use the explosion child instead of debris and always vanish
		// after one second.
		if (enemyParam.Spawn != null) {

			ShowExplosion();	
			StartCoroutine(WaitAndDestroy(1f));

		} 
		else {

            if (!GameConstants.PerformanceSettings.DeadParts)
            {
                HideShadow(true);
                StartCoroutine(WaitAndDestroy(1.0f));
                return;
            }

            SetForcesToParts(this.transform.GetChild(0).gameObject, from, to, force);

            HideShadow (true);

			ChangeTutorialState();

			if (gameObject.transform.childCount > 0) {
				
				// For SPAWNED_DOWN, only the child named after the damage ID is shown. Other types
				// always show the first child, which SetForcesToParts has just configured.
				if(enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.SPAWNED_DOWN) {
					
					for(int i = 0; i < gameObject.transform.childCount; i++) {
						
						if(gameObject.transform.GetChild(i).gameObject.name.Equals(damageID)) {

							gameObject.transform.GetChild(i).gameObject.SetActive(true);
						}
					}
				} else {

					gameObject.transform.GetChild(0).gameObject.SetActive(true);
				}
			}

			// Falling god mode shortens the debris lifetime to one second for every ID except
			// Tits.
			if (GameConstants.isGodModeFalling && !enemyParam.ID.Equals("Tits")) {
				StartCoroutine(WaitAndDestroy(1.0f));
			} else {
				StartCoroutine(WaitAndDestroy(5.0f));
			}
		}
	}

	/// <summary>
	/// Parts are paired so each pair flies apart. With 5 parts, the pairs are (0,1) and (2,3), and
	/// part 4 is paired with itself, so its second write keeps the opposite angle.
	/// </summary>
	private void SetForcesToParts(GameObject parts, float from, float to, float force) {

		List<AddForce> listObjects = new List<AddForce>();

		foreach (AddForce v in parts.GetComponentsInChildren<AddForce>())
		{
			listObjects.Add(v);
		}

		for (int i = 0; i < listObjects.Count - 1 && listObjects.Count > 1; i += 2) {
			SetRandomDirectionToParts (listObjects [i], listObjects [i + 1], from, to, force);
		}
		
		if (listObjects.Count > 0 && listObjects.Count % 2 != 0) {
			SetRandomDirectionToParts (listObjects [listObjects.Count - 1], listObjects [listObjects.Count - 1], from, to, force);
		}
	}

	AddForce firstObj;
	AddForce secondObj;

	float angle = 0;
	float oppositeAngle = 0;

	/// <summary>
	/// Min and max are set equal, so each part gets a fixed push. With angle 0 and force 2, that is
	/// horizontal 2 and vertical 0.
	/// </summary>
	private void SetRandomDirectionToParts(AddForce firstObject, AddForce secondObject, float from, float to, float force) {

		firstObj = firstObject;
		secondObj = secondObject;

		angle = 0; oppositeAngle = 0;
		DefineOppositeDirrections (ref angle, ref oppositeAngle, from, to);

		float horisontalForce = Mathf.Cos(angle * Mathf.Deg2Rad) * force;
		float verticalForce = Mathf.Sin(angle * Mathf.Deg2Rad) * force;

		firstObj.HorisontalForceMin = horisontalForce;
		firstObj.HorisontalForceMax = horisontalForce;
		firstObj.VerticalForceMin = verticalForce;
		firstObj.VerticalForceMax = verticalForce;
		
		horisontalForce = Mathf.Cos(oppositeAngle * Mathf.Deg2Rad) * force;
		verticalForce = Mathf.Sin(oppositeAngle * Mathf.Deg2Rad) * force;

		secondObj.HorisontalForceMin = horisontalForce;
		secondObj.HorisontalForceMax = horisontalForce;
		secondObj.VerticalForceMin = verticalForce;
		secondObj.VerticalForceMax = verticalForce;
	}

	/// <summary>
	/// The first angle is drawn from -75 to 90 and the second from 90 to 255, which puts the two
	/// parts of a pair on opposite sides of 90 degrees.
	/// </summary>
	private void DefineOppositeDirrections(ref float first, ref float second, float from, float to) {

		first = Utils.RandomRange (from, 90.0f);

		second = Utils.RandomRange (90.0f, to);
	}

	public void HideShadow (bool hide) {

		if (shadowRenderer != null) {
			shadowRenderer.gameObject.SetActive (!hide);
		}
	}

	private IEnumerator WaitAndDestroy (float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Destroy(gameObject);
	}

	/// <summary>
	/// Scales rotation by frame time relative to 0.0333 seconds, and Lerp caps it at 1. At 60 fps
	/// about half of RotationSpeed is applied per frame, and slow frames never rotate more than the
	/// full value.
	/// </summary>
	private void Rotate ()
	{
		float coefficientSpeed = Mathf.Lerp(0, 1, Time.smoothDeltaTime / 0.0333f);

		transform.Rotate(new Vector3(0.0f, 0.0f, enemyParam.RotationSpeed * coefficientSpeed));
	}

	/// <summary>
	/// Leaving below the screen minimum destroys the enemy and tells the tutorial it got past.
	/// Destroy takes effect at the end of the frame, so the state change after it still runs.
	/// </summary>
	private void MoveToDirection () {

		myNewPos = transform.position + nextStep * enemyParam.Direction;
		transform.position = myNewPos;

		if(transform.position.z < GameConstants.Game.UnityScreenMin)
		{
			Destroy(gameObject);

			ChangeTutorialState();
		}
	}

	/// <summary>
	/// Moves right and down. The global flag is raised every frame and dropped only when this enemy
	/// leaves at the bottom or past x 1.6.
	/// </summary>
	private void MoveHorisontalEnemy()
	{
		transform.position = new Vector3(transform.position.x + nextStep, transform.position.y, transform.position.z - verticalStep);
		GameConstants.isHorisontalEnemyActive = true;
		if(transform.position.z < GameConstants.Game.UnityScreenMin || transform.position.x > 1.6f)
		{
			GameConstants.isHorisontalEnemyActive = false;
			Destroy(gameObject);
		}
	}

	private void ChangeTutorialState () {

		GameConstants.Tutorial.isEnemyOut = true;
	}

	/// <summary>
	/// The target is whichever of the two prefab paths does not match the parent's name. The found
	/// object is cached in the enemy field.
	/// </summary>
	private void MoveToEnemy()
	{
		var targetName = string.Empty;

		if (enemyParam.PrefabPath.Equals (gameObject.transform.parent.gameObject.name)) {
			targetName = enemyParam.PrefabPath1;
		} else {
			targetName = enemyParam.PrefabPath;
		}

		if (enemy == null) {
			enemy = GameObject.Find (targetName);
		}
		// With no target, the enemy is removed, except a Rocket that has already tracked once.
		// That Rocket keeps flying toward a new empty object 10 units forward, which becomes its
		// target.
		if (enemy == null) {
			
			GameObject go = new GameObject ();

			if (enemyParam.ID == "Rocket") {
				if (firstRocketShoot) {
					Destroy (gameObject);
					Destroy (go);
				} else {
					go.transform.position = transform.position + Vector3.forward * 10;
				}
			} else {
				Destroy (gameObject);
				Destroy (go);
			}
			enemy = go;
			return;
		}
		// Reaching this point means a real target exists, so later losses no longer remove a
		// Rocket.
		firstRocketShoot = false;
		ShowAnimation();

		AnimationDelay -= Time.deltaTime;

		if (shadowRenderer != null && spriteRenderer != null) {

			spriteRenderer.enabled = AnimationDelay <= 0;
			shadowRenderer.enabled = AnimationDelay <= 0;

			if (AnimationDelay > 0) {

				return;
			}
		}

		float nextStep = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);

        SetSpawnAngle();
		transform.position = Vector3.MoveTowards(transform.position, enemy.transform.position, nextStep);

		// MoveTowards lands exactly on the target once the step covers the remaining distance, so
		// this equality test does trigger.
		if (transform.position == enemy.transform.position) {

			ShowExplosion();
			StartCoroutine(WaitAndDestroy(1f));
		}
	}

	/// <summary>
	/// Turns from the parent's forward direction toward the target by at most nextStep radians.
	/// Because it starts from the parent each time, the turn does not build up across frames.
	/// </summary>
	private void SetSpawnAngle()
	{
		float nextStep = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);
		Vector3 targetDir = enemy.transform.position - transform.parent.transform.position;
		Vector3 newDir = Vector3.RotateTowards(transform.parent.transform.forward, targetDir, nextStep, 0.0f);
		transform.rotation = Quaternion.LookRotation(newDir);
	}

	/// <summary>
	/// Deactivating and reactivating the parent restarts its Animator. Visibility is restored after
	/// the current clip's length, or after 0.1 seconds when the parent has no Animator.
	/// </summary>
	void ShowAnimation () {

		if (!showAnimation)
			return;

		showAnimation = false;

		gameObject.transform.parent.gameObject.SetActive(false);
		gameObject.transform.parent.gameObject.SetActive(true);

		Animator animator = gameObject.transform.parent.GetComponent<Animator> ();

		if (animator != null) {

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			float clipTime = info.length;

			StartCoroutine (SetVisible(clipTime));

		} else {

			StartCoroutine (SetVisible(0.1f));
		}

		transform.GetChild (0).gameObject.SetActive (false);
	}

	/// <summary>
	/// Shows the shadow again and makes sure the parent is active once the spawn animation has had
	/// time to play.
	/// </summary>
	private IEnumerator SetVisible (float time) {

		yield return new WaitForSeconds (time);

		HideShadow (false);

		gameObject.transform.parent.gameObject.SetActive (true);
	}
}
