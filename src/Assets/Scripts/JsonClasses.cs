/*
 * Plain serializable shapes for the game's JSON tables. JsonUtility cannot read a bare top-level
 * array, so a list table comes wrapped in a class whose array field holds the rows. JsonUtility
 * matches JSON keys to these public field names exactly, so renaming a field stops its value from
 * loading. Readers pick rows by position or by ID: GameLoad indexes Players.PlayersList by
 * GameConstants.ActivePlayer, and EnemyManager finds WindowEnemys rows by ID.
 */
using System;

// Data classes read from Resources/JsonData with JsonUtility (enums are stored as numbers).
namespace JsonClasses
{
    [Serializable]
    public class Challenge
    {
        /// <summary>
        /// The stored numbers follow declaration order (Buy 0, Spend 1, Finish 2, Cut 3, Collect
        /// 4), so a member added anywhere but the end changes the meaning of every later number in
        /// the data. PlayerItem reports a hero purchase as Buy, with the hero's ID as the item.
        /// </summary>
        public enum ACTION
        {
            Buy,
            Spend,
            Finish,
            Cut,
            Collect
        }

        /// <summary>
        /// Ingame reads as 0 and Immediately as 1; the same order rule holds.
        /// </summary>
        public enum TIME
        {
            Ingame,
            Immediately
        }

        public int ID;
        public int Group;
        public ACTION Action;
        public TIME Time;
        public string ItemID;
        public string Text;
        public int Quantity;
        public int Collected;
        public int Score;
        public bool Active;
        public bool Completed;
    }

    [Serializable]
    public class Challenges
    {
        public int Version;
        public Challenge[] challengeList;
    }

    [Serializable]
    public class AchievementParam
    {
        public int Count;
        public string Image;
        public bool Completed;
        public bool Finished;
    }

    [Serializable]
    public class AchievementParams
    {
        public string ID;
        public string Name;
        public string Description;
        public string Image_Disabled;
        public int Quantity;
        public AchievementParam[] Params;
        public Achievement.spentType[] spentOnF;
        public Achievement.spentType[] spentOnS;
        public Achievement.spentType[] spentOnT;
    }

    [Serializable]
    public class Achievements
    {
        public AchievementParams[] achievementsList;
    }

    [Serializable]
    public class BonusBoxItem
    {
        public string ID;
        public string Name;
        public int MinFloor;
        public float Possibility;
        public int Money;
        public float Time;
    }

    [Serializable]
    public class BonusBox
    {
        public BonusBoxItem[] bonusBoxList;
    }

    [Serializable]
    public class CloudPeriod
    {
        public int Floor_Min;
        public int Floor_Max;
        public float Time_Min;
        public float Time_Max;
    }

    [Serializable]
    public class CloudPeriodicity
    {
        public int MinFloor;
        public float MinSpeed;
        public float MaxSpeed;
        public CloudPeriod[] cloudPeriodicity;
    }

    [Serializable]
    public class Damage
    {
        public string ID;
    }

    [Serializable]
    public class EnemyParam
    {
        /// <summary>
        /// Stored as 0 to 4 in this order; new members go at the end.
        /// </summary>
        public enum ENEMY_TYPE
        {
            VERTICAL,
            HORISONTAL,
            DOUBLE_DOWN,
            SPAWNED_DOWN,
            SPAWNED_TO_ENEMY
        }

        /// <summary>
        /// EnemyManager picks the row whose ID equals one of its enemyIds, using First: the first
        /// of any duplicate IDs wins, and a missing ID throws InvalidOperationException. The ID
        /// also becomes the spawned object's name.
        /// </summary>
        public string ID;
        public ENEMY_TYPE EnemyType;
        /// <summary>
        /// A Resources path, without extension, that EnemyManager instantiates under its
        /// FallingEnemy transform.
        /// </summary>
        public string PrefabPath;
        public string PrefabPath1;
        public string Spawn;
        public int MinFloor;
        public float Possibility;
        public bool OnlyOneOnScreen;
        /// <summary>
        /// EnemyManager overrides this for tutorial drops on a copy made by a ToJson/FromJson round
        /// trip, so the loaded row keeps its own value for later drops.
        /// </summary>
        public float Speed;
        /// <summary>
        /// JsonUtility reads a Vector3 as an object with x, y and z keys.
        /// </summary>
        public UnityEngine.Vector3 Direction;
        public float RotationSpeed;
        public float AnimationDelay;
        public int FloorDeltaMin;
        public int FloorDeltaMax;
        public int MinSpaceBetweenBonuses;
        public int MaxSpaceBetweenBonuses;
        public Damage[] Damage;
        public Damage[] Blood;
        public string SoundFalling;
        public string[] SoundsDead;
    }

    [Serializable]
    public class Enemys
    {
        public EnemyParam[] enemysList;
    }

    [Serializable]
    public class Possibilities
    {
        public int Floor_Min;
        public int Floor_Max;
        public float Possibility;
        public int Money_Min;
        public int Money_Max;
        public string PrefabPath;
    }

    [Serializable]
    public class ItemParams
    {
        public string ID;
        public string PrefabPath;
        public string Sound;
        public float Possibility;
        public int Money;
        public float Time;
        public float Speed;
        public Possibilities[] possibilities;
    }

    [Serializable]
    public class Items
    {
        public ItemParams[] itemsList;
    }

    /// <summary>
    /// Inside this namespace the name Item means this class; code outside it gets the game's
    /// partial Item component instead, so the two are told apart by the JsonClasses prefix.
    /// </summary>
    [Serializable]
    public class Item
    {
        public string Path;
    }

    [Serializable]
    public class WindowParams
    {
        public string Path;
        public Item[] curtainList;
        public Item[] plankList;
        public Possibilities[] plankPossibilities;
    }

    [Serializable]
    public class InteriorSet
    {
        public string Left;
        public string Center;
        public string Right;
    }

    [Serializable]
    public class WindowItems
    {
        public WindowParams openedWindow;
        public WindowParams closedWindow;
        public Item[] roomList;
        public Item[] lampList;
        public InteriorSet[] interiorList;
    }

    [Serializable]
    public class PlayerParams
    {
        /// <summary>
        /// Stored as numbers: Climber 0, UnlimitedKatana 1, UnlimitedHelmet 2.
        /// </summary>
        public enum PLAYER_TYPE
        {
            Climber,
            UnlimitedKatana,
            UnlimitedHelmet
        }

        /// <summary>
        /// Prefixes the hero's own pref keys ("Ninja" + "BestFloor" gives "NinjaBestFloor").
        /// PlayerItem also keeps purchase flags for the IDs "Ninja" and "Builder" only.
        /// </summary>
        public string ID;
        /// <summary>
        /// Must equal the row's position in PlayersList. PlayerItem stores Index as
        /// GameConstants.ActivePlayer, and GameLoad reads PlayersList[ActivePlayer]. If the row at
        /// position 2 carried Index 1, the next start would load the hero at position 1.
        /// </summary>
        public int Index;
        public PLAYER_TYPE PlayerType;
        /// <summary>
        /// The coin price in the menu. A value of 0 makes the hero count as owned from the start.
        /// </summary>
        public int EndPrice;
        public bool IsKatanaEnabled;
        public bool IsHelmetEnabled;
        public string Prefab;
        public string WalkAnimator;
        public string KatanaAnimator;
        public string KatanaHelmet;
        public string HelmetAnimator;
        public string CutAnimator;
        public string CutHelmetAnimator;
        public int WalkAnimatorMin;
        public int WalkAnimatorMax;
        public int CutAnimatorMin;
        public int CutAnimatorMax;
        public float[] BoxCollider;
        public string Image_UI_Big;
        /// <summary>
        /// Resources sprite paths for the menu button: disabled for a hero still for sale, selected
        /// for the active hero, and unselected for an owned one.
        /// </summary>
        public string Image_UI_small_disabled;
        public string Image_UI_small_selected;
        public string Image_UI_small_unselected;
        public float DefaultSpeed;
        public float DownSpeed;
        public float UpSpeed;
        public float AnimationTimeBetweenUp;
        public float AnimationTimeBetweenDown;
        public float AnimationTimeBetweenCut;
        public float X_Indent;
        public float MinPosition;
        public float MaxPosition;
        public string Music;
    }

    [Serializable]
    public class Players
    {
        public PlayerParams[] PlayersList;
    }

    [Serializable]
    public class ShopItemLevel
    {
        public int Level;
        public int Price;
        public int EndPrice;
        public int Multiplier;
    }

    [Serializable]
    public class ShopItem
    {
        /// <summary>
        /// Coins is declared as Coin, so both names are the value 0. A switch cannot list both as
        /// cases, because C# rejects the duplicate label. None is stored as -1.
        /// </summary>
        public enum BUY_TYPE
        {
            None = -1,
            Coin = 0,
            AB = 1,
            Money = 2,
            Coins = Coin
        }

        /// <summary>
        /// The lowercase names are the members themselves; they are stored as 0 (unit) and 1
        /// (upgrade).
        /// </summary>
        public enum ItemType
        {
            unit,
            upgrade
        }

        public string ID;
        public ItemType itemType;
        public BUY_TYPE Buy_Type;
        public string IAPType;
        public string Name;
        public string Description;
        public string Icon;
        /// <summary>
        /// A localization key that ConfirmationWindow passes to GetLocalizedValue, not the text
        /// shown.
        /// </summary>
        public string ConfirmationText;
        public string ErrorMoneyText;
        public int Price;
        /// <summary>
        /// A float, unlike Price. ConfirmationWindow casts it to long for display, which drops any
        /// fraction: 99.9 shows as 99.
        /// </summary>
        public float EndPrice;
        public int Count;
        public int Coin;
        public int Time;
        public ShopItemLevel[] shopItemLevel;
    }

    [Serializable]
    public class ShopItems
    {
        public ShopItem[] shopItemsList;
    }

    [Serializable]
    public class SlotsByLevel
    {
        public int count;
        public int min_level;
        public int max_level;
    }

    [Serializable]
    public class ItemSkill
    {
        public string id;
        public int degreeOfInfluence;
        public int degreeOfInfluence1;
    }

    [Serializable]
    public class ItemSkills
    {
        public ItemSkill[] itemSkills;
    }

    [Serializable]
    public class SkillId
    {
        public string id;
    }

    [Serializable]
    public class WearableItem
    {
        public string id;
        public string slotName;
        public string setName;
        public SkillId[] skills;
        public SkillId[] setSkills;
    }

    [Serializable]
    public class WearableItems
    {
        public WearableItem[] wearableItems;
    }

    [Serializable]
    public class LocalizationItem
    {
        public string key;
        public string value;
    }

    [Serializable]
    public class LocalizationData
    {
        public LocalizationItem[] items;
    }

    [Serializable]
    public class LeaderBoardRecord
    {
        public int Pos;
        public string NickName;
        public int Floor;
        public int Score;
        public int Player;
        public string Sword;
        public string Helmet;
    }

    [Serializable]
    public class LeaderBoard
    {
        public LeaderBoardRecord[] TopRecords;
        public LeaderBoardRecord[] PlayerRecords;
    }

    [Serializable]
    public class Frame
    {
        public string frameName;
        public float elementPositionX;
        public float elementPositionY;
        public float elementRotationDegrees;
    }

    [Serializable]
    public class Frames
    {
        public Frame[] frames;
    }

    [Serializable]
    public class SkipFloor
    {
        public int Floor_Min;
        public int Floor_Max;
        public int Delta_Min;
        public int Delta_Max;
    }

    [Serializable]
    public class EnemyFloors
    {
        public SkipFloor[] enemyFloors;
    }
}
