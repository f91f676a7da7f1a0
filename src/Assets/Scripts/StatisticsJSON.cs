/*
 * Plain data shapes describing a start-of-app report and a game-over report, with the game-over
 * report nesting arrays of achievement entries.
 */
using System;
using UnityEngine;

public static class StatisticsJSON
{
    /// <summary>
    /// When Unity's JsonUtility serializes this class, it writes the public fields under their own
    /// names, so renaming one changes its key.
    /// </summary>
    [Serializable]
    public class StartAppStats
    {
        public string UUID;
        public int PlayerLevel;
        public string DeviceName;
        public string InstallReferrer;
        public string AndroidVersion;
        public string Processor;
        public int MemoySizeMB;
        public string Resolution;
        public string Language;
		public string DateTime;
		public int  TimeZone;
		public string GraphicsDeviceName;
        public int GraphicsMemorySizeMB;
        public string AppVersion;
        public string[] InstalledApps;
    }

    [Serializable]
    public class Achievements
    {
        public string ID;
        /// <summary>
        /// Count is held as text, not a number.
        /// </summary>
        public string Count;
    }

    [Serializable]
    public class GameOverStats
    {
        public string UUID;
        public string GameUUID;
        public string DateTime;
        public int TimeZone;
        public string WasKilledBy;
        public string PlayerID;
        public string PlayerLevel;
        /// <summary>
        /// Both arrays use the same entry type: overall totals and those from this game.
        /// </summary>
        public Achievements[] totalAchievements;
        public Achievements[] gameAchievements;
    }


}
