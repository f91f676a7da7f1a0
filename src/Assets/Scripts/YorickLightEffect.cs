/*
 * Makes two eye sprites glow and fade together on request. The static SwordLightShow forwards to
 * the instance stored in Awake. That instance runs a coroutine that enables both sprites and lerps
 * their shared alpha from startTransparented up to targetTransparentedSword over half of
 * blinkTime. It brings the alpha back down over the other half, then disables both sprites. While
 * swordEnd is false a run is in progress, and further requests are ignored.
 */
using UnityEngine;

public class YorickLightEffect : MonoBehaviour
{
    public SpriteRenderer leftEye;
    public SpriteRenderer rightEye;
    public static YorickLightEffect Instance;

    private Coroutine swordShowCor;

    protected float startTransparented;
    protected float blinkTime = 2f;
    protected float targetTransparentedSword = 0.8f;
    private bool swordEnd = true;
    
    public static void SwordLightShow()
    {
        if(Instance != null)
            Instance.SwordShowDyn();
    }

    private void SwordShowDyn()
    {
        if (!swordEnd) return;
        swordShowCor = this.StartCoroutine(KatanaCor());
    }

    private System.Collections.IEnumerator KatanaCor()
    {
        leftEye.enabled = true;
        rightEye.enabled = true;
        swordEnd = false;
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float fractJourney = 0f;
        // Only the left eye's color is read, so both sprites receive its RGB with the animated
        // alpha; the right eye takes on the left eye's tint.
        Color targetColor = leftEye.color;
        while (deltaTime <= blinkTime / 2f)
        {
            deltaTime = Time.time - startTime;
            // With blinkTime 2 each half lasts 1 s, so fractJourney equals the seconds elapsed in
            // that half.
            fractJourney = deltaTime / (blinkTime / 2f);
            targetColor.a = Mathf.Lerp(startTransparented, targetTransparentedSword, fractJourney);
            leftEye.color = targetColor;
            rightEye.color = targetColor;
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
            leftEye.color = targetColor;
            rightEye.color = targetColor;
            yield return null;
        }
        leftEye.enabled = false;
        rightEye.enabled = false;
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
