/*
 * Sets the tutorial red-line flag when "Player" enters, then deactivates itself so it stops
 * firing.
 */
using UnityEngine;

public class RedLine : MonoBehaviour {
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.name.Equals("Player"))
		{
			GameConstants.Tutorial.isRedLine = true;
			gameObject.SetActive(false);
		}
	}
}
