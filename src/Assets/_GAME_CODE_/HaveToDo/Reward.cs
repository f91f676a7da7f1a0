/*
 * Pending level reward of alien blood and money. The three-argument constructor and Doublize save
 * it through SaveLoadData. Get pays it out as coins and blood thrown from the reward window's
 * popups, clears the saved copy, saves balances and resumes the challenge screen.
 */
using System;
using ToTheTop;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
                     
/// <summary>
/// тип класса - награда 
/// </summary>
public class Reward{
    protected int _bloodCount;
    protected int _moneyCount;
    protected bool _beenDoublized;

    public Reward(int bloodCount, int moneyCount, bool beenDoublized) {
        _bloodCount = bloodCount;
        _moneyCount = moneyCount;
        _beenDoublized = beenDoublized;

        SaveLoadData.SaveNewLevelReward(this);
    }

    /// <summary>
    /// Builds a zero reward and does not save it.
    /// </summary>
    public Reward() {
    }

    public int BloodCount {
        get { return _bloodCount; }
        set { _bloodCount = value; }
    }

    public int MoneyCount {
        get { return _moneyCount; }
        set { _moneyCount = value; }
    }

    public bool BeenDoublized {
        get { return _beenDoublized; }
    }

    /// <summary>
    /// Doubles both amounts at most once, so 50 blood and 100 money become 100 and 200, and saves
    /// the result; later calls do nothing.
    /// </summary>
    public void Doublize() {
        if (_beenDoublized)
            return;
        else {
            _beenDoublized = true;
            _bloodCount *= 2;
            _moneyCount *= 2;
            SaveLoadData.SaveNewLevelReward(this);
        }
    }

    /// <summary>
    /// Converts a world-space position into toMe's local space.
    /// </summary>
    static public Vector3 SoloveRelative(Vector3 rel, Transform toMe) {
        return toMe.InverseTransformPoint(rel);
    }

    public void Get() {
        // Needs NewLevelRewardWindow.Instance and Thrower.Instance to exist, since their
        // transforms are read directly.
        Vector3 moneyFrom = SoloveRelative(NewLevelRewardWindow.Instance.popupMoney.transform.position, Thrower.Instance.transform);
        Vector3 bloodFrom = SoloveRelative(NewLevelRewardWindow.Instance.popupAlienBlood.transform.position, Thrower.Instance.transform);
        Thrower.Instance.ThrowCoins(_moneyCount, moneyFrom, false);
        Thrower.Instance.ThrowBloods(_bloodCount, bloodFrom,false);
        SaveLoadData.ClearNewLevelReward();
        NewLevelRewardWindow.showDoubleIncome = false;
        SaveLoadData.SaveMoneyBloodAndExp();

        // Both amounts are zeroed after being thrown and saved.
        _bloodCount = 0;
        _moneyCount = 0;
        if (Challenge.Instance != null)
            Challenge.Instance.HaveToDoOnStartAfterAllAnims();
    }
}
