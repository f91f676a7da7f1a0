/*
 * Moves transforms toward a point or another transform over time, either with SmoothDamp easing or
 * with a linear interpolation on unscaled time. The MoveExtension methods forward to the single
 * Instance. That instance starts each move coroutine on InitializeTTT.Instance and records it in
 * _moveRoutines under the moving transform's instance ID. Each coroutine removes its own entry
 * when it ends, which lets a later request for the same transform start. A request for a transform
 * that already has an entry is ignored unless force stops the running move first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmoothMoveEffects : MonoBehaviour {

	/// <summary>
	/// Holds one running move per transform, keyed by GetInstanceID. A present key blocks any new
	/// move that is not forced.
	/// </summary>
	protected Dictionary<int, Coroutine> _moveRoutines = new Dictionary<int, Coroutine>();
	public static SmoothMoveEffects Instance = null;

	// Use this for initialization
	void Awake () {
		// The first instance to wake keeps the static slot, and later ones leave it unchanged.
		if(Instance != null)
			return;

		Instance = this;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StopMoveRoutine(Transform moveMe)
	{
		var forceKey = moveMe.GetInstanceID();
		if(_moveRoutines.ContainsKey(forceKey))
		{
			// The coroutine was started on InitializeTTT.Instance, and Unity only stops a
			// coroutine through the MonoBehaviour that started it.
			InitializeTTT.Instance.StopCoroutine(_moveRoutines[forceKey]);
			_moveRoutines.Remove(forceKey);
		}
	}

	public void SmoothMove(Transform moveMe, Vector3 targetPosition, float smoothTime, float startDelay, bool force, bool linear)
	{
		Awake();

		if(force)
		{
			var forceKey = moveMe.GetInstanceID();
			if(_moveRoutines.ContainsKey(forceKey))
			{
				InitializeTTT.Instance.StopCoroutine(_moveRoutines[forceKey]);
				_moveRoutines.Remove(forceKey);
			}
		}

		// Without force, an existing entry means this call does nothing.
		if(!AmIExistInList(moveMe))
		{
			Coroutine mover;
			if(!linear)
				mover= InitializeTTT.Instance.StartCoroutine(MoveToTargetCor(moveMe, targetPosition, smoothTime, startDelay));
			else
				mover = InitializeTTT.Instance.StartCoroutine(MoveToTargetCorLinear(moveMe, targetPosition, smoothTime, startDelay));
			

			AddMeToList(moveMe, mover);
		}
	}

	public void SmoothMove(Transform moveMe, Transform targetPosition, float smoothTime, float startDelay, bool force, bool linear)
	{
		Awake();

		if(force)
		{
			var forceKey = moveMe.GetInstanceID();
			if(_moveRoutines.ContainsKey(forceKey))
			{
				if(_moveRoutines != null)
					InitializeTTT.Instance.StopCoroutine(_moveRoutines[forceKey]);

				_moveRoutines.Remove(forceKey);
			}
		}

		if(!AmIExistInList(moveMe))
		{
			Coroutine mover;
			// SmoothDamp steps by scaled delta time, so when Time.timeScale is 0 this overload
			// falls back to the linear mover, which runs on unscaled time.
			if(!linear && Time.timeScale != 0)
				mover= InitializeTTT.Instance.StartCoroutine(MoveToTargetCor(moveMe, targetPosition, smoothTime, startDelay));
			else
				mover = InitializeTTT.Instance.StartCoroutine(MoveToTargetCorLinear(moveMe, targetPosition, smoothTime, startDelay));
			

			AddMeToList(moveMe, mover);
		}
	}

	void DeleteMeFromList(Transform me)
	{
		_moveRoutines.Remove(me.GetInstanceID());
	}

	void AddMeToList(Transform me, Coroutine routine)
	{
		_moveRoutines.Add(me.GetInstanceID(), routine);
	}


	bool AmIExistInList(Transform me)
	{
		return _moveRoutines.ContainsKey(me.GetInstanceID());
	}

	IEnumerator MoveToTargetCorLinear(Transform moveMe, Vector3 targetPosition, float smoothTime, float startDelay)
	{
		yield return new WaitForSeconds(startDelay);

		if(moveMe == null)
		{
			DeleteMeFromList(moveMe);
			yield break;
		}

		Vector3 startPosition = moveMe.transform.position;
		var startTime = Time.unscaledTime;
		var deltaTime = Time.unscaledTime - startTime;

		var forceExit = false;

		// fractJourney can pass 1 on the last frame, and Vector3.Lerp clamps it, so the transform
		// lands exactly on the target. For example, a smoothTime of 0.5 with 0.6 s elapsed gives
		// 1.2, which is clamped to 1.
		while(deltaTime < smoothTime && !forceExit)
		{
			deltaTime = Time.unscaledTime - startTime;
			var fractJourney = deltaTime / smoothTime;

			if(moveMe != null)
			{
				moveMe.transform.position = Vector3.Lerp(startPosition, targetPosition, fractJourney);
			}
			else
			{
				forceExit = true;
				DeleteMeFromList(moveMe);
			}
			
			yield return null;
		}

		DeleteMeFromList(moveMe);
	}

	IEnumerator MoveToTargetCorLinear(Transform moveMe, Transform targetPosition, float smoothTime, float startDelay)
	{
		yield return new WaitForSeconds(startDelay);

		if(moveMe == null || targetPosition == null)
		{
			DeleteMeFromList(moveMe);
			yield break;
		}

		Vector3 startPosition = moveMe.transform.position;
		var startTime = Time.unscaledTime;
		var deltaTime = Time.unscaledTime - startTime;

		var forceExit = false;
		string cachedName = moveMe.name;
		while(moveMe != null && targetPosition != null && deltaTime < smoothTime &&!forceExit)
		{
			
			deltaTime = Time.unscaledTime - startTime;
			var fractJourney = deltaTime / smoothTime;

			if(moveMe != null)
			{
				// The target's position is read again each frame, so a moving target is followed
				// while the start point stays fixed.
				moveMe.transform.position = Vector3.Lerp(startPosition, targetPosition.position, fractJourney);
			}
			else
			{
				forceExit = true;
				DeleteMeFromList(moveMe);
			}
			
			yield return null;
		}

		DeleteMeFromList(moveMe);
	}

	IEnumerator MoveToTargetCor(Transform moveMe, Vector3 targetPosition, float smoothTime, float startDelay)
	{
		var forceExit = false;

		yield return new WaitForSeconds(startDelay);
		Vector3 startPosition = moveMe.transform.position;
		Vector3 velocity = Vector3.zero;

		// The move ends within 0.05 units of the target without snapping to it, so the final
		// position can be up to that far off.
		while(!forceExit && Vector3.Distance(moveMe.position, targetPosition) > 0.05f)
		{
			moveMe.transform.position = Vector3.SmoothDamp(moveMe.position, targetPosition, ref velocity, smoothTime);

			yield return null;

			if(moveMe == null)
			{
				DeleteMeFromList(moveMe);
				forceExit = true;
			}
		}

		DeleteMeFromList(moveMe);
	}

	IEnumerator MoveToTargetCor(Transform moveMe, Transform targetPosition, float smoothTime, float startDelay)
	{
		var forceExit = false;

		yield return new WaitForSeconds(startDelay);
		Vector3 startPosition = moveMe.transform.position;
		Vector3 velocity = Vector3.zero;

		// The loop also ends if the target transform is destroyed.
		while(!forceExit && targetPosition != null && Vector3.Distance(moveMe.position, targetPosition.position) > 0.05f)
		{
			moveMe.transform.position = Vector3.SmoothDamp(moveMe.position, targetPosition.position, ref velocity, smoothTime);
			
			yield return null;

			if(moveMe == null)
			{
				DeleteMeFromList(moveMe);
				forceExit = true;
			}
		}

		DeleteMeFromList(moveMe);
	}
}

public static class MoveExtension
{
	/// <summary>
	/// These extensions take force before startDelay, while the instance methods take startDelay
	/// before force.
	/// </summary>
	public static void SmoothMove(this Transform moveMe, Transform targetPosition, float smoothTime, 
		bool force = false, float startDelay = 0f, bool linear = false)
	{


		if(SmoothMoveEffects.Instance != null)
		{
			SmoothMoveEffects.Instance.SmoothMove(moveMe, targetPosition, smoothTime, startDelay, force, linear);
		}
		else
		{
			// Without an instance the move is skipped; this overload logs it, while the Vector3
			// overload stays silent.
			Debug.Log("fail!");
		}


	}

	public static void SmoothMove(this Transform moveMe, Vector3 targetPosition, float smoothTime, 
		bool force = false, float startDelay = 0f, bool linear = false)
	{
		if(SmoothMoveEffects.Instance != null)
		{
			SmoothMoveEffects.Instance.SmoothMove(moveMe, targetPosition, smoothTime, startDelay, force, linear);
		}
	}
}
