/*
 * Fades a sword-light sprite in and back out once per request, reached through the static
 * SwordLightShow on the last instance that woke. The coroutine enables the renderer, raises its
 * alpha over half of blinkTime, lowers it over the other half, then disables it.
 */
using System.Collections;
using UnityEngine;

public class LightSwordEffect : MonoBehaviour
{
    public SpriteRenderer lightToSword;
    protected float blinkTime = 1.5f;
    protected float startTransparented = 0;
    protected float targetTransparentedSword = 0.7f;
    public static LightSwordEffect Instance;

    Coroutine swordShowCor;
    bool swordEnd = true;

    public static void SwordLightShow()
    {
        if(Instance != null)
        {
            Instance.SwordShowDyn();
        }
    }
    void SwordShowDyn()
    {
        // swordEnd is false while a blink runs, so a call during a blink is dropped rather than
        // restarting it.
        if (!swordEnd)
        {
            return;
        }
        swordShowCor = StartCoroutine(KatanaCor());
    }

    IEnumerator KatanaCor()
    {
        lightToSword.enabled = true;
        swordEnd = false;
        float startTime = Time.time;
        float deltaTime = (Time.time - startTime);
        float fractJourney = 0;
        Color targetColor = lightToSword.color;
        // With blinkTime 1.5, each phase lasts 0.75 seconds: alpha reaches 0.7 after 0.75 s and is
        // back to 0 after 1.5 s.
        while (deltaTime <= blinkTime/2)
        {
            deltaTime = (Time.time - startTime);
            fractJourney = deltaTime / (blinkTime / 2);
            // On the last frame deltaTime has passed the half, and Mathf.Lerp clamps fractJourney
            // to 1, so alpha lands exactly on the target.
            targetColor.a = Mathf.Lerp(startTransparented, targetTransparentedSword, fractJourney);
            lightToSword.color = targetColor;
            yield return null;
        }
        startTime = Time.time;
        deltaTime = (Time.time - startTime);
        fractJourney = 0;
        while (deltaTime <= blinkTime/2)
        {
            deltaTime = (Time.time - startTime);
            fractJourney = deltaTime / (blinkTime / 2);
            targetColor.a = Mathf.Lerp(targetTransparentedSword, startTransparented, fractJourney);
            lightToSword.color = targetColor;
            yield return null;
        }
        lightToSword.enabled = false;
        swordEnd = true;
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
