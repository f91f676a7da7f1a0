/*
 * Moves a single cloud sprite sideways and along z each frame, and destroys it once it leaves the
 * play area. While a cloud is alive, it sets the shared isCloudOnScreen flag, which CloudManager
 * reads.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {
	bool isActive;
	float Speed;

	/// <summary>
	/// Sets the signed speed and gives the sprite a random alpha between 0.75 and 0.85.
	/// </summary>
	public void Initialize(float Speed)
	{		
		this.Speed = Speed;
		isActive = true;

		var myRend =  GetComponent<SpriteRenderer> ();
		myRend.color = new Color (myRend.color.r, myRend.color.g, myRend.color.b, Utils.RandomRange (0.75f, 0.85f));
	}

	void Update()
	{
		if (GameConstants.isGameOver) {
			return;
		}

		if (!isActive)
			return;

		GameConstants.isCloudOnScreen = true;
				
		float x = Time.deltaTime * Utils.GetHorisontalBirdPosition (Speed);
		float z = Utils.GetNextStep();
				
						transform.position = new Vector3 (transform.position.x + x, 
																	transform.position.y,
				                                                         Utils.RoundToNearestPixel(transform.position.z - z));
		// The cloud is removed once z drops below the screen minimum or x goes past ±2.1333334,
		// and it clears the on-screen flag as it goes.
		if (transform.position.z < GameConstants.Game.UnityScreenMin ||
			transform.position.x > 2.1333334f ||
			transform.position.x < -2.1333334f) {			
			GameConstants.isCloudOnScreen = false;
			Destroy (gameObject);	
		}
	}
}
