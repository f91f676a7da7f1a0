/*
 * Controls a player that climbs forward along z and drops back when no input is held, and keeps
 * its sprite animation, god-mode guard, floor progress and pickups in step with shared
 * GameConstants state. Update runs every frame: it stops or restarts the animation coroutines on
 * pause or game over, fades the guard, and then reads input and moves and clamps the player. The
 * walk and cut coroutines take turns: StartCut stops the walk loop, and Update starts it again
 * once no cut is queued. Trigger contacts with ropes, TruckMan and Scosser objects update floors,
 * items, achievements and challenges.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using JsonClasses;

public class Player : MonoBehaviour {
	
	private bool IsWalking = true;
	
	/// <summary>
	/// Set only when the player has been clamped at MinPosition, so the walk animation plays
	/// forward there instead of in reverse.
	/// </summary>
	private bool IsMinPos;
	/// <summary>
	/// True while the player is climbing; it sets the move direction, the frame delay and the frame
	/// order.
	/// </summary>
	private bool IsUpForward;
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer shadowRenderer;

	public GameObject guard;
	public SpriteRenderer guardSr;

	public BoxCollider boxCollider;

	/// <summary>
	/// Per-frame z displacements, recomputed in Update from deltaTime before
	/// CheckAndBlockPlayerPosition uses them.
	/// </summary>
	private float uptStep;
	private float downStep;
	private float startTouchPosition;
	private float endTouchPosition;
	private float guardAlphaTime = 3.0f;
	private float GuardModeCount;

	private Coroutine _WalkAnimation;
	private Coroutine CutAnimation;
	private Coroutine hideGuard;

	/// <summary>
	/// Number of cut plays still queued; each full pass of the cut frames consumes one.
	/// </summary>
	private int CutCount;
	
	public static Player Instance { get; private set; }

	/// <summary>
	/// Seconds during which input and movement are skipped after a pause or game over; Update sets
	/// it to 0.1.
	/// </summary>
	private float waitingTime;

	private int walkFrame;

	private float delayBetweenFrames;

	private bool justOnceK;
	private bool justOnceH;

	/// <summary>
	/// The setter stops any running walk coroutine before storing the new one, so assigning a fresh
	/// coroutine never leaves two walk loops running.
	/// </summary>
	Coroutine WalkAnimation
	{
		get { return _WalkAnimation; }
		set 
		{
			if(_WalkAnimation != null)
				StopCoroutine(_WalkAnimation);
			
			_WalkAnimation = value;
		}
	}

	private void Awake()
	{
		#region singleton init

		if (Instance == null)
		{
			Instance = this;
		}

		else if (Instance != this)
		{
			Destroy(gameObject);
		}

		#endregion

		if (guard != null){
			guard.SetActive(false);
		}
		
		// Speed is set before the run begins, so a speed item changes DEFAULT_SPEED for the whole
		// game.
		SetPlayerData();
		CalculateAchievements.Calculate(string.Empty, 1);
		
		GameConstants.isGameOver = false;
		
		GameOverChallengesControl.SetBeenArray();
	}

	private void Start()
	{
		// The walk loop runs until IsWalking is cleared or it is stopped; Update restarts it
		// whenever neither animation is running.
		WalkAnimation = StartCoroutine(StartWalkAnimation());

		TopPanelFillItself.gameStarted = true;
		
		// Benchmark mode fixes the random seed so runs repeat, and forces long energy and falling
		// god mode; FixedUpdate reapplies these values on every physics step so they never run
		// out.
		if(GameConstants.Benchmark){
			Random.InitState(123);
			GameConstants.isEnergy = true;
			GameConstants.EnergyTime = 1000;
			GameConstants.Speed.ENERGY_SPEED = 210;
			GameConstants.isGodModeFalling = true;
			GameConstants.GuardModeCount = 1000;
		}
	}

	private void FixedUpdate()
	{
		if(GameConstants.Benchmark){
			GameConstants.isEnergy = true;
			GameConstants.EnergyTime = 1000;
			GameConstants.Speed.ENERGY_SPEED = 210;
			GameConstants.isGodModeFalling = true;
			GameConstants.GuardModeCount = 1000;
		}
	}

	/// <summary>
	/// Logs four random values at 0, 1, 2 and 3 seconds, so the sequence drawn after a seed can be
	/// compared between runs.
	/// </summary>
	private void ProofRandomSeed(){		
		StartCoroutine(DelayedExecute(() => {
			Debug.Log("___START___");
			Debug.Log(UnityEngine.Random.Range(0, 100));
		}, 0));
		
		StartCoroutine(DelayedExecute(() => {
			Debug.Log(UnityEngine.Random.Range(0, 100));
		}, 1));
			
		StartCoroutine(DelayedExecute(() => {
			Debug.Log(UnityEngine.Random.Range(0, 100));
		}, 2));
		
		StartCoroutine(DelayedExecute(() => {
			Debug.Log(UnityEngine.Random.Range(0, 100));
			Debug.Log("___FINISH___");
		}, 3));
	}

	/// <summary>
	/// Waits delay seconds in game time and then invokes the action once.
	/// </summary>
	IEnumerator DelayedExecute(System.Action makeMe, float delay) {
		yield return new WaitForSeconds(delay);
		makeMe();
    }

	private void OnDestroy()
	{
		// Clears the benchmark flag so the next scene starts in normal play.
		GameConstants.Benchmark = false;
		
		if(WalkAnimation != null){
			StopCoroutine(WalkAnimation);
		}
	}

	/// <summary>
	/// Keyboard fallback: left or right snaps the side and climbs, up only climbs, and releasing
	/// all keys lets the player drop.
	/// </summary>
	private void WindowsControl()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor 
			|| Application.platform == RuntimePlatform.WindowsPlayer && !GameConstants.Benchmark)
		{
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
			{
				MovePlayerToLeft();
				IsUpForward = true;
			}

			else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
			{
				MovePlayerToRight();
				IsUpForward = true;
			}

			else if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
			{
				IsUpForward = true;
			}

			else
			{
				if (IsUpForward)
				{
					IsUpForward = false;
				}
			}
		}
	}

	/// <summary>
	/// Each pass shows one frame, waits, then steps the frame forward when climbing or held at the
	/// bottom, and backward while dropping.
	/// </summary>
	IEnumerator StartWalkAnimation()
	{
		walkFrame = 0;
		while (IsWalking)
		{
			delayBetweenFrames = IsUpForward ? GameConstants.Player.AnimationTimeBetweenUp : GameConstants.Player.AnimationTimeBetweenDown;
			
			// When dropping, energy mode uses the faster climbing delay; otherwise the delay is
			// divided by the speed item's factor, e.g. 0.1 s with a factor of 2 gives 0.05 s.
			if(!IsUpForward){
				if (GameConstants.isEnergy){
					delayBetweenFrames = GameConstants.Player.AnimationTimeBetweenUp;
				} else {
					var multiplier = 1f;
					var speedBonus = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.playerspeedmultiplier");
					if(speedBonus != null){
						multiplier = speedBonus.DegreeOfInfluence;
					}
					
					delayBetweenFrames = delayBetweenFrames / multiplier;
				}
			}

            if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.Climber)
            {
                if (ClimberAnimationControl.Instance != null)
                {
                    ClimberAnimationControl.Instance.SetParts(GameConstants.Player.WalkAnimatorMin + walkFrame, false);
                }
            }
            else
            {
                spriteRenderer.sprite = InitializeTTT.Instance.GetGamePlayersSprite(string.Format(GetWalkSprite(), GameConstants.Player.WalkAnimatorMin + walkFrame));
            }

            // The collider's y centre follows the current frame, and it is only read when the
            // table holds an entry for walkFrame.
            if (boxCollider != null && GameConstants.Player.BoxCollider != null && GameConstants.Player.BoxCollider.Length > walkFrame)
            {
                boxCollider.center = new Vector3(boxCollider.center.x, GameConstants.Player.BoxCollider[walkFrame], boxCollider.center.z);
            }

			// Floors the delay at about 30 frames per second, so a large speed factor cannot make
			// the frames flip faster.
			if (delayBetweenFrames <= 0.0333f)
			{
				delayBetweenFrames = 0.0333f;
			}

			yield return new WaitForSeconds(delayBetweenFrames);

			if(IsUpForward || IsMinPos)
			{
				walkFrame++;

				// walkFrame wraps between WalkAnimatorMin and WalkAnimatorMax in both directions.
				if (walkFrame > GameConstants.Player.WalkAnimatorMax)
				{
					walkFrame = GameConstants.Player.WalkAnimatorMin;
				}
			}

			else
			{
				walkFrame--;

				if (walkFrame < GameConstants.Player.WalkAnimatorMin)
				{
					walkFrame = GameConstants.Player.WalkAnimatorMax;
				}
			}
		}
	}

	private string GetCutSprite()
    {
        return GameConstants.Player.WalkAnimator;
    }

	private string GetWalkSprite()
    {
        return GameConstants.Player.WalkAnimator;
    }
	
	/// <summary>
	/// Plays frames CutAnimatorMin up to CutAnimatorMax minus one for each queued cut; with Min 0,
	/// Max 4 and CutCount 2 that is eight frames. Clearing CutAnimation at the end lets Update
	/// start the walk loop again.
	/// </summary>
	IEnumerator StartCutAnimation()
	{
		int index = GameConstants.Player.CutAnimatorMin;
		
		while(CutCount > 0){
			while (index < GameConstants.Player.CutAnimatorMax)
			{
                if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.Climber)
                {
                    if (ClimberAnimationControl.Instance != null)
                    {
                        ClimberAnimationControl.Instance.SetParts(index, true);
                    }
                }
                else
                {
                    spriteRenderer.sprite = InitializeTTT.Instance.GetGamePlayersSprite(string.Format(GetCutSprite(), index));
                }

                yield return new WaitForSeconds(GameConstants.Player.AnimationTimeBetweenCut);
                index++;
            }

            CutCount--;
            index = GameConstants.Player.CutAnimatorMin;
        }

        CutAnimation = null;		
	}
	
	/// <summary>
	/// A character with CutAnimatorMax of 0 has no cut frames, so the call does nothing.
	/// </summary>
	public void StartCut(){

        if (GameConstants.Player.CutAnimatorMax == 0)
        {
			return;
		}
		
		if(WalkAnimation != null){
			IsWalking = false;
			StopCoroutine(WalkAnimation);
			WalkAnimation = null;
		}

		// Cuts made while one is playing are only counted, and the running coroutine plays them
		// one after another.
		CutCount++;

		if (CutAnimation == null) {
			CutAnimation = StartCoroutine (StartCutAnimation ());
		}
	}
	
	void Update()
	{
		if (GameConstants.isGameOver || GameConstants.Tutorial.isPaused)
        {
			// On pause or game over both coroutines are stopped once and the queue is emptied; on
			// later frames both are null, so this block is skipped and the early return below
			// applies.
			if (WalkAnimation != null || CutAnimation != null)
            {
				if (WalkAnimation != null)
					StopCoroutine(WalkAnimation);

				WalkAnimation = null;

				if (CutAnimation != null)
					StopCoroutine(CutAnimation);

				CutAnimation = null;
				CutCount = 0;
				IsWalking = false;
				
				InitializeTTT.Instance.StopShieldSound();

				waitingTime = 0.1f;
				return;
			}
		}
		
		// Resuming play, or finishing the cut queue, starts a fresh walk loop.
		if (!GameConstants.isGameOver && !GameConstants.Tutorial.isPaused && WalkAnimation == null && CutAnimation == null)
        {
			IsWalking = true;
			WalkAnimation = StartCoroutine(StartWalkAnimation());
		}

		if (GameConstants.isGameOver || GameConstants.Tutorial.isPaused) {
			waitingTime = 0.1f;
			return;
		}
		
		// The guard sprite is shown at full opacity while god mode holds and hidden when it ends;
		// a fade starts when falling guard charges are used up, the shield time falls to
		// GuardFinishTime, or a revive is active.
		if (guard != null && guardSr != null){
			if (!guard.activeSelf && Utils.IsGodMode()){
				guard.SetActive(true);

				guardSr.color = new Color(1, 1, 1, 1);
				InitializeTTT.Instance.PlayShieldSound();
			} else if (guard.activeSelf && !Utils.IsGodMode()){
				guard.SetActive(false);
				InitializeTTT.Instance.StopShieldSound();
			}
			
			if(hideGuard == null){
				if (
					GameConstants.isGodModeFalling && GameConstants.GuardModeCount <= 0 
					|| GameConstants.isGodModeShield && GameConstants.GodModeShieldTime <= GameConstants.GuardFinishTime
					|| GameConstants.isGodModeRevive
				){
					hideGuard = StartCoroutine(HideGuard());
				} else if(Utils.IsGodMode() ){
					guardSr.color = new Color(1, 1, 1, 1);
				}
			}
		}
		
		if (shadowRenderer != null && spriteRenderer != null)
		{
			// The shadow copies the current sprite every frame, so it matches walk and cut frames
			// alike.
			shadowRenderer.sprite = spriteRenderer.sprite;
		}

		GameConstants.Statistics.GameTime += Time.deltaTime;
		GameConstants.OneGameStatistics.GameTime += Time.deltaTime;
		uptStep = Time.deltaTime * Utils.GetNewPLayerPosition(GameConstants.Player.UpSpeed);
		downStep = Time.deltaTime * Utils.GetNewPLayerPosition(GameConstants.Player.DownSpeed);

		// After a pause, input and movement wait until 0.1 s of frame time has passed, e.g. about
		// six frames at 60 fps.
		if ((waitingTime -= Time.deltaTime) < 0)
		{
			waitingTime = 0;
		}

		else
		{
			return;
		}

		CheckControls();
		CheckSwipeUp();
		CheckAndBlockPlayerPosition();
	}
	
	/// <summary>
	/// Fades the guard alpha from 1 to 0 over GuardFinishTime; with a time of 2 s the alpha is 0.5
	/// after 1 s. It ends early if the guard is hidden or god mode ends, and clearing hideGuard
	/// lets Update start a new fade.
	/// </summary>
	IEnumerator HideGuard()
	{
		float HideGuardTime = GameConstants.GuardFinishTime;

		while (HideGuardTime > 0 && (guard.activeSelf && Utils.IsGodMode()))
		{
			HideGuardTime -= Time.deltaTime;

			float alpha = HideGuardTime / GameConstants.GuardFinishTime;

			guardSr.color = new Color(1, 1, 1, alpha);

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
		
		hideGuard = null;
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.name.Equals("Rope"))
		{
			if (!GameConstants.Tutorial.isComplete)
			{
				return;
			}
			
			// The rope's parent object name is its floor number; Convert.ToInt32 throws
			// FormatException if that name is not numeric.
			int floor = System.Convert.ToInt32(collider.gameObject.transform.parent.gameObject.name);
				
			// Only new floors count: with MaxFloor 10 and a rope on floor 12, the challenge and
			// TotalFloors both get 2 and MaxFloor becomes 12.
			if (floor > GameConstants.MaxFloor){
				ChallengeUtils.CheckChallenge(
					JsonClasses.Challenge.ACTION.Collect,
					"Floor",
					floor - GameConstants.MaxFloor,
					true,
					true
				);

				if (GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads1_floor250
					|| GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads1_floor500
					|| GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads2_floor250
					|| GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads2_floor100
					|| GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads3_floor100
					|| GameConstants.Ads.experimentID == GameConstants.Ads.Experiment.expads3_floor1005d) {
					GameConstants.Ads.FloorCntr++;
				}

				GameConstants.Statistics.TotalFloors += floor - GameConstants.MaxFloor;
				GameConstants.MaxFloor = floor;
				
				// The record sound plays once per run, only once the new floor is at least two
				// above a best floor greater than 1, e.g. best 10 and MaxFloor 12.
				if (GameConstants.BestFloor > 1 && GameConstants.BestFloor < GameConstants.MaxFloor - 1)
				{
					if (GameConstants.isBestFloorSound)
					{
						GameConstants.isBestFloorSound = false;
						
						if (GameConstants.Tutorial.isComplete)
						{
							InitializeTTT.PlaySound("Sounds/new_record3");
							CalculateAchievements.ShowAchievementEffect("Textures/UI/GameOver/best");
						}
					}
				}

				int starCount = 1;
				
				if (Thrower.Instance != null)
				{
					Thrower.Instance.ThrowStars(starCount, Utils.FromWorldToUI(transform.position));
				}
				
				// Refreshes the UI if one exists; nothing is written to storage here.
				SaveAndUpdateData();
			}
		}
		
		// Tutorial pickups: the justOnce flags allow each of them once per Player instance, and
		// the achievement is counted only while its quantity is still 0.
		if (!GameConstants.Tutorial.isComplete) {
			if (collider.gameObject.name.Equals ("TruckMan") && !justOnceK) {

				justOnceK = true;
				GameConstants.Tutorial.haveKatana = true;
				
				// The touched object is swapped for the "2" prefab under the grandparent; the
				// whole parent is destroyed, not just the collider.
				GameObject truckMan = Instantiate(Resources.Load("Prefabs/TruckMan/Truckman2"), collider.gameObject.transform.parent.gameObject.transform.parent) as GameObject;
				truckMan.name = "TruckMan";

				Destroy (collider.gameObject.transform.parent.gameObject);

				GameConstants.isKatanaEnabled = true;

				if (CalculateAchievements.achievementsList.achievementsList.Any(
					x => x.ID == "Katana" && x.Quantity == 0)
				   )
				{
					CalculateAchievements.Calculate ("Katana", 1);
				}

				GameConstants.Achievements.FirstKatana = true;
				
				GameConstants.isTruckManShowed = true;

				// A slot of 0 is raised to 1 so the item is usable after the tutorial.
				if (GameConstants.KatanaSlot == 0)
				{
					GameConstants.KatanaSlot = 1;
				}

				if (InitializeTTT.Instance != null)
				{
					InitializeTTT.PlaySound("Sounds/take_sword");
				}
			}

			if (collider.gameObject.name.Equals ("Scosser") && !justOnceH) {

				justOnceH = true;
				GameConstants.Tutorial.haveHelmet = true;

				// Unlike TruckMan, the helmet prefab is placed under the collider's parent and
				// only the collider's object is destroyed.
				GameObject scosser = Instantiate(Resources.Load("Prefabs/Scosser/Scosser2"), collider.gameObject.transform.parent.transform) as GameObject;
				scosser.name = "Scosser";

				Destroy (collider.gameObject);

				GameConstants.isHelmetEnabled = true;

				if (CalculateAchievements.achievementsList.achievementsList.Any(
					x => x.ID == "Helmet" && x.Quantity == 0)
				   ) {
					CalculateAchievements.Calculate ("Helmet", 1);
				}

				GameConstants.Achievements.FirstHelmet = true;
				
				GameConstants.isScosserShowed = true;
				
				if (GameConstants.HelmetSlot == 0)
				{
					GameConstants.HelmetSlot = 1;
				}
				
				if (InitializeTTT.Instance != null)
				{
					InitializeTTT.PlaySound("Sounds/take_helm");
				}
			}
		}

		// After the tutorial, a TruckMan contact counts only while isTruckManShowed is false, and
		// each pickup adds one katana to the inventory, its slot and both statistics totals.
		if (collider.gameObject.name.Equals("TruckMan") && !GameConstants.isTruckManShowed && GameConstants.Tutorial.isComplete)
		{
			GameObject truckMan = Instantiate(Resources.Load("Prefabs/TruckMan/Truckman2"), collider.gameObject.transform.parent.gameObject.transform.parent) as GameObject;
			truckMan.name = "TruckMan";

			Destroy(collider.gameObject.transform.parent.gameObject);

			GameConstants.isKatanaEnabled = true;

			GameConstants.Achievements.FirstKatana = true;
			CalculateAchievements.Calculate ("Katana", 1);
			GameConstants.isTruckManShowed = true;

			GameConstants.Katana++;
			GameConstants.KatanaSlot++;
			GameConstants.Statistics.KatanasCntr++;
			GameConstants.OneGameStatistics.KatanasCntr++;

			SaveAndUpdateData();

			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Katana", 1, true, true);
		}

		// Same flow as the katana pickup, but for helmets, gated by isScosserShowed.
		if (collider.gameObject.name.Equals("Scosser") && !GameConstants.isScosserShowed && GameConstants.Tutorial.isComplete)
		{
			GameObject scosser = Instantiate(Resources.Load("Prefabs/Scosser/Scosser2"), collider.gameObject.transform.parent.transform) as GameObject;
			scosser.name = "Scosser";

			Destroy(collider.gameObject);

			GameConstants.isHelmetEnabled = true;

			GameConstants.Achievements.FirstHelmet = true;
			CalculateAchievements.Calculate ("Helmet", 1);
			GameConstants.isScosserShowed = true;

			GameConstants.Helmet++;
			GameConstants.HelmetSlot++;
            GameConstants.Statistics.HelmetCntr++;
            GameConstants.OneGameStatistics.HelmetCntr++;

            SaveAndUpdateData();

			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Helmet", 1, true, true);
		}
	}

	private void SaveAndUpdateData()
	{
		if (GameUI.Instance != null)
		{
			GameUI.Instance.UpdateData();
		}
	}

	/// <summary>
	/// Scales the base speed by the active speed item, e.g. DefaultSpeed 5 with a factor of 1.5
	/// gives 7.5, and 1 when no item is worn.
	/// </summary>
	void SetPlayerData()
	{
		float multiplier = 1;
		var speedBonus = GameConstants.WearbaleItems.activeSkills.Find (x => x.Id == "itemskill.playerspeedmultiplier");
		
		if(speedBonus != null){
			multiplier = speedBonus.DegreeOfInfluence;
		}

		GameConstants.Speed.DEFAULT_SPEED = GameConstants.Player.DefaultSpeed * multiplier;
	}
	
	/// <summary>
	/// Moves along z by this frame's step and clamps to the range between MinPosition and
	/// MaxPosition; IsMinPos is cleared first, so it stays true only while the player is pressed
	/// against the bottom.
	/// </summary>
	void CheckAndBlockPlayerPosition()
    {
		IsMinPos = false;
		
		if (IsUpForward) 
		{
			transform.position = transform.position + uptStep * Vector3.forward;

			if (transform.position.z > GameConstants.Player.MaxPosition)
			{
				// During tutorial step 3, reaching the top marks the enemy as out.
				if (!GameConstants.Tutorial.isComplete)
				{
                    if (GameConstants.Tutorial.isStep2Complete && !GameConstants.Tutorial.isStep3Complete)
                    {
                        GameConstants.Tutorial.isEnemyOut = true;
                    }
                }

				transform.position = new Vector3(transform.position.x, transform.position.y, GameConstants.Player.MaxPosition);
			}
		} 
		
		else 
		{
			transform.position = transform.position + downStep * Vector3.forward;

			if (transform.position.z < GameConstants.Player.MinPosition)
			{
				IsMinPos = true;
				
				transform.position = new Vector3(transform.position.x, transform.position.y, GameConstants.Player.MinPosition);
			}
		}
	}

	/// <summary>
	/// The sides are discrete: x snaps to the negative or positive X_Indent, and the rotation flips
	/// the sprite to face the wall.
	/// </summary>
	public void MovePlayerToLeft()
	{
		transform.position = new Vector3(-GameConstants.Player.X_Indent, transform.position.y, transform.position.z);
		transform.eulerAngles = new Vector3(270, 180, 0);
	}

	public void MovePlayerToRight()
    {
		transform.position = new Vector3(GameConstants.Player.X_Indent, transform.position.y, transform.position.z);
		transform.eulerAngles = new Vector3(90, 0, 0);
	}

	void SetPlayerLeftRightPosition()
	{
		if (GameConstants.Tutorial.isTouchDisabled 
			|| GameConstants.Benchmark)
        {
			return;
		}
		
		// The touch side picks the wall, e.g. on a 1080 px wide screen x below 540 moves left.
		if (Input.mousePosition.x < Screen.width / 2) 
		{ 
			MovePlayerToLeft();
		} 
		
		else 
		{		
			MovePlayerToRight();
		}
	}

	/// <summary>
	/// Input priority: Escape pause first, then a tutorial touch lock forces a drop, then a held
	/// touch or mouse climbs and picks a side, then Windows keys, and otherwise the player drops.
	/// </summary>
	void CheckControls()
	{
		if (GameConstants.Benchmark){
			return;
		}
	
		if (Input.GetKeyDown(KeyCode.Escape) && GameConstants.Tutorial.isComplete && GameUI.Instance != null)
		{
			GameUI.Instance.OnPause();
		}
		
		if (GameConstants.Tutorial.isTouchDisabled)
        {
			IsUpForward = false;
		}

		else if (Input.GetKey(KeyCode.Mouse0) && IsTouchEnabled())
		{
			IsUpForward = true;
			
			SetPlayerLeftRightPosition();
		}
		
		else if (Application.platform == RuntimePlatform.WindowsEditor 
			|| Application.platform == RuntimePlatform.WindowsPlayer)
		{
			WindowsControl();
			// IsUpForward is left to WindowsControl, which keeps it unchanged while a side or up
			// key is held.
			return;
		}
		
		else 
		{
			IsUpForward = false;
		}
	}

	bool IsTouchEnabled()
    {
		if (GameConstants.Tutorial.isComplete)
        {
			return true;
		}

		// During the tutorial, presses within 60 px of the left or top edge are ignored
		// (mousePosition has its origin at the bottom left), e.g. y must stay below 1860 on a 1920
		// px tall screen.
		return !GameConstants.Tutorial.isPaused
                            && (Input.mousePosition.x > 60 && Input.mousePosition.y < Screen.height - 60);
	}

	void CheckSwipeUp()
    {
		if (!GameConstants.Tutorial.isComplete)
        {
			return;
		}
		
		if (!GameConstants.Tutorial.isComplete || GameConstants.Benchmark)
        {
			return;
		}
		
		// Each touch's start height is kept across frames until it ends; with several touches, the
		// latest Began overwrites the stored start.
		for (int i = 0; i < Input.touchCount; ++i) 
		{
			Touch touch = Input.GetTouch(i);

			if (touch.phase == TouchPhase.Began) 
			{
				startTouchPosition = touch.position.y;
			} 
			
			else if (touch.phase == TouchPhase.Ended) 
			{
				endTouchPosition = touch.position.y;

				// A swipe counts when it rises more than a seventh of the screen height (integer
				// division, so 274 px on a 1920 px screen).
				if (endTouchPosition > startTouchPosition + Screen.height / 7)
				{
					// One energy is spent unless a revive is pending; the revive flag is cleared
					// by any long swipe, so the first swipe after a revive uses no energy.
					if (GameConstants.Energy > 0 && !GameConstants.isRevive)
					{
						GameConstants.Energy--;

						GameConstants.isEnergy = true;

						// Energy lasts the base time plus the bonus bought in the shop.
						GameConstants.EnergyTime = GameConstants.DefaultEnergyTime + GameConstants.Shop.EnergyTime;
						GameConstants.Speed.ENERGY_SPEED = GameConstants.Speed.DEFAULT_ENERGY_SPEED;
						
						if (GameUI.Instance != null)
						{
							GameUI.Instance.UpdateData();
							GameUI.Instance.ShowEnergyEffect();
						}
					}

					GameConstants.isRevive = false;
				}
			}
		}
	}

	/// <summary>
	/// In the tutorial the scene goes back to the main menu; otherwise the game is marked over with
	/// the player as the cause, challenges and data are saved, and then the death screen is shown.
	/// </summary>
	void GameOver()
    {
		if (!GameConstants.Tutorial.isComplete)
        {
			SceneManager.LoadScene("MainMenu");
		} 
		
		else 
		{
			GameConstants.isGameOver = true;
			GameConstants.WasKilledBy = "Self";

			ChallengeUtils.SaveChallenges();
			ToTheTop.SaveLoadData.SaveData();

			if (DeadUI.Instance != null)
			{
				DeadUI.Instance.ShowDeadUI(GameConstants.WasKilledBy);
			}
		}
	}
}
