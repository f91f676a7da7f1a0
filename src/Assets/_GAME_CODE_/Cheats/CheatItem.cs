/*
 * Editable row of the cheat list. Initialize shows a number and keeps the label as the row's key.
 * When the row is disabled, the typed number is written back to the GameConstants field that
 * matches that label. Plain values are overwritten, while achievement rows replay only the
 * increase through CalculateAchievements.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CheatItem : MonoBehaviour
{
    public Text description;
    public InputField Count;
    private string ID;
    private int shown;

    public void Initialize(int number, string text)
    {
        description.text = text;
        Count.text = number.ToString();
        ID = text;
        shown = number;
    }

    /// <summary>
    /// Leaves i unchanged when the text is not a valid integer, because the parse exception is
    /// swallowed.
    /// </summary>
    private void SetInt(ref int i)
    {
        try
        {
            i = Int32.Parse(Count.text);
        }
        catch { }
    }

    /// <summary>
    /// Edits take effect here, for example when Cheats.RemoveItems deactivates the row. Each label
    /// must match the string passed in Cheats.AddItems exactly, or nothing is written.
    /// </summary>
    void OnDisable()
    {
        if (ID.Equals("Money"))
        {
            SetInt(ref GameConstants.Money);
        }
        if (ID.Equals("Blood"))
        {
            SetInt(ref GameConstants.AlienBlood);
        }
        if (ID.Equals("Katana"))
        {
            SetInt(ref GameConstants.Katana);
            if (GameConstants.Katana > 0)
                GameConstants.isKatanaEnabled = true;
        }
        if (ID.Equals("Helmet"))
        {
            SetInt(ref GameConstants.Helmet);
            if (GameConstants.Helmet > 0)
                GameConstants.isHelmetEnabled = true;
        }
        if (ID.Equals("Start Floor (-8)"))
        {
            SetInt(ref GameConstants.MaxFloor);
            // Keeps the generated-floor bound tied to the new start floor; for example, MaxFloor 5
            // with DefaultFloor 3 gives 7.
            GameConstants.MaxGeneratedFloor = GameConstants.MaxFloor + GameConstants.DefaultFloor - 1;
        }
        if (ID.Equals("Deads"))
        {
            SetAchivement("Deads");
        }
        if (ID.Equals("Man kills"))
        {
            SetAchivement("Man");
        }
        if (ID.Equals("Tits kills"))
        {
            SetAchivement("Tits");
        }
        if (ID.Equals("Cat kills"))
        {
            SetAchivement("Cat");
        }
        if (ID.Equals("Bricks destroy"))
        {
            SetAchivement("Brick");
        }
        if (ID.Equals("Bottle destroy"))
        {
            SetAchivement("Bottle");
        }
        if (ID.Equals("Flower Hater"))
        {
            SetAchivement("WFPot");
        }
        if (ID.Equals("Energy Possibility +"))
        {
            SetInt(ref GameConstants.Cheats.EnergyPossibility);
        }
        if (ID.Equals("Box Possibility +"))
        {
            SetInt(ref GameConstants.Cheats.BoxPossibility);
        }
    }

    /// <summary>
    /// Calls Calculate once per unit of increase over the last shown value, so 3 raised to 5 makes
    /// two calls. A lower value makes no calls but becomes the new baseline. Text that doesn't
    /// parse changes nothing.
    /// </summary>
    private void SetAchivement(string id)
    {
        int i = shown;
        SetInt(ref i);
        for (int k = shown; k < i; k++)
        {
            CalculateAchievements.Calculate(id, 1);
        }
        shown = i;
    }
}
