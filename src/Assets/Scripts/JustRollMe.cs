/*
 * Spins the object each frame; speeds are degrees per 0.0333 s, so rotation is frame-rate
 * independent.
 */
using UnityEngine;

public class JustRollMe : MonoBehaviour {

	public	float xSpeed;
	public	float ySpeed;
	public	float zSpeed;


	void Start () 
	{
		
	}
	
	void Update () 
	{

		transform.localEulerAngles = transform.localEulerAngles + (new Vector3(xSpeed, ySpeed, zSpeed)) * (Time.deltaTime / 0.0333f);
	}
}
