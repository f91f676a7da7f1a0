/*
 * Fades a helmet glow sprite in and then out once per request. The static HelmetLightShow forwards
 * to the instance set in Awake, which starts the coroutine unless a blink is already running, so
 * requests made during a blink are dropped. With blinkTime 0.8, alpha rises from 0 to 0.9 over 0.4
 * s, falls back over 0.4 s, and then the renderer is disabled.
 */
using System.Collections;
using UnityEngine;

public class HelmetLight : MonoBehaviour
{
    public SpriteRenderer lightToHelmet;
    protected float blinkTime = 0.8f;
    protected float startTransparented = 0;
    protected float targetTransparentedHelmet = 0.9f;
    public static HelmetLight Instance;

    Coroutine helmetShowCor;
    /// <summary>
    /// True while idle; cleared when a blink starts and set again when it finishes.
    /// </summary>
    bool helmetEnd = true;

    public static void HelmetLightShow()
    {
        if(Instance != null)
        {
            Instance.HelmetShowDyn();
        }
    }
    void HelmetShowDyn()
    {
        if (!helmetEnd)
        {
            return;
        }
        helmetShowCor = StartCoroutine(HelmetCor());
    }

    IEnumerator HelmetCor()
    {
        lightToHelmet.enabled = true;
        helmetEnd = false;
        float startTime = Time.time;
        float deltaTime = (Time.time - startTime);
        float fractJourney = 0;
        // Only the alpha of the renderer's current color changes, so the RGB stays as it was.
        Color targetColor = lightToHelmet.color;
        // Mathf.Lerp clamps a fraction above 1, so each half ends exactly at its target alpha.
        while (deltaTime <= blinkTime / 2)
        {
            deltaTime = (Time.time - startTime);
            fractJourney = deltaTime / (blinkTime / 2);
            targetColor.a = Mathf.Lerp(startTransparented, targetTransparentedHelmet, fractJourney);
            lightToHelmet.color = targetColor;
            yield return null;
        }
        startTime = Time.time;
        deltaTime = (Time.time - startTime);
        fractJourney = 0;
        while (deltaTime <= blinkTime / 2)
        {
            deltaTime = (Time.time - startTime);
            fractJourney = deltaTime / (blinkTime / 2);
            targetColor.a = Mathf.Lerp(targetTransparentedHelmet, startTransparented, fractJourney);
            lightToHelmet.color = targetColor;
            yield return null;
        }
        lightToHelmet.enabled = false;
        helmetEnd = true;
    }

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
