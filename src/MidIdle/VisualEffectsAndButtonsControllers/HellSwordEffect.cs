/*
 * Plays a two-stage dragon-head lunge. The head is reset to its local origin and slides distanceF
 * along directionForward over moveTimeF while pulsating. It then switches to the open-mouth sprite
 * and slides a further distanceS over moveTimeS, after which the sprite is reset and hidden.
 * ShowHellSwordEffect uses the instance set in Awake and ignores calls while animationInProgress
 * is true. Each move runs in its own coroutine, and the main coroutine only waits out each stage's
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HellSwordEffect : MonoBehaviour
{
    public static HellSwordEffect Instance;
    public SpriteRenderer dragonSpriteRenderer;
    public Sprite justDragon;
    public Sprite dragonOpenedMounth;
    public Transform dragonHead;
    /// <summary>
    /// Vector3.left, so the head moves toward negative local x.
    /// </summary>
    protected Vector3 directionForward = Vector3.left;
    float moveTimeF = 0.2f;
    float moveTimeS = 0.1f;
    float distanceF = 1.5f;
    float distanceS = 3f;
    bool animationInProgress = false;
    public static void ShowHellSwordEffect()
    {
        if (Instance != null && !Instance.animationInProgress)
        {
            Instance.StartCoroutine(Instance.ShowDragonEffect());
        }
    }

    IEnumerator ShowDragonEffect()
    {
        animationInProgress = true;
        dragonSpriteRenderer.enabled = true;

        // Resetting the head makes every run start from the same spot: stage one aims at (-1.5, 0,
        // 0).
        dragonHead.transform.localPosition = new Vector3();
        Vector3 targetPosition = dragonHead.localPosition + directionForward * distanceF;

        StartCoroutine(MoveToTargetCorLinear(dragonHead, targetPosition, moveTimeF, 0));
        dragonHead.Pulsate(moveTimeF, 2, 0, 0, 1, 2);

        yield return new WaitForSeconds(moveTimeF);

        dragonSpriteRenderer.sprite = dragonOpenedMounth;
        // Measured from wherever the head is after the wait, so stage two adds another 3 units
        // past that point, to about -4.5.
        targetPosition = dragonHead.localPosition + directionForward * distanceS;
        StartCoroutine(MoveToTargetCorLinear(dragonHead, targetPosition, moveTimeS, 0));
        dragonHead.Pulsate(moveTimeS, 4, 0, 0, 1, 4);
        yield return new WaitForSeconds(moveTimeS);

        dragonSpriteRenderer.sprite = justDragon;
        dragonSpriteRenderer.enabled = false; 
        animationInProgress = false;
    }

    /// <summary>
    /// Moves the transform linearly in local space from its position after startDelay to the target
    /// over smoothTime. It stops early if the transform is destroyed. Vector3.Lerp clamps a
    /// fraction above 1, so the final frame lands on the target.
    /// </summary>
    IEnumerator MoveToTargetCorLinear(Transform moveMe, Vector3 targetPosition,
        float smoothTime, float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        if (moveMe != null)
        {
            Vector3 startPosition = moveMe.transform.localPosition;
            float startTime = Time.time;
            float deltaTime = Time.time - startTime;
            bool forceExit = false;
            while (deltaTime < smoothTime && !forceExit)
            {
                deltaTime = (Time.time - startTime);
                float fractJourney = deltaTime / smoothTime;
                if(moveMe != null)
                {
                    moveMe.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, fractJourney);
                }
                else
                {
                    forceExit = true;
                }
                yield return null;
            }
        }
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
