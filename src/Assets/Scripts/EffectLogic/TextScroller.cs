/*
 * Counts a UI Text up or down between two integers over a time span, running the coroutine on the
 * current Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextScroller : MonoBehaviour {

	public static TextScroller Instance;

	// Use this for initialization
	void Awake () 
	{
		// This instance replaces the stored one when none exists or the stored one is inactive,
		// and OnEnable repeats the check when the object is enabled again.
		if(Instance == null || !Instance.isActiveAndEnabled)
			Instance = this;
	}

	void OnEnable()
	{
		Awake();
	}
	public static void ScrollText(Text scrollMe, int from, int to, float forTime)
	{
		if(Instance != null)
		{
			Instance.ScrollTextDyn(scrollMe, from, to, forTime);
		}
	}

	public void ScrollTextDyn(Text scrollMe, int from, int to, float forTime)
	{
		StartCoroutine(ScrollTextCor(scrollMe, from, to, forTime));
	}

	IEnumerator ScrollTextCor(Text scrollMe, int from, int to, float forTime)
	{
		var startTime = Time.time;
		var deltaTime = Time.time - startTime;
		var fractJourney = 0f;

		while(deltaTime <= forTime)
		{
			deltaTime = Time.time - startTime;
			fractJourney = deltaTime / forTime;

			// The cast truncates the value. Counting from 0 to 100 over 2 s shows "50" at 1 s, and
			// after the loop the text is set to exactly to.
			scrollMe.text = ((int)Mathf.Lerp(from, to, fractJourney)).ToString();
			
			yield return null;
		}

		scrollMe.text = to.ToString();
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

public static class ScrollTextExtension
{
	public static void Scroll(this Text scrollMe, int from, int to, float forTime)
	{
		TextScroller.ScrollText(scrollMe, from, to, forTime);
	}

	public static void Scroll(this Text scrollMe, int mult, float time)
	{
		var from = 0;
		var to = 0;

		try
		{
			// Spaces are removed before parsing, so "1 200" with a mult of 3 scrolls from 1200 to
			// 3600. Any parse error is logged.
			from = int.Parse(scrollMe.text.Replace(" ", string.Empty));
			to = from * mult;

			Scroll(scrollMe, from, to, time);
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
}
