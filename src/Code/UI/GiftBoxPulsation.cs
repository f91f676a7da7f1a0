using UnityEngine;
using System.Collections;

public class GiftBoxPulsation : MonoBehaviour 
{
    float pulseDelay = 0.25f;
    float longPause = 4f;
	// Use this for initialization
	void Start () 
    {
        StartCoroutine(GiftPulsation());
	}
    IEnumerator GiftPulsation()
    {
        while (true)
        {
            transform.Pulsate(pulseDelay, 1.2f, pulseDelay, 0f, 2);
            yield return new WaitForSeconds(longPause);
        }

    }
	// Update is called once per frame
    void Update()
    {

    }
}
