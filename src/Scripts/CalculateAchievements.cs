/*
 * Keeps one static achievements list, loaded lazily from an encrypted file or, when no file
 * exists, from the bundled JSON resource, and saved back encrypted. Calculate either adds to one
 * achievement's quantity and records newly reached tiers, or, with no ID, rebuilds the list of
 * completed tier images. The remaining queries find the first tier marked Completed but not
 * Finished, which CompleteActiveAchievement then finishes. UpdateAchievements seeds quantities and
 * the AchievementSkills bonuses from GameConstants counters when the resource copy is loaded, and
 * new tiers are announced to whichever UI screens are present.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CalculateAchievements
{
    /// <summary>
    /// Images of tiers reached exactly by Calculate calls with an ID since the last ID-less
    /// Calculate; the Contains check keeps each image once.
    /// </summary>
    public static List<string> newAchievements = new List<string>();
    /// <summary>
    /// Images of every satisfied tier, filled by the ID-less Calculate and by CheckManckin, whose
    /// count CheckManckin compares with the total tier count.
    /// </summary>
    public static List<string> completedAchievements = new List<string>();

    public static JsonClasses.Achievements achievementsList;

    /// <summary>
    /// Reads the data on first use; the result can still be null if loading produced nothing.
    /// </summary>
    public static JsonClasses.Achievements GetAchievements()
    {
        if (achievementsList == null) ReadAchievementsData();
        return achievementsList;
    }
    
    public static void Save()
    {
        // Nothing is written when the list is missing or empty, so an empty load never overwrites
        // a saved file.
        if (achievementsList == null || achievementsList.achievementsList == null || achievementsList.achievementsList.Length == 0)
        {
            return;
        }
        string json = JsonUtility.ToJson(achievementsList);
        string path = GetAchievementsPath();
        File.WriteAllText(path, SPlayerPrefs.encrypt(json));
    }

    private static string GetAchievementsPath()
    {
        // On iOS the file lives under persistentDataPath; elsewhere the relative name resolves
        // against the process working directory.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Application.persistentDataPath + "//Achievements.data";
        }
        return "Achievements.data";
    }
    
    /// <summary>
    /// Moves an unreadable file aside to the same path with _CORRUPTED before .data, replacing any
    /// earlier copy, so the next read finds no file.
    /// </summary>
    private static void PickleCorruptedAchievements(string path)
    {
        string fileName = GetAchievementsPath().Replace(".data", "_CORRUPTED.data");
        if (File.Exists(fileName)) File.Delete(fileName);
        File.Copy(path, fileName);
        File.Delete(path);
    }

    private static void ReadAchievementsData()
    {
        string path = GetAchievementsPath();
        if (File.Exists(path))
        {
            try
            {
                string json = SPlayerPrefs.decrypt(File.ReadAllText(path));
                achievementsList = JsonUtility.FromJson<JsonClasses.Achievements>(json);
            }
            catch
            {
                // After a decrypt or parse failure the bad file is gone, so the recursive call
                // takes the resource branch and recurses only once.
                PickleCorruptedAchievements(path);
                ReadAchievementsData();
                return;
            }
        }
        else
        {
            // When no file exists, defaults come from the resource and quantities are then seeded
            // from the saved counters; nothing is written until Save is called.
            TextAsset textAsset = Resources.Load<TextAsset>("JsonData/Achievements");
            achievementsList = JsonUtility.FromJson<JsonClasses.Achievements>(textAsset.text);
            UpdateAchievements();
        } 

        if (achievementsList == null) Utils.LOG_ERROR("Achievements data is empty");
    }

    /// <summary>
    /// Clears AchievementSkills first so bonuses are never counted twice, then sets each Quantity
    /// from GameConstants.Achievements and re-adds the bonuses.
    /// </summary>
    private static void UpdateAchievements()
    {
        GameConstants.AchievementSkills.Clear();
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            // Single-tier achievements are one-off flags: a set flag raises Quantity to the tier's
            // Count, so the check below marks the tier reached.
            if (achievement.Params.Length == 1)
            {
                bool isComplete = false;

                if (achievement.ID.Equals("Katana") && GameConstants.Achievements.FirstKatana)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Helmet") && GameConstants.Achievements.FirstHelmet)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Blood") && GameConstants.Achievements.FirstBlood)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Destroy") && GameConstants.Achievements.FirstDestroy)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Tutorial") && GameConstants.Achievements.TutorialFinished)
                {
                    isComplete = true;
                }
                // && binds tighter than ||, so this reads as (Ninja and BuyNinja) or (Builder and
                // BuyBuilder).
                if (achievement.ID.Equals("Ninja") && GameConstants.Achievements.BuyNinja || achievement.ID.Equals("Builder") && GameConstants.Achievements.BuyBuilder)
                {
                    isComplete = true;
                }

                if (isComplete)
                {
                    achievement.Quantity = achievement.Params[0].Count;
                }
            }
            else
            {
                // Multi-tier achievements copy their running counter; IDs not listed here keep the
                // Quantity read from the JSON.
                if (achievement.ID.Equals("Deads"))
                {
                    achievement.Quantity = GameConstants.Achievements.DeadCntr;
                }
                if (achievement.ID.Equals("Man"))
                {
                    achievement.Quantity = GameConstants.Achievements.ManCntr;
                }
                if (achievement.ID.Equals("Tits"))
                {
                    achievement.Quantity = GameConstants.Achievements.TitsCntr;
                }
                if (achievement.ID.Equals("Cat"))
                {
                    achievement.Quantity = GameConstants.Achievements.CatCntr;
                }
                if (achievement.ID.Equals("Brick"))
                {
                    achievement.Quantity = GameConstants.Achievements.BrickCntr;
                }
                if (achievement.ID.Equals("Bottle"))
                {
                    achievement.Quantity = GameConstants.Achievements.BottleCntr;
                }
                if (achievement.ID.Equals("WFPot"))
                {
                    achievement.Quantity = GameConstants.Achievements.WFPotCntr;
                }
            }

            // Each reached tier becomes Completed and Finished and adds 0.1 to both multipliers
            // and 1 to both slot increments; a counter meeting two of three tiers, for example,
            // adds 0.2 and 2.
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Quantity >= achievement.Params[i].Count)
                {
                    achievement.Params[i].Completed = true;
                    achievement.Params[i].Finished = true;

                    GameConstants.AchievementSkills.Money_Mult += 0.1f;
                    GameConstants.AchievementSkills.Score_Mult += 0.1f;
                    GameConstants.AchievementSkills.Katana_Slot_Inc += 1;
                    GameConstants.AchievementSkills.Helmet_Slot_Inc += 1;
                }
            }
        }
    }
    
    /// <summary>
    /// An empty ID (the default) clears both lists and rebuilds completedAchievements from stored
    /// progress. A named ID adds multiplier to that achievement's Quantity. Nothing happens in
    /// benchmark mode.
    /// </summary>
    public static void Calculate(string ID = "", int multiplier = 1)
    {
        if (GameConstants.Benchmark) return;

        if (string.IsNullOrEmpty(ID))
        {
            newAchievements.Clear();
            completedAchievements.Clear();
        }

        if (achievementsList == null) ReadAchievementsData();

        int acheiv_cntr = 0;
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            if (string.IsNullOrEmpty(ID))
            {
                if (achievement.Params.Length == 1)
                {
                    bool isComplete = false;

                    if (achievement.ID.Equals("Katana") && GameConstants.Achievements.FirstKatana)
                    {
                        isComplete = true;
                    }
                    if (achievement.ID.Equals("Helmet") && GameConstants.Achievements.FirstHelmet)
                    {
                        isComplete = true;
                    }
                    if (achievement.ID.Equals("Blood") && GameConstants.Achievements.FirstBlood)
                    {
                        isComplete = true;
                    }
                    if (achievement.ID.Equals("Destroy") && GameConstants.Achievements.FirstDestroy)
                    {
                        isComplete = true;
                    }
                    if (achievement.ID.Equals("Tutorial") && GameConstants.Achievements.TutorialFinished)
                    {
                        isComplete = true;
                    }
                    if (achievement.ID.Equals("Ninja") && GameConstants.Achievements.BuyNinja || achievement.ID.Equals("Builder") && GameConstants.Achievements.BuyBuilder)
                    {
                        isComplete = true;
                    }

                    // Unlike UpdateAchievements, this path marks the tier Completed but leaves
                    // Quantity and Finished unchanged.
                    if (isComplete)
                    {
                        if (!completedAchievements.Contains(achievement.Params[0].Image))
                        {
                            completedAchievements.Add(achievement.Params[0].Image);
                        }
                        achievement.Params[0].Completed = true;
                    }
                    acheiv_cntr++;
                }
                else
                {
                    acheiv_cntr += achievement.Params.Length;
                    for (int i = 0; i < achievement.Params.Length; i++)
                    {
                        // A tier counts as reached once Quantity meets its Count; for example,
                        // Quantity 12 with Counts 10, 50 and 100 completes only the first.
                        if (achievement.Params[i].Count <= achievement.Quantity)
                        {
                            if (!completedAchievements.Contains(achievement.Params[i].Image))
                            {
                                completedAchievements.Add(achievement.Params[i].Image);
                            }
                            achievement.Params[i].Completed = true;
                        }
                    }
                }
            }

            // With an empty ID, this branch runs only for an achievement whose own ID is also
            // empty.
            if (achievement.ID.Equals(ID))
            {
                achievement.Quantity += multiplier;
                for (int i = 0; i < achievement.Params.Length; i++)
                {
                    // Only an exact match on Count triggers here; going from 9 to 11 with
                    // multiplier 2, for example, does not hit a tier with Count 10 in this check.
                    if (achievement.Params[i].Count == achievement.Quantity && !achievement.Params[i].Completed)
                    {
                        achievement.Params[i].Completed = true;
                        if (!newAchievements.Contains(achievement.Params[i].Image))
                        {
                            newAchievements.Add(achievement.Params[i].Image);
                            // SuperPlayer tiers are still recorded in newAchievements, but no
                            // effect is shown for them.
                            if (achievement.ID  !=  "SuperPlayer")
                            {
                                ShowAchievementEffect(achievement.Params[i].Image);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refills completedAchievements as the ID-less Calculate does, without clearing it, and counts
    /// every tier. When all but one tier are complete, it marks the last tier of the last
    /// achievement Completed and returns true if that tier is not yet Finished.
    /// </summary>
    public static bool CheckManckin()
    {
        if (achievementsList == null) ReadAchievementsData();

        int acheiv_cntr = 0;
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            if (achievement.Params.Length == 1)
            {
                bool isComplete = false;

                if (achievement.ID.Equals("Katana") && GameConstants.Achievements.FirstKatana)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Helmet") && GameConstants.Achievements.FirstHelmet)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Blood") && GameConstants.Achievements.FirstBlood)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Destroy") && GameConstants.Achievements.FirstDestroy)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Tutorial") && GameConstants.Achievements.TutorialFinished)
                {
                    isComplete = true;
                }
                if (achievement.ID.Equals("Ninja") && GameConstants.Achievements.BuyNinja || achievement.ID.Equals("Builder") && GameConstants.Achievements.BuyBuilder)
                {
                    isComplete = true;
                }

                if (isComplete)
                {
                    if (!completedAchievements.Contains(achievement.Params[0].Image))
                    {
                        completedAchievements.Add(achievement.Params[0].Image);
                    }
                    achievement.Params[0].Completed = true;
                }
                acheiv_cntr++;
            }
            else
            {
                acheiv_cntr += achievement.Params.Length;
                for (int i = 0; i < achievement.Params.Length; i++)
                {
                    if (achievement.Params[i].Count <= achievement.Quantity)
                    {
                        if (!completedAchievements.Contains(achievement.Params[i].Image))
                        {
                            completedAchievements.Add(achievement.Params[i].Image);
                        }
                        achievement.Params[i].Completed = true;
                    }
                }
            }
        }

        // For example, with 20 tiers in all and 19 distinct completed images, the condition holds.
        if ((completedAchievements.Count + 1) == acheiv_cntr)
        {
            achievementsList.achievementsList[ achievementsList.achievementsList.Length - 1 ].Params[ achievementsList.achievementsList[ achievementsList.achievementsList.Length - 1 ].Params.Length - 1 ].Completed = true;
            if (!achievementsList.achievementsList[achievementsList.achievementsList.Length - 1].Params[achievementsList.achievementsList[achievementsList.achievementsList.Length - 1].Params.Length - 1].Finished)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts tiers waiting to be acknowledged: Completed but not yet Finished.
    /// </summary>
    public static int GetActiveAchievementCount()
    {
        if (achievementsList == null) ReadAchievementsData();

        int count = 0;
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the index, within its achievement, of the first pending tier, or 0 when none is
    /// pending, which looks the same as the first tier. This method and the next two require
    /// achievementsList to be loaded already.
    /// </summary>
    public static int GetCurrentAchievementStep()
    {
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the achievement that owns the first pending tier, or null; it scans in the same
    /// order as GetCurrentAchievementStep, so both refer to the same tier.
    /// </summary>
    public static JsonClasses.AchievementParams GetActiveAchievement()
    {
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    return achievement;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Finishes only the first pending tier, so repeated calls acknowledge tiers one at a time in
    /// list order.
    /// </summary>
    public static void CompleteActiveAchievement()
    {
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    achievement.Params[i].Finished = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Forwards the image path to every screen instance that is present and, where checked, active,
    /// so several may show it at once; MainMenu also requires MainMenuLoadController.GetState() to
    /// be true.
    /// </summary>
    public static void ShowAchievementEffect(string imagePath)
    {
        if (GameUI.Instance != null)
        {
            GameUI.Instance.ShowAchievementEffect(imagePath);
        }

        if (ShopController.Instance != null && ShopController.Instance.isActiveAndEnabled)
        {
            ShopController.Instance.ShowAchievementEffect(imagePath);
        }

        if (MainMenu.Instance != null && MainMenuLoadController.GetState())
        {
            MainMenu.Instance.ShowAchievementEffect(imagePath);
        }

        if (Achievements.Instance != null && Achievements.Instance.isActiveAndEnabled)
        {
            Achievements.Instance.ShowAchievementEffect(imagePath);
        }

        if (Tutorial.Instance != null)
        {
            Tutorial.Instance.ShowAchievementEffect(imagePath);
        }
    }
}
