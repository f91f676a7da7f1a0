/*
 * Fires a burst of 15 lightning particles toward a given transform. When the skill
 * "itemskill.expandfieldofget" is active, the side emitters play; otherwise Awake stops them, then
 * destroys them and its own object.
 */
using System.Linq;
using UnityEngine;
public class ThrowLight : MonoBehaviour {
	public static ThrowLight Instance;

	protected Transform _lightingTransform;
	public ParticleSystem lighting;
	public ParticleSystem[] leftRight;

	public static void ThrowLightNow(Transform target)
	{
		if(Instance != null)
		{
			Instance.ThrowLightingTo(target);
		}
	}

	// Use this for initialization
	void Awake () 
	{
		Instance = this;

		_lightingTransform = transform;


		ActiveIfNeed();

		if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.expandfieldofget"))
		{
			// Calling Destroy on a ParticleSystem removes that component, not its GameObject.
			leftRight.ToList().ForEach(x => Destroy(x));

			Destroy(gameObject);
		}
	}

	void ActiveIfNeed()
	{
		if(GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.expandfieldofget"))
		{
			leftRight.ToList().ForEach(x => x.Play());
		}
		else
		{
			leftRight.ToList().ForEach(x => x.Stop());
		}
	}

	void ThrowLightingTo(Transform ltarget)
	{
		_lightingTransform.LookAt(ltarget);

		lighting.Emit(15);
	}


	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
