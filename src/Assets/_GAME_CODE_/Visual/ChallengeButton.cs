/*
 * Shows a badge with the number of active challenges that are completed, refreshed by a coroutine
 * at twice the shared slow-update interval. When none are finished but the current level is above
 * the stored last level, the badge shows "!" instead. Start and OnEnable both restart the loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChallengeButton : MonoBehaviour
{
    public GameObject ChalengeRBItem;
    public Text ChalengeRBCount;

    private Coroutine slowUpdate;

    void Start() {
        // Stopping any earlier loop first means re-enabling never leaves two refresh loops
        // running.
        if (slowUpdate != null)
            StopCoroutine(slowUpdate);
        slowUpdate = StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime * 2));
    }

    void OnEnable() {
        Start();
    }

    IEnumerator SlowUpdate(float time) {
        // The loop ends once the object is deactivated, and OnEnable starts it again.
        while (gameObject.activeSelf) {
            SlowUpdate();
            yield return new WaitForSeconds(time);
        }
    }

    void SlowUpdate()
    {
        int finished = 0;
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
            if (GameConstants.Challenges.ActiveChallenges[i].Completed && GameConstants.Challenges.ActiveChallenges[i].Active)
                finished++;
        ChalengeRBItem.SetActive(finished > 0);
        ChalengeRBCount.text = finished.ToString();
        // For example, with finished 0, Level 5 and lastLevel 4, the badge shows "!".
        if (finished <= 0 && IsNewLevel()) {
            ChalengeRBItem.SetActive(true);
            ChalengeRBCount.text = "!";
        }
    }

    private bool IsNewLevel() {
        return (GameConstants.Level > GameConstants.lastLevel);
    }
}
