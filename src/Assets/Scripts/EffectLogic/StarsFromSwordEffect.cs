using UnityEngine;

public class StarsFromSwordEffect : MonoBehaviour {
	/// <summary>
	/// The last Awake wins; ShowEffect does nothing until an instance exists.
	/// </summary>
	public static StarsFromSwordEffect Instance;

	public ParticleSystem starsEffect;

	public static void ShowEffect()
	{
		if(Instance != null)
		{
			Instance.Show();
		}
	}

	// Use this for initialization
	void Awake () 
	{
		Instance = this;
	}

	void Show()
	{
		starsEffect.Play();
	}
	
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
