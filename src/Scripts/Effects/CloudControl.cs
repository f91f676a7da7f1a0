/*
 * Sets up a cloud image once Init runs: a random alpha, a transparency change tied to a target
 * transform, a scale pulse and a random mirror flip. Destroying this component also destroys the
 * target's game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudControl : MonoBehaviour {

    private Transform _target;
    private Image mainImage;
    protected float _transparencyFrom = 0.6f;
    protected float _transparencyTo = 0.4f;


    /// <summary>
    /// Must run before ChooseNormalOrMirrored, which uses the mainImage found here.
    /// </summary>
    public void Init(Transform target) {
        _target = target;
        mainImage = this.GetComponentInChildren<Image>();

        float randomTransparency = Utils.RandomRange(_transparencyFrom, _transparencyTo);
        mainImage.color = new Color(mainImage.color.r, mainImage.color.g, mainImage.color.b, randomTransparency);

        mainImage.SmoothChangeTransparency(this.transform, _target, 0.3f);

        // Pulse sizes come from the current X scale: with a scale of 1, they are 1.3 and 1.15.
        mainImage.transform.Pulsate(20f, mainImage.transform.localScale.x + 0.3f, 20f, 0, pulseCount: 666, sizeDown: mainImage.transform.localScale.x + 0.15f);
        ChooseNormalOrMirrored();
    }
    private void ChooseNormalOrMirrored()
    {
        if (Utils.RandomBool())
        {
            // A -180 degree Y rotation shows the image mirrored and keeps its X and Z angles.
            mainImage.transform.localEulerAngles = new Vector3(mainImage.transform.localEulerAngles.x, -180f, mainImage.transform.localEulerAngles.z);
        }
        else
        {
            mainImage.transform.localEulerAngles = new Vector3(mainImage.transform.localEulerAngles.x, 0, mainImage.transform.localEulerAngles.z);
        }
    }

    private void OnDestroy()
    {
        if (_target != null && _target.gameObject != null)
        {
            Destroy(_target.gameObject);
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
