/*
 * Shows a circle marker when the loaded save reports a best floor above 1 and the demo flag is
 * still false. Start waits until loading finishes before its first sync, and Update then keeps the
 * circle's active state matched every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardDemoAfterFirstPlay : MonoBehaviour
{
    /// <summary>
    /// Public and static so it can be set from elsewhere; nothing in this class changes it.
    /// </summary>
    public static bool _leaderboardDemoBeenShown = false;
    public GameObject circle;

    public static bool NeedToShowLeaderboardDemo()
    {
        if (!ToTheTop.SaveLoadData.gameLoaded)
            return false;
        
        if (GameConstants.BestFloor > 1 && !_leaderboardDemoBeenShown)
            return true;
        return false;
    }

    IEnumerator OnLoad(Action onLoad)
    {
        // Polls once per frame until the save data reports loaded.
        while(!ToTheTop.SaveLoadData.gameLoaded)
            yield return null;
        onLoad.Invoke();
    }
    void Start()
    {
        StartCoroutine(OnLoad(() =>
        {
            if (circle.activeSelf != NeedToShowLeaderboardDemo())
                circle.SetActive(NeedToShowLeaderboardDemo());
        }));
    }
    void Update()
    {
        if (NeedToShowLeaderboardDemo() != circle.activeSelf)
            circle.SetActive(NeedToShowLeaderboardDemo());
    }
}
