/*
 * Scales a Transform up and down in timed pulses, using coroutines run by one shared instance that
 * is reached through the Pulsate extension. The coroutine adds the Transform's instance ID to
 * _idList when it starts and removes it when it finishes. Pulse skips any Transform whose ID is in
 * the list, so an object never runs two pulse sequences at once. Each pulse lerps the scale to
 * sizeUp over timeUp, then to sizeDown over timeDown, then waits pause seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pulsation : MonoBehaviour
{
    public static Pulsation Instance { get; private set; }
    protected float _pause = 0.001f;
    protected List<int> _idList = new List<int>();

    void Awake()
    {
        // A second active instance leaves the existing one in place. Awake also reruns from
        // OnEnable and Pulse, so the running instance takes the slot once the current holder is
        // gone or disabled.
        if (Instance != null && Instance.isActiveAndEnabled)
        {
            return;
        }
        Instance = this;
    }
    void OnEnable()
    {
        Awake();
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Pulse(Transform pulseMe, float timeUp, float sizeUp, 
        float timeDown, float pause = 0, int pulseCount = 1,float sizeDown = 1)
    {
        Awake();
        if (!AmIExistInList(pulseMe))
        {
            StartCoroutine(PulsationCor(pulseMe, timeUp, sizeUp, timeDown, pause, pulseCount, sizeDown));
        }
    }

    void DeleteMeFromList(Transform me)
    {
        _idList.RemoveAll(x => x == me.GetInstanceID());
    }
    void AddMeToList(Transform me)
    {
        _idList.Add(me.GetInstanceID());
    }
    bool AmIExistInList(Transform me)
    {
        return _idList.Exists(x => x == me.GetInstanceID());
    }

    IEnumerator PulsationCor(Transform pulseMe, float timeUp, float sizeUp,
        float timeDown, float pause = 0, int pulseCount = 1,float sizeDown = 1)
    {
        AddMeToList(pulseMe);

        int pulsedTimes = 0;
        while (pulsedTimes < pulseCount && pulseMe != null)
        {
            float startTime = Time.time;
            float deltaTime = (Time.time - startTime);
            // This is captured at the start of every pulse, so after the first pulse the rise
            // starts from sizeDown rather than the original scale.
            Vector3 startSize = pulseMe.transform.localScale;
            Vector3 resultSize = new Vector3(sizeUp, sizeUp, sizeUp);
            Vector3 resultMinSize = new Vector3(sizeDown, sizeDown, sizeDown);

            // Pulsate UP
            while (deltaTime <= timeUp && timeUp != 0 && pulseMe != null)
            {
                deltaTime = (Time.time - startTime);

                // With timeUp 0.5 and 0.25 s elapsed, this gives 0.5, halfway from startSize to
                // sizeUp.
                float fractJourney = deltaTime / timeUp;

                pulseMe.localScale = ExtentionToVector3.Lerp(startSize, resultSize, fractJourney);
                yield return new WaitForSeconds(_pause);
            }

            // A timeDown of 0 skips the down loop, which leaves the object at sizeUp.
            startTime = Time.time;
            deltaTime = (Time.time - startTime);

            // Pulsate Down
            while (deltaTime < timeDown && pulseMe != null)
            {
                deltaTime = (Time.time - startTime);

                float fractJourney = deltaTime / timeDown;
                pulseMe.localScale = ExtentionToVector3.Lerp(resultSize, resultMinSize, fractJourney);

                yield return new WaitForSeconds(_pause);
            }
            pulsedTimes++;
            yield return new WaitForSeconds(pause);
        }

        DeleteMeFromList(pulseMe);
    }
}

public static class PulsatorExtension
{
    public static void Pulsate(this Transform pulseMe, float timeUp, float sizeUp, float timeDown, float pause = 0, int pulseCount = 1,float sizeDown = 1)
    {
        if(Pulsation.Instance != null)
        {
            // Exceptions thrown by Pulse are caught here and dropped, so the caller never sees
            // them.
            try
            {
                Pulsation.Instance.Pulse(pulseMe, timeUp, sizeUp, timeDown, pause, pulseCount, sizeDown);
            }
            catch { }
        }
    }
}
