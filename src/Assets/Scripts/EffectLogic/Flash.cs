/*
 * Shows a sprite flash: FlashNow makes the sprite fully opaque, fades its alpha to _minTransp over
 * 0.2 s and spins it without end at two turns per second. Awake caches the renderer and hides the
 * sprite by zeroing its alpha. Each of the two coroutines is started at most once per component.
 * Later FlashNow calls set full opacity again but do not start a second fade or spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flash : MonoBehaviour
{
    protected Coroutine flashCor;
    protected Coroutine rotateCor;

    protected float _flashTime = 0.2f;
    /// <summary>
    /// Left at its default of 0, so the fade ends fully transparent.
    /// </summary>
    protected float _minTransp;
    protected float _maxTransp = 1.0f;
    protected float _maxAngleDelta = 90;
    protected float _rollingSpeed = 2.0f;

    protected SpriteRenderer flashSprite;

    void Awake()
    {
        flashSprite = GetComponent<SpriteRenderer>();
        // Keeps the sprite's colour and zeroes only the alpha, so the flash is invisible until
        // FlashNow.
        flashSprite.color = new Color(flashSprite.color.r,
                                      flashSprite.color.g,
                                      flashSprite.color.b,
                                      0.0f);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void FlashNow()
    {
        // Running Awake again fetches the renderer again and zeroes the alpha; the next statement
        // raises the alpha to _maxTransp.
        Awake();

        flashSprite.color = new Color(flashSprite.color.r,
                                      flashSprite.color.g,
                                      flashSprite.color.b,
                                      _maxTransp);

        if (flashCor == null)
        {
            flashCor = StartCoroutine(SmoothChangeTransparency(_flashTime,
                                                                flashSprite,
                                                                flashSprite.color.a,
                                                                 _minTransp));
        }

        if (rotateCor == null)
        {
            rotateCor = StartCoroutine(Rolling(_rollingSpeed));
        }
    }

    private IEnumerator SmoothChangeTransparency(float forTheTime, SpriteRenderer thisSpriteRenderer, float from, float to)
    {
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;

        // Elapsed time is checked before it is updated, so one last pass reaches fractJourney of 1
        // or more, and Lerp clamps the alpha to exactly the target.
        while (deltaTime < forTheTime)
        {
            deltaTime = Time.time - startTime;
            float frachJorney = deltaTime / forTheTime;

            float newTransparency = Mathf.Lerp(from, to, frachJorney);
            thisSpriteRenderer.color = new Color(thisSpriteRenderer.color.r,
                                                 thisSpriteRenderer.color.g,
                                                 thisSpriteRenderer.color.b,
                                                 newTransparency);

            yield return null;
        }
    }

    private IEnumerator Rolling(float rollingSpeed)
    {
        float startTime = Time.time;

        while (true)
        {
            // At speed 2, one turn takes 0.5 s; after 0.25 s the angle is 180.
            float timeToSpine = 1.0f / rollingSpeed;
            float timePassed = Time.time - startTime;
            float fractJourney = timePassed / timeToSpine;

            float newAngle = Mathf.Lerp(0, 360, fractJourney);

            // X is held at 90 while the angle turns about Z.
            transform.eulerAngles = new Vector3(90, 0, newAngle);

            yield return null;
            // Restarting the clock after a full turn keeps fractJourney within 0 to 1, and the
            // rotation snaps back to zero.
            if (transform.eulerAngles.x == 360 || fractJourney >= 1)
            {
                startTime = Time.time;
                transform.eulerAngles = new Vector3(0,
                                                    0,
                                                    0);
            }
        }
    }

}
