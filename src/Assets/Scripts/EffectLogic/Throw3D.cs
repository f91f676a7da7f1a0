/*
 * Emits coin and skull particle bursts tied to item skills. Awake removes each particle system
 * whose skills are inactive, and removes the whole object when
 * GameConstants.PerformanceSettings.Effects is off. A coin throw places the coin emitter from the
 * player's local position and points it at the 3D camera. It then opens a one-second emission
 * window and drifts the emitter along -z for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Throw3D : MonoBehaviour {

	public static Throw3D Instance;

	public ParticleSystem coinsPS;
	public ParticleSystem skullPS;

	protected ParticleSystem _starsPS;

	protected float distanceCoeff = 12f;

	public Camera myCamera3d;

	Vector3 downDir = -Vector3.forward;
	protected Transform coinsPsTrans;
	// Use this for initialization
	void Awake () 
	{
		Instance = this;
		coinsPsTrans = coinsPS.transform;

		DestroyIfNeed();

		if(!GameConstants.PerformanceSettings.Effects)
		{
			Destroy(gameObject);
		}
	}

	void DestroyIfNeed()
	{
		if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.revenueforeverycut"))
		{
			if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.revenueforeverycutpxsword"))
			{
				// The coin emitter stays if either revenue skill is active.
				Destroy(coinsPS.gameObject);
			}
		}

		if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.additionalblood"))
		{

			Destroy(skullPS.gameObject);
		}
	}
	
	public static void ThrowSkulls()
	{
		if(Instance != null)
		{
			Instance.ThrowSkullDyn();
        }
	}

    public static void ThrowCountMoney(int count)
    {
        if (Instance != null)
        {
            Instance.ThrowMoneyCountDyn(count);
        }
    }

    void ThrowSkullDyn()
	{
        // After Destroy, Unity's null check is true for skullPS, so an emitter that was removed is
        // skipped.
        if (Instance == null || skullPS == null || Player.Instance == null)
			return;

		var count = 1;

		skullPS.Emit(count);
	}

    public void ThrowMoneyCountDyn(int count)
    {
        if (Instance == null || coinsPS == null || Player.Instance == null)
            return;

        coinsPsTrans.localEulerAngles = new Vector3(-90f, 180f, 0f);
        // The player's x and z are scaled by distanceCoeff (12), so a player at local x 2 puts the
        // emitter at x 24, with y fixed at -80.
        coinsPsTrans.localPosition = new Vector3(Player.Instance.transform.localPosition.x * distanceCoeff, -80f, Player.Instance.transform.localPosition.z * distanceCoeff);

        coinsPsTrans.LookAt(myCamera3d.transform);

        // Stopping the previous timer and mover lets a new throw restart the one-second window
        // instead of having it cut short by the old one.
        if(stopMoneyCor != null)
            StopCoroutine(stopMoneyCor);

        if(moneyMover != null)
            StopCoroutine(moneyMover);

        stopMoneyCor = EmitForTime(coinsPS, 1f);
        coinsPS.Emit(new ParticleSystem.EmitParams(), 10);
        moneyMover = StartMoveMe(coinsPsTrans, 1f);
    }

    Coroutine StartMoveMe(Transform me, float forTime)
    {
        return StartCoroutine(MoveMeCor(me, forTime));
    }

    IEnumerator MoveMeCor(Transform me, float forTime)
    { 
        float startTime = Time.time;
        float deltaTime = 0;

        while (deltaTime < forTime)
        {
            deltaTime = Time.time - startTime;

            // Each frame, the emitter shifts along -z by Utils.GetNextStep() times 12.
            me.position += Utils.GetNextStep() * distanceCoeff * downDir;
            yield return null;
        }
    }

    Coroutine stopMoneyCor;
    Coroutine moneyMover;
    Coroutine EmitForTime(ParticleSystem ps, float time)
    {
        var em = ps.emission;
        em.enabled = true;
        return StartCoroutine(DelayedExecute(() =>
        {
            em.enabled = false;
        }, time));
    }

    IEnumerator DelayedExecute(System.Action makeMe, float delay)
    {
        yield return new WaitForSeconds(delay);

        makeMe();
    }



    void Start () {
		
	}

    // Update is called once per frame
    void Update () {
		
	}
}
