/*
 * Each hero button gets its row through the Initialize coroutine, which waits for GameLoad before
 * drawing. A click on a hero not yet owned first checks and spends coins (Buy), then every click
 * selects the hero. Selecting switches the shared GameConstants hero state, reloads that hero's
 * records from the prefs and redraws every button in MainMenu.PlayersButtons. The redraw also
 * refreshes the menu's record display and its hero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero's button in the main menu (MainMenu.PlayersButtons): shows the hero as selected, owned or for sale,
/// selects an owned hero and buys one for sale for its EndPrice in coins.
/// </summary>
public class PlayerItem : MonoBehaviour
{
    public Image image;
    public GameObject price;
    public Text priceText;

    private JsonClasses.PlayerParams _params;

    /// <summary>
    /// It must be run with StartCoroutine. OnClick and UpdateView read _params, so they rely on
    /// this having reached its end.
    /// </summary>
    public IEnumerator Initialize(JsonClasses.PlayerParams playerParams)
    {
        // Each pass waits one frame. If loading is already done, the row is stored and drawn on
        // the first step.
        while (!GameLoad.LoadCompleted)
        {
            yield return null;
        }
        _params = playerParams;
        UpdateView();
    }

    public void OnClick()
    {
        if (!IsOrdered())
        {
            // Having exactly the price is enough: with 500 coins and an EndPrice of 500, Buy runs
            // and leaves 0.
            if (GameConstants.Money < _params.EndPrice)
            {
                PopupOkWindow.ShowPopup(LocalizationManager.GetLocalizedValue("Shop_NotEnoughMoney"), Utils.NeedIt.coin);
                return;
            }
            Buy();
        }
        Select();
    }

    private bool IsOrdered()
    {
        // A hero with EndPrice 0 is owned whatever the flags say. Ownership flags exist only for
        // Ninja and Builder, so any other hero with a price reads as not owned.
        return _params.EndPrice == 0
            || _params.ID == "Ninja" && GameConstants.isNinjaOrdered
            || _params.ID == "Builder" && GameConstants.isBuilderOrdered;
    }

    private void Buy()
    {
        GameConstants.Money -= _params.EndPrice;
        if (_params.ID == "Ninja")
        {
            GameConstants.isNinjaOrdered = true;
            GameConstants.Achievements.BuyNinja = true;
        }
        else if (_params.ID == "Builder")
        {
            GameConstants.isBuilderOrdered = true;
            GameConstants.Achievements.BuyBuilder = true;
        }
        // The purchase reaches achievements and challenges with a count of 1, keyed by the hero's
        // ID.
        CalculateAchievements.Calculate(_params.ID, 1);
        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Buy, _params.ID, 1, true, false);
        Telemetry.BuyHero(_params.ID);
    }

    /// <summary>
    /// Makes this hero the active one. The best floor, best score and statistics are kept per hero,
    /// so the previous hero's are saved first and this hero's are read.
    /// </summary>
    private void Select()
    {
        ToTheTop.SaveLoadData.SaveData();

        // Index doubles as the position in PlayersList that GameLoad uses at the next start.
        GameConstants.ActivePlayer = _params.Index;
        GameConstants.Player.Set(_params);
        ToTheTop.SaveLoadData.SetActivePlayer();
        // It reads GameConstants.Player.ID, so it has to run after Player.Set above.
        LoadHeroRecords();

        foreach (GameObject button in MainMenu.Instance.PlayersButtons)
        {
            button.GetComponent<PlayerItem>().UpdateView();
        }
        MainMenuPlayerControl.UpdateMe();
    }

    private static void LoadHeroRecords()
    {
        string id = GameConstants.Player.ID;
        // The keys are built from the hero's ID. A key never saved reads as 0, so a newly bought
        // hero starts with empty records.
        GameConstants.BestFloor = SPlayerPrefs.GetInt(id + "BestFloor", 0);
        GameConstants.BestScore = SPlayerPrefs.GetInt(id + "BestScore", 0);
        GameConstants.Statistics.GameTime = SPlayerPrefs.GetFloat(id + "Statistics.GameTime", 0);
        GameConstants.Statistics.Money = SPlayerPrefs.GetInt(id + "Statistics.Money", 0);
        GameConstants.Statistics.GamesCntr = SPlayerPrefs.GetInt(id + "Statistics.GamesCntr", 0);
        GameConstants.Statistics.TotalFloors = SPlayerPrefs.GetInt(id + "Statistics.TotalFloors", 0);
        GameConstants.Statistics.KatanasCntr = SPlayerPrefs.GetInt(id + "Statistics.KatanasCntr", 0);
        GameConstants.Statistics.HelmetCntr = SPlayerPrefs.GetInt(id + "Statistics.HelmetCntr", 0);
        GameConstants.Statistics.EnergyCntr = SPlayerPrefs.GetInt(id + "Statistics.EnergyCntr", 0);
        GameConstants.Statistics.BoxCntr = SPlayerPrefs.GetInt(id + "Statistics.BoxCntr", 0);
        GameConstants.Statistics.GodModeCntr = SPlayerPrefs.GetInt(id + "Statistics.GodModeCntr", 0);
        GameConstants.Statistics.GuardModeCntr = SPlayerPrefs.GetInt(id + "Statistics.GuardModeCntr", 0);
        GameConstants.Statistics.EnemyBoxCntr = SPlayerPrefs.GetInt(id + "Statistics.EnemyBoxCntr", 0);
        GameConstants.Statistics.InventoryCntr = SPlayerPrefs.GetInt(id + "Statistics.InventoryCntr", 0);
        GameConstants.Statistics.CrazyMoneyCntr = SPlayerPrefs.GetInt(id + "Statistics.CrazyMoneyCntr", 0);
    }

    private void UpdateView()
    {
        bool ordered = IsOrdered();
        bool selected = _params.Index == GameConstants.ActivePlayer;
        // The sprite is chosen in this order: the active hero gets its selected sprite; otherwise
        // an owned hero gets unselected and a hero for sale gets disabled. The price tag below
        // shows only while the hero is not owned.
        image.sprite = Resources.Load<Sprite>(selected ? _params.Image_UI_small_selected
            : ordered ? _params.Image_UI_small_unselected : _params.Image_UI_small_disabled);
        price.SetActive(!ordered);
        priceText.text = Utils.MakeNumberBeauty(_params.EndPrice);
        // Only the active hero's button passes this test, so redrawing every button refreshes the
        // record display for that hero alone.
        if (selected)
        {
            MainMenu.Instance.ShowRecordIfNeed();
        }
    }
}
