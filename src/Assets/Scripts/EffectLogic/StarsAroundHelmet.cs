/*
 * Plays a star particle aura when the Space key is pressed or ShowStarsAuraEffect is called, but
 * only if the head slot holds an item with Id "Bucket" and GameConstants.Helmet is above zero. The
 * object destroys itself in Start unless the skill "itemskill.expmultiplier" is active.
 */
using UnityEngine;

public class StarsAroundHelmet : MonoBehaviour {

	public static StarsAroundHelmet Instance;

	public ParticleSystem starsAura;

	// Use this for initialization
	void Awake () {
		Instance = this;
	}

	void Start () 
	{
		if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.expmultiplier"))
			Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			ShowStarsAuraEffect();
		}
	}

	void ShowAura()
	{
		if(CanShow())
		{
			starsAura.Play();
			
		}
	}


	static bool CanShow()
	{
		var putted = GameConstants.WearbaleItems.PuttedOnItems["head"];

		if(putted != null && putted.Id == "Bucket" && GameConstants.Helmet > 0)
		{
			return true;
		}
		return false;
	}

	public static void ShowStarsAuraEffect()
	{
		if(Instance != null)
		{
			Instance.ShowAura();
		}
	}
}
