/*
 * Animates the alpha of UI Graphic components, either over a fixed time or by how far one
 * transform has closed on another. Requests go through the ChangeTransparencyExtension methods to
 * the single Instance. That instance runs each animation on InitializeTTT.Instance and stores it
 * in _transparencyRoutines under the graphic's transform ID. A new request for the same graphic
 * stops the running animation and replaces its entry, so the newest call wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SmoothTransparencyChangeEffects : MonoBehaviour {

	public static SmoothTransparencyChangeEffects Instance {get; private set;}


	protected float _pause = 0.001f;
	protected Dictionary<int, Coroutine> _transparencyRoutines = new Dictionary<int, Coroutine>();

	// Use this for initialization
	void Awake () {
		if(Instance != null)
			return;

		Instance = this;
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SmoothChangeTransparencyByDistance(Graphic changeMe, Transform iMove, Transform targetPosition, float endAlpha, System.Action makeMe)
	{
		Awake();
		try
		{
			// When no routine is stored, the lookup throws KeyNotFoundException, which the empty
			// catch absorbs.
			InitializeTTT.Instance.StopCoroutine(_transparencyRoutines[changeMe.transform.GetInstanceID()]);
		}
		catch(System.Exception ex)
		{}

		var startAlpha = changeMe.color.a;
		

		var mover = InitializeTTT.Instance.StartCoroutine(SmoothChangeTransparency(changeMe, iMove, targetPosition, startAlpha, endAlpha, makeMe));
		AddMeToList(changeMe.transform, mover);
	}


	public void SmoothChangeTransparencyByTime(Graphic changeMe, float endAlpha, float forTime)
	{
		Awake();
		try
		{
			InitializeTTT.Instance.StopCoroutine(_transparencyRoutines[changeMe.transform.GetInstanceID()]);
		}
		catch(System.Exception ex)
		{}

		var startAlpha = changeMe.color.a;


		var mover = InitializeTTT.Instance.StartCoroutine(SmoothChangeTransparencyByTimeCor(changeMe, startAlpha, endAlpha, forTime));
		AddMeToList(changeMe.transform, mover);
	}


	void DeleteMeFromList(Transform me)
	{
		_transparencyRoutines.Remove(me.GetInstanceID());
	}

	void DeleteMeFromList(int me)
	{
		_transparencyRoutines.Remove(me);
	}

	void AddMeToList(Transform me, Coroutine routine)
	{
		_transparencyRoutines[me.GetInstanceID()] = routine;
	}

	bool AmIExistInList(Transform me)
	{
		return _transparencyRoutines.ContainsKey(me.GetInstanceID());
	}


	IEnumerator SmoothChangeTransparencyByTimeCor(Graphic changeMe, float startAlpha, float endAlpha, float forTime)
	{
		var startColor = changeMe.color;

		var id = changeMe.transform.GetInstanceID();

		var startTime = Time.time;
		var deltaTime = Time.time - startTime;


		// Alpha follows elapsed scaled time, and Mathf.Lerp clamps the fraction, so the last pass
		// sets endAlpha exactly. For example, fading from 1 to 0 over 2 s gives 0.5 at 1 s.
		while(deltaTime < forTime)
		{
			deltaTime = Time.time - startTime;
			var fractJourney = deltaTime / forTime;

			changeMe.color = new Color(changeMe.color.r, changeMe.color.g, changeMe.color.b, 
				Mathf.Lerp(startAlpha, endAlpha, fractJourney));
			

			yield return new WaitForSeconds(_pause);
		}

		DeleteMeFromList(id);
	}

	IEnumerator SmoothChangeTransparency(Graphic changeMe, Transform iMove, Transform targetPosition, float startAlpha, float endAlpha, System.Action makeMe)
	{

		float startDistance = Vector3.Distance(iMove.transform.position, targetPosition.transform.position);
		float currentDistance = Vector3.Distance(iMove.transform.position, targetPosition.transform.position);

		float passedDistance = startDistance - currentDistance;

		// The ID is read up front so the entry can be removed at the end without touching changeMe
		// again.
		var id = changeMe.transform.GetInstanceID();

		while(targetPosition != null && iMove != null && iMove.transform != null && Vector3.Distance(iMove.position, targetPosition.position) > 0.5f)
		{
			// If the mover has got farther away than where it started, the reference distance
			// grows, so later fractions do not go negative.
			if(currentDistance > startDistance)
				startDistance = currentDistance;

			currentDistance = Vector3.Distance(iMove.transform.position, targetPosition.transform.position);
			passedDistance = startDistance - currentDistance;
			// This is the fraction of the distance covered: starting at 10 and now at 4 gives 0.6,
			// so a fade from 1 to 0 sets alpha to 0.4.
			var fractJourney = passedDistance / startDistance;

			changeMe.color = new Color(changeMe.color.r, changeMe.color.g, changeMe.color.b, 
				Mathf.Lerp(startAlpha, endAlpha, fractJourney));
			
			// WaitForSeconds uses scaled time and would not resume while the game is paused, so at
			// timeScale 0 the routine yields once per frame instead.
			if(Time.timeScale == 0)
			{
				yield return null;
			}	
			else
				yield return new WaitForSeconds(_pause);
		}

		// The loop stops within 0.5 units, so alpha may not reach endAlpha before the entry is
		// removed and makeMe runs.
		DeleteMeFromList(id);

		if(makeMe != null)
			makeMe();
	}


}

public static class ChangeTransparencyExtension
{
	public static void SmoothChangeTransparency(this Graphic changeMe, Transform iMove, Transform targetPosition, float endAlpha, System.Action makeMe = null)
	{


		if(SmoothTransparencyChangeEffects.Instance != null)
		{
			try
			{
				// Any exception from the call, such as one caused by a null graphic, is swallowed
				// here.
				SmoothTransparencyChangeEffects.Instance.SmoothChangeTransparencyByDistance(changeMe, iMove, targetPosition, endAlpha, makeMe);
			}
			catch(System.Exception ex)
			{
			}
		}
	}

	public static void SmoothChangeTransparency(this Graphic changeMe, float endAlpha, float forTime)
	{
		if(SmoothTransparencyChangeEffects.Instance != null)
		{
			try
			{
				SmoothTransparencyChangeEffects.Instance.SmoothChangeTransparencyByTime(changeMe, endAlpha, forTime);
			}
			catch(System.Exception ex)
			{
			}
		}
	}
}
