/*
 * Per-challenge debug button. If the static Cheats.challengeCheatOn flag is off at wake-up, the
 * object destroys itself. Otherwise, pressing it sends the challenge at index id through
 * ChallengeUtils.CheckChallenge with that challenge's own quantity, marks it completed and asks
 * Challenge.Instance to run its completion sequence.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCheatsItem : MonoBehaviour {
    public Button CheatFinishChallenge;
    public int id;

    void Awake() {
        if (Cheats.challengeCheatOn) {
            CheatFinishChallenge.interactable = true;
        } else {
            CheatFinishChallenge.interactable = false;
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    public void CheatButtonPressed() {
        if (!CheatFinishChallenge)
            return;

        // Presses are ignored while any Challenge animation coroutine is counted as running, so a
        // new completion never overlaps one in progress.
        if (Challenge.animationProcessing != 0)
            return;

        ChallengeUtils.CheckChallenge(GameConstants.Challenges.ActiveChallenges[id].Action,
                                            GameConstants.Challenges.ActiveChallenges[id].ItemID,
                                            GameConstants.Challenges.ActiveChallenges[id].Quantity,
                                                    isIncrement: true, isInGame: true);

        GameConstants.Challenges.ActiveChallenges[id].Completed = true;
        Challenge.Instance.UpdateAnimation();
    }
}
