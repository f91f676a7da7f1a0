/*
 * Shows the achievements badge while any uncompleted Buy challenge targets an item other than
 * "Builder" or "Ninja", rechecking on a slow timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopButton : MonoBehaviour
{
    public GameObject AchievementsRBItem;
    public UnityEngine.UI.Text AchievementsRBCount;
    // Start is called before the first frame update
    void Start()
    {
        // Polls at twice GameConstants.SlowUpdateTime; Start runs only once, so this loop is not
        // restarted by later re-enables.
        StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime*2));
    }
    IEnumerator SlowUpdate(float time)
    {
        while (gameObject.activeSelf)
        {
            // The first check runs immediately, before the first wait.
            SlowUpdate();
            yield return new WaitForSeconds(time);
        }
    }

    void SlowUpdate()
    {
        AchievementsRBItem.SetActive(GameConstants.Challenges.ActiveChallenges.Any(x => x.Action == JsonClasses.Challenge.ACTION.Buy && !x.Completed&&x.ItemID!="Builder" && x.ItemID != "Ninja"));
    }
    
}
