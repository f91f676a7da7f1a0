/*
 * Fades a sword highlight sprite in and out on request through a static entry point. ShowEffect
 * forwards to the instance stored in Awake. That instance starts a coroutine that raises the
 * sprite's alpha from startTransparented to targetTransparentedSword over half of blinkTime,
 * lowers it back over the other half, then hides the sprite. The swordEnd flag drops requests
 * while a blink is still running.
 */
using UnityEngine;

public class WhiteShineOnSword : MonoBehaviour
{
    public SpriteRenderer lightToSword;
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one used; before any has woken,
    /// ShowEffect does nothing.
    /// </summary>
    public static WhiteShineOnSword Instance;

    private Coroutine swordShowCor;

    protected float startTransparented;
    protected float blinkTime = 1.5f;
    protected float targetTransparentedSword = 0.7f;
    private bool swordEnd = true;
    

    public static void ShowEffect()
    {
        if (Instance != null)
            Instance.SwordShowDyn();
    }

    private void SwordShowDyn()
    {
        if (!swordEnd) return;

        swordShowCor = this.StartCoroutine(KatanaCor());
    }

    private System.Collections.IEnumerator KatanaCor()
    {
        lightToSword.enabled = true;

        swordEnd = false;
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float fractJourney = 0f;
        Color targetColor = lightToSword.color;
        while (deltaTime <= blinkTime / 2f)
        {
            deltaTime = Time.time - startTime;
            // With blinkTime 1.5 each half lasts 0.75 s, so 0.3 s in, fractJourney is 0.4; Lerp
            // clamps the final frame's value above 1.
            fractJourney = deltaTime / (blinkTime / 2f);
            targetColor.a = Mathf.Lerp(startTransparented, targetTransparentedSword, fractJourney);
            lightToSword.color = targetColor;
            yield return null;
        }

        startTime = Time.time;
        deltaTime = Time.time - startTime;
        fractJourney = 0f;
        while (deltaTime <= blinkTime / 2f)
        {
            deltaTime = Time.time - startTime;
            fractJourney = deltaTime / (blinkTime / 2f);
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

    void Start()
    {
       
    }

    void Update()
    {
        
    }
}
