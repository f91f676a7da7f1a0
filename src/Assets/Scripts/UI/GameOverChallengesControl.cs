/*
 * Shows the progress of the three active challenges on the game-over screen as sliders. The static
 * beenArray holds each challenge's Collected count as it was when SetBeenArray was called; the
 * sliders start from those values, and then animate to the current counts when GameOver calls
 * ShowSliderAnimationsStatic. A red circle is force-hidden every frame until the animation finds
 * that a changed challenge has reached a full slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameOverChallengesControl : MonoBehaviour
{

    /// <summary>
    /// Indexed in parallel with ActiveChallenges, challengeSliders and challengesTexts, so each of
    /// those needs at least three entries.
    /// </summary>
    public static int[] beenArray = new int[3];

    /// <summary>
    /// Set in Awake; the static entry point does nothing while no instance has woken.
    /// </summary>
    public static GameOverChallengesControl Instance;
    public Slider[] challengeSliders;
    public Text[] challengesTexts;
    public Sprite greenFill;
    public GameObject redCircleChallenges;

    Coroutine animateSlidersCoroutine;

    float fillSliderTime = 0.5f;
    /// <summary>
    /// While true, LateUpdate hides the red circle every frame.
    /// </summary>
    bool hideRedCircle = true;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        FillTexts();
        FillSliders();
    }

    void LateUpdate()
    {
        if (hideRedCircle && redCircleChallenges.activeSelf)
            redCircleChallenges.SetActive(false);
    }

    /// <summary>
    /// Takes a fresh snapshot of Collected for challenges 0 to 2; ActiveChallenges must hold at
    /// least three entries.
    /// </summary>
    public static void SetBeenArray()
    {
        beenArray = new int[3];
        beenArray[0] = GameConstants.Challenges.ActiveChallenges[0].Collected;
        beenArray[1] = GameConstants.Challenges.ActiveChallenges[1].Collected;
        beenArray[2] = GameConstants.Challenges.ActiveChallenges[2].Collected;
    }

    void FillSliders()
    {
        for (int i = 0; i < beenArray.Length; i++)
        {

            // The slider value is the snapshot fraction, e.g. 4 collected of a quantity of 10
            // gives 0.4.
            challengeSliders[i].value = (float)beenArray[i] / GameConstants.Challenges.ActiveChallenges[i].Quantity;
        }
        for (int i = 0; i < challengeSliders.Length; i++)
        {
            if (challengeSliders[i].value == 1)
            {
                challengeSliders[i].fillRect.GetComponent<Image>().sprite = greenFill;
            }
        }
    }
    void FillTexts()
    {
        string text = string.Empty;
        for (int i = 0; i < challengesTexts.Length; i++)
        {
            text = GameConstants.Challenges.ActiveChallenges[i].Text;
            // The localized challenge text is a format string whose {0} receives the required
            // quantity.
            challengesTexts[i].text = string.Format(LocalizationManager.GetLocalizedValue(text), GameConstants.Challenges.ActiveChallenges[i].Quantity);
        }

    }

    void Update()
    {
    }

    public static void ShowSliderAnimationsStatic()
    {
        if (Instance != null)
        {
            Instance.ShowSliderAnimations(beenArray);
        }

    }
    /// <summary>
    /// The stored coroutine handle means only the first call per instance starts an animation.
    /// </summary>
    void ShowSliderAnimations(int[] beenArray)
    {
        if (animateSlidersCoroutine == null)
            animateSlidersCoroutine = StartCoroutine(AnimateSlidersCor(beenArray));
    }

    IEnumerator AnimateSlidersCor(int[] beenArray)
    {
        System.Collections.Generic.List<float> beenFloat = new System.Collections.Generic.List<float>() { 0, 0, 0 };
        System.Collections.Generic.List<float> becomeFloat = new System.Collections.Generic.List<float>() { 0, 0, 0 };
        bool anyFinished = false;
        for (int i = 0; i < challengeSliders.Length; i++)
        {
            if (challengeSliders[i].value == 1)
            {
                challengeSliders[i].fillRect.GetComponent<Image>().sprite = greenFill;
            }
        }

        for (int i = 0; i < beenArray.Length; i++)
        {
            // Animates from the snapshot fraction to the current one, e.g. with a quantity of 10,
            // 4 becomes 7 and the slider goes from 0.4 to 0.7.
            beenFloat[i] = (float)beenArray[i] / GameConstants.Challenges.ActiveChallenges[i].Quantity;
            becomeFloat[i] = (float)GameConstants.Challenges.ActiveChallenges[i].Collected / GameConstants.Challenges.ActiveChallenges[i].Quantity;
        }

        bool anyChanged = false;
        for (int i = 0; i < beenFloat.Count; i++)
        {
            if (!Mathf.Approximately(beenFloat[i], becomeFloat[i]))
            {
                anyChanged = true;
            }
        }

        // With nothing changed, the zero duration skips the loop, and clearing hideRedCircle stops
        // LateUpdate from hiding the circle, without activating it.
        if (!anyChanged)
        {
            fillSliderTime = 0;
            hideRedCircle = false;
        }

        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float fractJourney = 0;

        // The last pass can compute fractJourney above 1, but Mathf.Lerp clamps t, so every slider
        // ends exactly on its target value.
        while (deltaTime < fillSliderTime)
        {
            deltaTime = Time.time - startTime;
            fractJourney = deltaTime / fillSliderTime;
            for (int i = 0; i < beenFloat.Count; i++)
            {
                challengeSliders[i].value = Mathf.Lerp(beenFloat[i], becomeFloat[i], fractJourney);
            }

            yield return null;
        }
        for (int i = 0; i < challengeSliders.Length; i++)
        {
            if (challengeSliders[i].value == 1)
            {
                challengeSliders[i].fillRect.GetComponent<Image>().sprite = greenFill;
                anyFinished = true;
            }
        }

        // The circle is shown and pulsed only when some slider is full and at least one challenge
        // moved; waiting for activeSelf makes sure the pulse starts on an active object.
        if (anyFinished && anyChanged)
        {
            hideRedCircle = false;
            redCircleChallenges.SetActive(true);
            while (!redCircleChallenges.activeSelf) { yield return null; }
            redCircleChallenges.transform.Pulsate(0f, 6, 0.2f);
        }
    }
}
