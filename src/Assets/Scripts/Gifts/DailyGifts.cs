using UnityEngine;

/// <summary>
/// Decides whether the daily gift is waiting (GameConstants.hasMainMenuGift): a day after the last one was taken.
/// The menu keeps its gift panel open while it waits.
/// </summary>
public class DailyGifts : MonoBehaviour
{
    public static DailyGifts Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        UpdateState();
    }

    public void UpdateState()
    {
        GameConstants.hasMainMenuGift = ToTheTop.SaveLoadData.GetDayGift() == 0;
    }
}
