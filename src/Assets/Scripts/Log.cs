/*
 * Appends one line of lifetime statistics to a text file in the persistent data folder. The line
 * covers launch and game counts, scores, floors, money, item counts with slot capacity, and
 * achievement counters. Each call reads the whole file and writes it back with the new line added.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.IO;
using System;
using System.Linq;
using UnityEngine.UI;

public static class Log
{
    static public void WriteLog()
    {
        var path = Application.persistentDataPath + "//To_The_Top_Log.txt";
        // Item fields print as count/capacity, where capacity is the base slot count plus the
        // achievement increment; for example "Katana: 2/5". GameGUID is a new GUID on every line
        // and is not linked to the ids in GameStatistics.
        var increment = string.Concat(
                    "AppStart: ", GameConstants.Statistics.AppStartCntr,
                    "; TotalGames: ", GameConstants.Statistics.GamesCntr,
                    "; TotalGameTime: ", GameConstants.Statistics.GameTime,
                    "; Avg.Time ", GameConstants.Statistics.GameTime / GameConstants.Statistics.GamesCntr,
                    "; PlayerIndex: ", GameConstants.ActivePlayer,
                    "; Best Score: ", GameConstants.BestScore,
                    "; Floor: ", (GameConstants.MaxFloor - 1).ToString(),
                    "; Best Floor: ", GameConstants.BestFloor,
                    "; Money = ", GameConstants.Money,

                    "; Katana: ", GameConstants.Katana,
                    "/", GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc,

                    "; Helmet: ", GameConstants.Helmet,
                    "/", GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc,

                    "; ManCntr: ", GameConstants.Achievements.ManCntr,
                    "; TitsCntr: ", GameConstants.Achievements.TitsCntr,
                    "; CatCntr: ", GameConstants.Achievements.CatCntr,
                    "; BrickCntr: ", GameConstants.Achievements.BrickCntr,
                    "; BottleCntr: ", GameConstants.Achievements.BottleCntr,
                    "; WFPotCntr: ", GameConstants.Achievements.WFPotCntr,
                    "; DeadCntr: ", GameConstants.Achievements.DeadCntr,
                    "; Avg. floors: ", GameConstants.Achievements.DeadCntr / GameConstants.Statistics.GamesCntr,
                    "; BatteryLevel: ", (Utils.GetBatteryLevel().ToString()),
                    " GameGUID: ", Guid.NewGuid().ToString(),
                    Environment.NewLine
                );

        Utils.CreateFile(path);

        // ReadAllText throws if no file exists at path, so this read relies on the
        // Utils.CreateFile call above; the cost of each write grows with the size of the log.
        string logText = File.ReadAllText(path);
        logText += increment;
        File.WriteAllText(path, logText);
    }
}
