/*
 * Keeps a main-menu badge showing the number of active achievements, refreshing it every 2 ×
 * SlowUpdateTime seconds and hiding the badge when the count is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsButton : MonoBehaviour
{
    public GameObject AchievementsRBItem;
    public Text AchievementsRBCount;
    // Use this for initialization
    void Start () {
        StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime*2));
    }

    private IEnumerator SlowUpdate(float time)
    {
        // activeSelf is checked before each refresh; the count is read again on every pass.
        while (gameObject.activeSelf)
        {
            SlowUpdate();
            yield return new WaitForSeconds(time);
        }
    }

    private void SlowUpdate()
    {
        var count = CalculateAchievements.GetActiveAchievementCount();
        AchievementsRBItem.SetActive(count > 0);
        AchievementsRBCount.text = count.ToString();
    }
}
