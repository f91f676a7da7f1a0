/*
 * Spawns the player prefab under this object at start, named "Player" to match RedLine's trigger
 * check.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour
{

	private void Start()
	{
		GameObject player = Instantiate (Resources.Load (GameConstants.Player.Prefab), this.gameObject.transform) as GameObject;
		player.name = "Player";
	}
}
