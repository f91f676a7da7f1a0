/*
 * Shows the player's level, experience within that level and a progress bar, and can animate
 * gained experience filling in over defaultAnimationTime seconds. Static methods forward to
 * Instance. The animation starts from GameConstants.lastExpCount; when it ends, it sets that value
 * to GameConstants.Experience and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToTheTop;

public class LevelBarControl : MonoBehaviour
{

    public Text Level;
    public Text Exp;
    public Slider ExpProgressBar;

    public static float defaultAnimationTime = 1;
    public static LevelBarControl Instance;

    protected float _defaultAddingDelay = 0.01f;
    protected Coroutine expAddingCor;

    private void OnEnable()
    {
        Awake();
        SetLevelInfo();
    }

    /// <summary>
    /// Keeps the current Instance unless it is no longer active and enabled. OnEnable calls this
    /// again, so a newly enabled bar can take over.
    /// </summary>
    private void Awake()
    {
        if (Instance == null || !Instance.isActiveAndEnabled)
            Instance = this;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public static void AnimateExpAdding(int expCount)
    {
        if (Instance != null)
            Instance.AnimateExpAddingStart(expCount);
    }

    public static void AnimateExpAdding()
    {
        if (Instance != null)
            Instance.AnimateExpAddingStart();
    }

    public static void SetCurrentExp()
    {
        if (Instance != null)
            Instance.SetLevelInfo();
    }

    void AnimateExpAddingStart(int expCount)
    {
        // A running animation is stopped first so two coroutines never write the bar at once.
        if (expAddingCor != null)
            StopCoroutine(expAddingCor);
        expAddingCor = StartCoroutine(AnimateExpAddingCor(expCount, defaultAnimationTime));
    }

    void AnimateExpAddingStart()
    {
        if (expAddingCor != null)
            StopCoroutine(expAddingCor);
        // With no count given, the gain is the stored experience minus the last displayed value.
        expAddingCor = StartCoroutine(AnimateExpAddingCor(GameConstants.Experience - GameConstants.lastExpCount, defaultAnimationTime));
    }

    System.Collections.IEnumerator AnimateExpAddingCor(int expCount, float forTime)
    {
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;

        int newLevel;
        int levelExp;

        ChallengeUtils.GetLevelForExp(GameConstants.lastExpCount, out newLevel, out levelExp);
        int completed = GameConstants.lastExpCount;

        Level.text = LocalizationManager.GetLocalizedValue("Challenge_Level") + newLevel.ToString();
        int maxExp = ChallengeUtils.GetMaxExpToTheLevel(newLevel);

        int currentLevel = newLevel;
        int currentExp = completed;

        int expAdded = 0;
        int expAddedLost = expCount - expAdded;

        // Each frame adds Lerp(0, remaining, elapsed/forTime), truncated. With 100 to add and
        // forTime 1, a frame at 0.1 s adds 10, and one at 0.5 s with 60 left adds 30. If only 1 or
        // 2 would remain, one more is added. The loop also stops once forTime has passed.
        while (forTime >= deltaTime && expAddedLost > 0)
        {
            float fractJourney = deltaTime / forTime;

            expAddedLost = expCount - expAdded;

            int addExp = (int)Mathf.Lerp(0, expAddedLost, fractJourney);
            if (expAddedLost - addExp >= 1 && expAddedLost - addExp <= 2)
            {
                addExp++;
            }

            if (addExp > 0)
            {
                expAdded += addExp;
                FillLevelInfo(expAdded + completed);
            }

            yield return null;
            deltaTime = Time.time - startTime;
        }

        // Marks this gain as shown and saves it, so the next animation starts from here.
        GameConstants.lastExpCount = GameConstants.Experience;
        SaveLoadData.SaveExperience();

        // Shows the full gain even if time ran out before the loop finished adding it.
        FillLevelInfo(expCount + completed);
    }

    void SetLevelInfo()
    {
        FillLevelInfo(GameConstants.lastExpCount);
    }

    void FillLevelInfo(int exp)
    {
        int level;
        int levelExp;
        ChallengeUtils.GetLevelForExp(exp, out level, out levelExp);

        int maxExp = ChallengeUtils.GetMaxExpToTheLevel();

        Level.text = LocalizationManager.GetLocalizedValue("Challenge_Level") + level.ToString();
        ExpProgressBar.minValue = 0;
        ExpProgressBar.maxValue = maxExp;
        ExpProgressBar.value = levelExp;
        Exp.text = string.Format("{0}/{1}", levelExp, maxExp);
    }
}
