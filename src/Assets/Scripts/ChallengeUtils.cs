/*
 * Keeps the player's challenge list in memory, tracks progress against it, chooses which
 * challenges are active, and saves it as an encrypted JSON file. LoadChallenges reads the saved
 * file, or the bundled resource when there is no file. It groups all challenges by Group into
 * GameConstants.Challenges.AllChallenges, then fills ActiveChallenges, which holds up to three
 * challenges. Gameplay code reports events through CheckChallenge, which raises Collected, shows
 * progress and completion text, and asks for a save. Saves are debounced through a coroutine on
 * InitializeTTT. Each save merges the active instances back into the full list before it is
 * encrypted on another thread and written. Level maths from experience sits alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public static class ChallengeUtils
{
    /// <summary>
    /// Version number written into each save. It stays 0 unless UpdateChallengeFile finds a newer
    /// bundled version and copies that version number here.
    /// </summary>
    static int NewChallengeVersion = 0;
    private static string myJson;
    private static string filePath;
    /// <summary>
    /// Colour of the floating "current/max" progress text thrown over the player.
    /// </summary>
    private static Color flyTextColor = new Color(0.933f, 0.752f, 0.0f, 1);

    /// <summary>
    /// On Android the file goes under persistentDataPath. Other platforms use a relative name, so
    /// the location depends on the process's working directory.
    /// </summary>
    public static string GetChallengePath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.persistentDataPath + "//Challenges.data";
        }
        else
        {
            return "Challenges.data";
        }
    }

    /// <summary>
    /// File.Delete does not throw when the file is missing. The reload then finds no file and
    /// rebuilds every challenge from the bundled resource, so all progress is lost.
    /// </summary>
    public static void ClearChallenges()
    {
        File.Delete(GetChallengePath());
        LoadChallenges();
    }

    /// <summary>
    /// Marks active Buy challenges as completed when their purchase has already happened (the ninja
    /// or builder was ordered, or energy is enabled). Returns true if at least one matched,
    /// including challenges that were already completed. It does not save; the caller must save if
    /// needed.
    /// </summary>
    public static bool CheckCompleteActiveOrderedChallenge()
    {
        bool isAction = false;
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
        {
            if ((GameConstants.Challenges.ActiveChallenges[i].Action == JsonClasses.Challenge.ACTION.Buy))
            {
                if (GameConstants.Challenges.ActiveChallenges[i].ItemID.Equals("Ninja") && GameConstants.isNinjaOrdered || 
                    (GameConstants.Challenges.ActiveChallenges[i].ItemID.Equals("Builder") && GameConstants.isBuilderOrdered) ||
                    (GameConstants.Challenges.ActiveChallenges[i].ItemID.Equals("LearnEnergySkill") && GameConstants.isEnergyEnabled))
                {
                    GameConstants.Challenges.ActiveChallenges[i].Completed = true; 
                    isAction = true;
                }
            }
        }
        return isAction;
    }


    /// <summary>
    /// Records one event for every active, uncompleted challenge whose Action and ItemID match.
    /// With isIncrement the value is added to Collected, otherwise Collected is set to it; for
    /// example, Finish with increment 7 and isIncrement false sets Collected to 7. Events from
    /// outside a game (isInGame false) are saved at once, while in-game progress is saved only when
    /// a challenge completes.
    /// </summary>
    public static void CheckChallenge(JsonClasses.Challenge.ACTION Action, string ID, int increment = 1, bool isIncrement = true, bool isInGame = true)
    {
        // Benchmark runs never touch challenge progress.
        if (GameConstants.Benchmark)
        {
            return;
        }

        // Until the tutorial is complete, only Buy and Spend events count toward challenges.
        if (!GameConstants.Tutorial.isComplete)
        {
            if (Action != JsonClasses.Challenge.ACTION.Buy && Action != JsonClasses.Challenge.ACTION.Spend)
            {
                return;
            }
        }

        // Finish events are ignored while the challenges panel of the main menu is open.
        if (Action == JsonClasses.Challenge.ACTION.Finish && MainMenu.Instance != null && MainMenu.Instance.challengesAppearable.Opened)
        {
            return;
        }

        bool saveNow = false;

        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
        {
            if (Action == GameConstants.Challenges.ActiveChallenges[i].Action && GameConstants.Challenges.ActiveChallenges[i].ItemID.Equals(ID) && !GameConstants.Challenges.ActiveChallenges[i].Completed)
            {
                // Challenges timed Ingame only count progress made during a game, so events from
                // outside a game skip them.
                if (GameConstants.Challenges.ActiveChallenges[i].Time == JsonClasses.Challenge.TIME.Ingame && !isInGame)
                {
                    continue;
                }
                if (isIncrement)
                {
                    GameConstants.Challenges.ActiveChallenges[i].Collected += increment;

                    if (!isInGame)
                    {
                        saveNow = true;
                    }

                    // Progress text is thrown only during gameplay, when GameUI, DeadUI and the
                    // Player all exist.
                    if (isIncrement && GameUI.Instance != null && DeadUI.Instance != null && Player.Instance != null)

                    {
                        int current = GameConstants.Challenges.ActiveChallenges[i].Collected;
                        int max = GameConstants.Challenges.ActiveChallenges[i].Quantity;
                        // HaveToShow limits the floating text to milestone percentages, so not
                        // every increment produces text.
                        bool showProgress = HaveToShow(current, max, GameConstants.Challenges.ActiveChallenges[i].ID);

                        if (showProgress)
                            TextThrower.Instance.ThrowText(Utils.FromWorldToUI(Player.Instance.transform.position), current + "/" + max, flyTextColor, -1);
                    }
                }
                else
                {
                    if (!isInGame)
                    {
                        saveNow = true;
                    }

                    GameConstants.Challenges.ActiveChallenges[i].Collected = increment;
                }
                // Completion is checked after both the add and the set branches, so a single large
                // increment can complete the challenge. Once Completed is set, later events no
                // longer match it.
                if (GameConstants.Challenges.ActiveChallenges[i].Collected >= GameConstants.Challenges.ActiveChallenges[i].Quantity)
                {
                    saveNow = true;
                    GameConstants.Challenges.ActiveChallenges[i].Completed = true;
                    Telemetry.ChallengeComplete(GameConstants.Challenges.ActiveChallenges[i].ID, GameConstants.Challenges.ActiveChallenges[i].Text, GameConstants.Challenges.ActiveChallenges[i].Quantity);

                    if (MainMenu.Instance != null && MainMenu.Instance.challengesAppearable.Opened && Challenge.Instance != null)
                    {
                        Challenge.Instance.UpdateAnimation();
                    }

                    // saveNow is always true at this point. The request is debounced, so the
                    // second request after the loop only restarts the same pending save.
                    if (saveNow)
                    {
                        SaveChallenges();
                    }

                    // The completion message goes to the first UI that exists, in this order:
                    // in-game UI, then an active main menu, then an active shop. The localized
                    // text is a format string that receives Quantity. Errors while formatting are
                    // swallowed in the first two branches.
                    if (GameUI.Instance != null)
                    {
                        try
                        {
                            GameUI.Instance.ShowBoxItem(string.Format(LocalizationManager.GetLocalizedValue(GameConstants.Challenges.ActiveChallenges[i].Text), GameConstants.Challenges.ActiveChallenges[i].Quantity) + LocalizationManager.GetLocalizedValue("Completed"));
                        }
                        catch { }
                    }
                    else
                        if (MainMenu.Instance != null && MainMenu.Instance.isActiveAndEnabled)
                    {
                        try
                        {
                            MainMenu.Instance.ShowPopupText(string.Format(LocalizationManager.GetLocalizedValue(GameConstants.Challenges.ActiveChallenges[i].Text), GameConstants.Challenges.ActiveChallenges[i].Quantity) + LocalizationManager.GetLocalizedValue("Completed"));
                        }
                        catch { }
                    }
                    else
                            if (ShopController.Instance != null && ShopController.Instance.isActiveAndEnabled)
                    {
                        ShopController.Instance.ShowPopupText(string.Format(LocalizationManager.GetLocalizedValue(GameConstants.Challenges.ActiveChallenges[i].Text), GameConstants.Challenges.ActiveChallenges[i].Quantity) + LocalizationManager.GetLocalizedValue("Completed"));
                    }
                }
            }
        }

        if (saveNow)
        {
            SaveChallenges();
        }
    }

    /// <summary>
    /// Maps a challenge ID to the milestone percentages already shown for it. It lives only in
    /// memory, so the milestones can appear again after a restart.
    /// </summary>
    private static Dictionary<int, List<int>> showedPercentsDic = new Dictionary<int, List<int>>();

    /// <summary>
    /// Decides whether a progress change deserves floating text. At 95% or more it always does.
    /// Otherwise each of 90, 75, 50 and 25 is shown once, and a higher milestone already shown
    /// suppresses the lower ones. Example: with Collected 3 and Quantity 4, percent is 75, so 75 is
    /// stored and the method returns true. A second 3/4 finds 75 already stored, and the 50 check
    /// also matches 75, so it returns false.
    /// </summary>
    private static bool HaveToShow(int currentProgress, int maxProgress, int id)
    {
        if (!showedPercentsDic.ContainsKey(id))
            showedPercentsDic.Add(id, new List<int>());

        List<int> showedPercents = showedPercentsDic[id];

        // Float division truncated to an int: 3/4 gives 75, and 2/3 gives 66.
        int percent = (int)((float)currentProgress / (float)maxProgress * 100f);

        if (percent >= 95)
        {
            return true;
        }

        if (percent >= 90)
        {
            if (!showedPercents.Exists(x => x >= 90))
            {
                showedPercents.Add(90);

                return true;
            }
        }

        if (percent >= 75)
        {
            if (!showedPercents.Exists(x => x >= 75))
            {
                showedPercents.Add(75);

                return true;
            }
        }

        if (percent >= 50)
        {
            if (!showedPercents.Exists(x => x >= 50))
            {
                showedPercents.Add(50);

                return true;
            }
        }

        if (percent >= 25)
        {
            if (!showedPercents.Exists(x => x >= 25))
            {
                showedPercents.Add(25);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The pending save coroutine. It is kept so that a newer save request can cancel an older one
    /// that has not yet run.
    /// </summary>
    static Coroutine routine = null;
    /// <summary>
    /// Debounces saving. Each call stops the pending coroutine and starts a new one that waits 0.5
    /// seconds, so a burst of calls writes the file once. Without InitializeTTT.Instance nothing is
    /// scheduled and only a log line is written.
    /// </summary>
    public static void SaveChallenges()
    {
        if (routine != null && InitializeTTT.Instance != null)
            InitializeTTT.Instance.StopCoroutine(routine);

        if (InitializeTTT.Instance != null)
            routine = InitializeTTT.Instance.StartCoroutine(SaveChallengesCor(0.5f));
        else
            Debug.Log("SomethingStrange!");
    }

    /// <summary>
    /// Waits one frame plus the delay. It then flattens every group into one array and swaps in the
    /// matching active instance by ID, so that active progress is the one written. The JSON is
    /// encrypted off the main thread, and the callback writes the file.
    /// </summary>
    static IEnumerator SaveChallengesCor(float delay = 0)
    {
        yield return null;
        yield return new WaitForSeconds(delay);

        int totalCount = 0;

        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            totalCount += challenge.Value.Count;
        }

        JsonClasses.Challenges challenges = new JsonClasses.Challenges();
        challenges.Version = NewChallengeVersion;
        challenges.challengeList = new JsonClasses.Challenge[totalCount];

        int i = 0;
        int challengesIterated = 0;



        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            for (int j = 0; j < challenge.Value.Count; j++)
            {
                challenges.challengeList[i] = challenge.Value[j];

                for (int k = 0; k < GameConstants.Challenges.ActiveChallenges.Count; k++)
                {
                    if (challenges.challengeList[i].ID == GameConstants.Challenges.ActiveChallenges[k].ID)
                    {
                        challenges.challengeList[i] = GameConstants.Challenges.ActiveChallenges[k];
                    }
                }

                i++;
            }

            challengesIterated++;
            // Gives control back to the engine for a frame after every 10 groups, which spreads a
            // large list over several frames.
            if (challengesIterated % 10 == 0)
                yield return null;
        }

        string json = JsonUtility.ToJson(challenges);
        SPlayerPrefs.encryptThreaded(json, SaveChallenges);
    }

    /// <summary>
    /// Callback for the threaded encryption. It overwrites the challenge file with the encrypted
    /// text.
    /// </summary>
    static void SaveChallenges(string encryptedJson)
    {
        string filePath = GetChallengePath();
        File.WriteAllText(filePath, encryptedJson);
    }

    private static int SortByGroup(JsonClasses.Challenge c1, JsonClasses.Challenge c2)
    {
        return c1.Group.CompareTo(c2.Group);
    }

    private static int SortByScore(JsonClasses.Challenge c1, JsonClasses.Challenge c2)
    {
        return c1.Score.CompareTo(c2.Score);
    }

    /// <summary>
    /// Moves an unreadable save aside. The file is copied to a sibling named with "_CORRUPTED",
    /// replacing any earlier copy, and then deleted. The next load therefore sees no file and falls
    /// back to the bundled data.
    /// </summary>
    static void PickleCorruptedChallenges(string path)
    {
        string resPath = GetChallengePath().Replace(".data", "_CORRUPTED.data");
        if (File.Exists(resPath)) File.Delete(resPath);
        File.Copy(path, resPath);
        File.Delete(path);
    }

    /// <summary>
    /// Checks the save and migrates it if needed. It returns false only when decryption or parsing
    /// throws, after the file has been moved aside. When the bundled resource has a higher Version,
    /// the bundled list becomes the new save. Each bundled challenge takes Active, Completed and
    /// Collected from the saved entry with the same ID, so challenges that are not in the bundled
    /// list are dropped. The result is then encrypted and rewritten.
    /// </summary>
    static bool UpdateChallengeFile(string filePath)
    {
        string myJson = File.ReadAllText(filePath);

        try
        {
            myJson = SPlayerPrefs.decrypt(myJson);

            JsonClasses.Challenges decryptTest = JsonUtility.FromJson<JsonClasses.Challenges>(myJson);

            // If the decrypted text does not yield an object, the raw file text is parsed as plain
            // JSON instead, and that text goes on to the version comparison.
            if (decryptTest == null)
            {
                myJson = File.ReadAllText(filePath);
                decryptTest = JsonUtility.FromJson<JsonClasses.Challenges>(myJson);
            }
        }
        catch
        {
            PickleCorruptedChallenges(filePath);
            return false;
        }

        TextAsset challenges = Resources.Load<TextAsset>("JsonData/Challenges");

        JsonClasses.Challenges savedChallegns = JsonUtility.FromJson<JsonClasses.Challenges>(myJson);
        JsonClasses.Challenges updatedChallegns = JsonUtility.FromJson<JsonClasses.Challenges>(challenges.text);

        if (updatedChallegns.Version > savedChallegns.Version)
        {
            NewChallengeVersion = updatedChallegns.Version;

            for (int i = 0; i < updatedChallegns.challengeList.Length; i++)
            {
                for (int j = 0; j < savedChallegns.challengeList.Length; j++)
                {
                    if (updatedChallegns.challengeList[i].ID == savedChallegns.challengeList[j].ID)
                    {
                        updatedChallegns.challengeList[i].Active = savedChallegns.challengeList[j].Active;
                        updatedChallegns.challengeList[i].Completed = savedChallegns.challengeList[j].Completed;
                        updatedChallegns.challengeList[i].Collected = savedChallegns.challengeList[j].Collected;
                    }
                }
            }
            File.Delete(filePath);
            myJson = JsonUtility.ToJson(updatedChallegns);
            File.WriteAllText(filePath, SPlayerPrefs.encrypt(myJson));
        }
        return true;
    }

    /// <summary>
    /// Builds AllChallenges from scratch. It uses the migrated save file if there is one, otherwise
    /// the bundled resource. The challenges are sorted by Group and bucketed into lists keyed by
    /// group, and each list is sorted by Score. Active challenges are then picked again, and
    /// in-game progress is normalised.
    /// </summary>
    public static void LoadChallenges()
    {
        JsonClasses.Challenges savedChallegns;

        string filePath = GetChallengePath();
        if (File.Exists(filePath))
        {
            bool isUpdateNormal = UpdateChallengeFile(filePath);
            // A failed update has already moved the file aside, so this recursive call takes the
            // bundled-resource branch and ends.
            if (!isUpdateNormal)
            {
                LoadChallenges();
                return;
            }

            string myJson = File.ReadAllText(filePath);
            myJson = SPlayerPrefs.decrypt(myJson);


            savedChallegns = JsonUtility.FromJson<JsonClasses.Challenges>(myJson);
        }
        else
        {
            TextAsset challengs = Resources.Load<TextAsset>("JsonData/Challenges");
            savedChallegns = JsonUtility.FromJson<JsonClasses.Challenges>(challengs.text);
        }

        if (savedChallegns == null)
        {
            Utils.LOG_ERROR("Challenges data is empty");
        }

        List<JsonClasses.Challenge> unsortedChallenges = new List<JsonClasses.Challenge>();

        for (int i = 0; i < savedChallegns.challengeList.Length; i++)
        {
            unsortedChallenges.Add(savedChallegns.challengeList[i]);
        }

        unsortedChallenges.Sort(SortByGroup);

        GameConstants.Challenges.AllChallenges.Clear();

        for (int i = 0; i < unsortedChallenges.Count; i++)
        {
            if (!GameConstants.Challenges.AllChallenges.ContainsKey(unsortedChallenges[i].Group))
                GameConstants.Challenges.AllChallenges.Add(unsortedChallenges[i].Group, new List<JsonClasses.Challenge>());

            GameConstants.Challenges.AllChallenges[unsortedChallenges[i].Group].Add(unsortedChallenges[i]);
        }

        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            challenge.Value.Sort(SortByScore);
        }

        GameConstants.Challenges.ActiveChallenges.Clear();
        GetActiveChallenges();
        CleanInGameChallengesData();
    }

    /// <summary>
    /// A challenge may become active only if it is neither active nor completed and its item's
    /// feature is unlocked. Cut targets are also allowed once the matching ninja or builder has
    /// been ordered. With isSoft, only an uncompleted active challenge in the same Group blocks it,
    /// which lets a completed slot be replaced by a challenge from its own group. Without isSoft,
    /// any active challenge in the same Group blocks it.
    /// </summary>
    public static bool IsChallengeAllowed(JsonClasses.Challenge Challenge, bool isSoft = false)
    {
        bool isAllowed = true;

        if (Challenge.Active || Challenge.Completed)
        {
            isAllowed = false;
        }

        if (Challenge.Action == JsonClasses.Challenge.ACTION.Buy)
        {
            if (Challenge.ItemID.Equals("Katana") && !GameConstants.isKatanaEnabled ||
                Challenge.ItemID.Equals("Helmet") && !GameConstants.isHelmetEnabled ||
                Challenge.ItemID.Equals("Energy") && !GameConstants.isEnergyEnabled)
            {
                isAllowed = false;
            }
        }
        if (Challenge.Action == JsonClasses.Challenge.ACTION.Finish)
        {
            if (Challenge.ItemID.Equals("Katana") && !GameConstants.isKatanaEnabled ||
                Challenge.ItemID.Equals("Helmet") && !GameConstants.isHelmetEnabled)
            {
                isAllowed = false;
            }
        }
        if (Challenge.Action == JsonClasses.Challenge.ACTION.Cut)
        {
            if (Challenge.ItemID.Equals("Cat") && !GameConstants.isKatanaEnabled && !GameConstants.isNinjaOrdered ||
                Challenge.ItemID.Equals("Man") && !GameConstants.isKatanaEnabled && !GameConstants.isNinjaOrdered ||
                Challenge.ItemID.Equals("Tits") && !GameConstants.isKatanaEnabled && !GameConstants.isNinjaOrdered ||
                Challenge.ItemID.Equals("Bottle") && !GameConstants.isHelmetEnabled && !GameConstants.isBuilderOrdered ||
                Challenge.ItemID.Equals("Brick") && !GameConstants.isHelmetEnabled && !GameConstants.isBuilderOrdered ||
                Challenge.ItemID.Equals("WFPot") && !GameConstants.isHelmetEnabled && !GameConstants.isBuilderOrdered)
            {
                isAllowed = false;
            }
        }
        // This Buy check returns at once instead of setting the flag, which skips the group checks
        // below; the result is false either way.
        if (Challenge.Action == JsonClasses.Challenge.ACTION.Buy)
        {
            if (Challenge.ItemID.Equals("Helmet") && !GameConstants.isHelmetEnabled ||
                Challenge.ItemID.Equals("Sword") && !GameConstants.isKatanaEnabled ||
                Challenge.ItemID.Equals("Energy") && !GameConstants.isEnergyEnabled)
            {
                return false;
            }
        }

        if (isSoft)
        {
            for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
            {
                if (GameConstants.Challenges.ActiveChallenges[i].Group == Challenge.Group && !GameConstants.Challenges.ActiveChallenges[i].Completed)
                {
                    isAllowed = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
            {
                if (GameConstants.Challenges.ActiveChallenges[i].Group == Challenge.Group)
                {
                    isAllowed = false;
                }
            }
        }

        return isAllowed;
    }

    /// <summary>
    /// Rebuilds the active list from the Active flags stored in the loaded data. The order follows
    /// the dictionary and the score sort.
    /// </summary>
    public static void GetSavedActiveChallenges()
    {
        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            for (int i = 0; i < challenge.Value.Count; i++)
            {
                if (challenge.Value[i].Active)
                {
                    GameConstants.Challenges.ActiveChallenges.Add(challenge.Value[i]);
                }
            }
        }
    }

    /// <summary>
    /// Reports whether any challenge under the strict rules could be picked at some remaining
    /// score. The index argument is not read.
    /// </summary>
    public static bool IsNextAvailable(int index)
    {
        List<int> scores = GetScoreArray();
        int i = 0;
        List<JsonClasses.Challenge> candidates = new List<JsonClasses.Challenge>();
        while (i < scores.Count && scores[i] <= scores[scores.Count - 1])
        {
            foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
            {
                for (int k = 0; k < challenge.Value.Count; k++)
                {
                    if (challenge.Value[k].Score == scores[i] && IsChallengeAllowed(challenge.Value[k]))
                    {
                        candidates.Add(challenge.Value[k]);
                    }
                }
            }

            i++;
        }

        return candidates.Count > 0 ? true : false;
    }

    /// <summary>
    /// Fills the active list up to three, or replaces slot finishIndex. Scores are tried from
    /// lowest to highest, and a random allowed candidate is picked at each score before moving to a
    /// higher one. Example: with one free slot and candidates A and B at score 10, one of them is
    /// chosen at random and the method stops.
    /// </summary>
    public static void GetActiveChallenges(int finishIndex = -1, bool isSoft = false)
    {
        if (GameConstants.Challenges.ActiveChallenges.Count == 0)
        {
            GetSavedActiveChallenges();
        }

        if (GameConstants.Challenges.ActiveChallenges.Count < 3 || finishIndex != -1)
        {
            List<int> scoresArray = GetScoreArray();

            for (int i = 0; i < scoresArray.Count && scoresArray[i] <= scoresArray[scoresArray.Count - 1]; i++)
            {
                List<JsonClasses.Challenge> candidates = new List<JsonClasses.Challenge>();

                foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
                {
                    for (int k = 0; k < challenge.Value.Count; k++)
                    {
                        if (challenge.Value[k].Score == scoresArray[i] && IsChallengeAllowed(challenge.Value[k], isSoft))
                        {
                            candidates.Add(challenge.Value[k]);
                        }
                    }
                }

                // When nothing at this score can replace the finished slot, the challenge there is
                // only marked inactive. It stays in the list, and finishIndex remains set, so
                // higher scores are still tried.
                if (candidates.Count == 0 && finishIndex != -1)
                {
                    GameConstants.Challenges.ActiveChallenges[finishIndex].Active = false;
                }
                while (candidates.Count > 0 && (finishIndex != -1 || GameConstants.Challenges.ActiveChallenges.Count < 3))
                {
                    int rand = Utils.RandomRange(0, candidates.Count);
                    candidates[rand].Active = true;
                    if (finishIndex != -1)
                    {
                        GameConstants.Challenges.ActiveChallenges[finishIndex] = candidates[rand];
                    }
                    else
                    {
                        GameConstants.Challenges.ActiveChallenges.Add(candidates[rand]);
                    }
                    // finishIndex is cleared after the first replacement. Further picks at this
                    // score then only happen while fewer than three challenges are active.
                    finishIndex = -1;
                    candidates.Remove(candidates[rand]);
                }
                // Stops early once the list is full and this score still has unused candidates.
                // Otherwise the loop keeps going to higher scores.
                if (candidates.Count > 0 && GameConstants.Challenges.ActiveChallenges.Count >= 3)
                {
                    SaveChallenges();
                    return;
                }
            }
        }
        SaveChallenges();
    }

    /// <summary>
    /// Returns the distinct positive scores of challenges that are neither completed nor active, in
    /// ascending order.
    /// </summary>
    public static List<int> GetScoreArray()
    {
        List<int> ScoreList = new List<int>();

        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            for (int i = 0; i < challenge.Value.Count; i++)
            {
                if (!challenge.Value[i].Completed)
                {
                    if (challenge.Value[i].Score > 0)
                    {
                        if (!challenge.Value[i].Active)
                        {
                            // Find returns 0, the default for int, when nothing matches. Because
                            // only scores above 0 reach this point, 0 means the score is not yet
                            // in the list.
                            if (ScoreList.Find(p => p == challenge.Value[i].Score) == 0)
                            {
                                ScoreList.Add(challenge.Value[i].Score);
                            }
                        }
                    }
                }
            }
        }

        ScoreList.Sort();
        return ScoreList;
    }

    /// <summary>
    /// For every completed active challenge, the stored entry with the same ID is replaced by the
    /// active instance and marked inactive. Its slot k is then refilled using the soft rules, so
    /// its own group can supply the successor. After the refill, slot k holds an uncompleted
    /// challenge and does not match again.
    /// </summary>
    public static void GetNewActiveChallenges()
    {
        foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges)
        {
            for (int j = 0; j < challenge.Value.Count; j++)
            {
                for (int k = 0; k < GameConstants.Challenges.ActiveChallenges.Count; k++)
                {
                    if (challenge.Value[j].ID == GameConstants.Challenges.ActiveChallenges[k].ID && GameConstants.Challenges.ActiveChallenges[k].Completed)
                    {
                        challenge.Value[j] = GameConstants.Challenges.ActiveChallenges[k];
                        challenge.Value[j].Active = false;
                        GetActiveChallenges(k, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the last level and experience count through SPlayerPrefs and flushes them at once.
    /// </summary>
    public static void SaveLastPlayerLevelAndCompleted()
    {
        SPlayerPrefs.SetInt("GameConstants.lastLevel", GameConstants.lastLevel);
        SPlayerPrefs.SetInt("GameConstants.lastExpCount", GameConstants.lastExpCount);
        SPlayerPrefs.Save();
    }

    /// <summary>
    /// Ingame challenges keep progress only within a single game, so unfinished ones go back to 0
    /// and finished ones are clamped to Quantity. Immediately challenges keep their progress but
    /// are capped at Quantity, for example Collected 12 with Quantity 10 becomes 10. The result is
    /// then saved.
    /// </summary>
    public static void CleanInGameChallengesData()
    {
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
        {
            if (GameConstants.Challenges.ActiveChallenges[i].Time == JsonClasses.Challenge.TIME.Ingame)
            {
                if (GameConstants.Challenges.ActiveChallenges[i].Collected < GameConstants.Challenges.ActiveChallenges[i].Quantity)
                {
                    GameConstants.Challenges.ActiveChallenges[i].Collected = 0;
                }
                else
                {
                    GameConstants.Challenges.ActiveChallenges[i].Collected = GameConstants.Challenges.ActiveChallenges[i].Quantity;
                }
            }
            if (GameConstants.Challenges.ActiveChallenges[i].Time == JsonClasses.Challenge.TIME.Immediately)
            {
                if (GameConstants.Challenges.ActiveChallenges[i].Collected > GameConstants.Challenges.ActiveChallenges[i].Quantity)
                {
                    GameConstants.Challenges.ActiveChallenges[i].Collected = GameConstants.Challenges.ActiveChallenges[i].Quantity;
                }
            }
        }
        SaveChallenges();
    }

    /// <summary>
    /// Works out the level from the current experience plus addMe, for example to preview a reward
    /// before it is granted.
    /// </summary>
    public static void GetPlayerLevel(out int level, out int expLeft, int addMe = 0)
    {
        GetLevelForExp(GameConstants.Experience, out level, out expLeft, addMe);
    }

    /// <summary>
    /// Starts at level 1 and takes away each level's cost until the remainder is smaller than the
    /// next cost. Example: with exp 8000, level 1 costs 3000, leaving 5000 at level 2. Level 2
    /// costs 4000, leaving 1000 at level 3. Since 1000 is less than 5000, the result is level 3
    /// with expLeft 1000.
    /// </summary>
    public static void GetLevelForExp(int exp, out int level, out int expLeft, int addMe = 0)
    {
        int tempExp = exp;
        level = 1;
        tempExp += addMe;

        while (tempExp >= GetMaxExpToTheLevel(level))
        {
            tempExp -= GetMaxExpToTheLevel(level);
            level += 1;
        }

        expLeft = tempExp;
    }

    /// <summary>
    /// Each level costs (level + 2) × 1000 experience: 3000 for level 1, 4000 for level 2, and so
    /// on.
    /// </summary>
    public static int GetMaxExpToTheLevel(int level)
    {
        return (level + 2) * 1000;
    }

    /// <summary>
    /// Cost of the player's current level, GameConstants.Level.
    /// </summary>
    public static int GetMaxExpToTheLevel()
    {
        return GetMaxExpToTheLevel(GameConstants.Level);
    }
}
