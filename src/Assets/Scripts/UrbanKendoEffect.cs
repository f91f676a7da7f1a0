/*
 * Plays a one-shot helmet glow: the static HelmetLightShow reaches the last-awakened instance,
 * whose coroutine shows the helmet sprite, fades its alpha up and back down, then hides it. The
 * helmetEnd flag, shared by the trigger, the coroutine and OnDisable, keeps a second blink from
 * starting while one runs.
 */
using UnityEngine;

public class UrbanKendoEffect : MonoBehaviour
{
    public static UrbanKendoEffect Instance;

    public SpriteRenderer helmetSprite;
    
    /// <summary>
    /// Alpha at both ends of a blink; it is never assigned here, so it stays at the float default
    /// of 0.
    /// </summary>
    protected float startTransparented;
    private Coroutine helmetShowCor;
    protected float blinkTime = 1.5f;
    protected float targetTransparentedHelmet = 0.8f;
    private bool helmetEnd = true;

    private void Awake()
    {
        // Each Awake overwrites the shared reference, so the most recently awakened instance
        // receives the calls.
        Instance = this;
    }

    void Start()
    {
       
    }

    private void OnDisable()
    {
        // Resetting the flag lets a later call start a fresh blink if deactivation cut the last
        // one short.
        helmetEnd = true;
        helmetSprite.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public static void HelmetLightShow()
    {
        if(Instance != null)
            Instance.HelmetShowDyn();
    }
    
    private void HelmetShowDyn()
    {
        // Calls that arrive while a blink is running are dropped, not queued or restarted.
        if (!helmetEnd) return;
        helmetShowCor = StartCoroutine(HelmetCor());

    }
    
    System.Collections.IEnumerator HelmetCor()
    {
        
        helmetSprite.enabled = true;

        helmetEnd = false;
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float fractJourney = 0f;
        Color targetColor = helmetSprite.color;
        while (deltaTime <= blinkTime / 2f)
        {
            deltaTime = Time.time - startTime;
            // With blinkTime 1.5, 0.375 s in gives t = 0.5 and alpha 0.4. On the last pass t can
            // exceed 1, and Mathf.Lerp clamps it so alpha lands exactly on 0.8.
            fractJourney = deltaTime / (blinkTime / 2f);
            targetColor.a = Mathf.Lerp(startTransparented, targetTransparentedHelmet, fractJourney);
            helmetSprite.color = targetColor;
            yield return null;
        }
        startTime = Time.time;
        deltaTime = Time.time - startTime;
        fractJourney = 0f;
        while (deltaTime <= blinkTime / 2f)
        {
            deltaTime = Time.time - startTime;
            fractJourney = deltaTime / (blinkTime / 2f);
            targetColor.a = Mathf.Lerp(targetTransparentedHelmet, startTransparented, fractJourney);
            helmetSprite.color = targetColor;
            yield return null;
        }
        helmetEnd = true;
        helmetSprite.enabled = false;
    }
}
