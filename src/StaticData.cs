/*
 * Holds the game's progress as static fields: gold, player and mission level, the tutorial flag,
 * stat levels with upgrade prices, ally and child counts, and the sound clips. Init builds the
 * tables once, loads the clips from Resources, then restores saved values from PlayerPrefs. Other
 * code reads and changes the fields directly and calls Save, which AddGold and the AllyInfo
 * setters also do themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticData
{
    public static Dictionary<StatType, int> StatLevels;
    public static Dictionary<StatType, int[]> StatUpgradePrices;

    public static int GoldTotal;
    public static int GoldCurrent = 1000;
    public static int PlayerLevel = 1;
    public static int MissionLevel = 1;
    public static int HigestLevel = 1;

    public static bool TutorialCompleted = false;

    public static int MaxLevel = 40;
    static bool loaded = false;

    /// <summary>
    /// Gold needed to leave each level: entry PlayerLevel-1 is the cost of the current level. With
    /// 29 entries, AddGold can raise PlayerLevel to 30 at most.
    /// </summary>
    public static int[] GoldToLevel = {100,130,156,187,225,270,323,388,466,559,671,805,966,1159,1391,1669,
    2003,2403,2884,3461,4153,4984,7177,8612,10335,12402,14882,17858,21430 };

    public static Dictionary<string, AudioClip> Audio;

    public static AllyInfo ally_info;

    /// <summary>
    /// Tracks how many allies and children the player has and how many the player level permits.
    /// </summary>
    public class AllyInfo
    {
        int ally_count;
        int child_count;

        public readonly int[] levels_to_ally = new int[] { 5, 15, 25,35 };
        public readonly int[] levels_to_child = new int[] { 10, 20,30 };

        public AllyInfo() { }
        /// <summary>
        /// Sets both counts without saving; Load uses it.
        /// </summary>
        public void Init(int ally_count, int child_count)
        {
            this.ally_count = ally_count;
            this.child_count = child_count;
        }

        public int AllyCount
        {
            get
            {
                return ally_count;
            }
            // Every change is written to PlayerPrefs immediately.
            set
            {
                ally_count = value;
                Save();
            }
        }
        public int ChildCount
        {
            get
            {
                return child_count;
            }
            set
            {
                child_count = value;
                Save();
            }
        }

        /// <summary>
        /// Capacity is the number of thresholds the player level has reached, found as the index of
        /// the first threshold above PlayerLevel. At level 16, child thresholds 10, 20, 30 give 1,
        /// and ally thresholds 5, 15, 25, 35 give 2. From level 35 on, ally capacity is 4.
        /// </summary>
        public int ChildCapacity
        {
            get
            {
                for (int i = 0; i < levels_to_child.Length; i++)
                {
                    if (levels_to_child[i] > PlayerLevel)
                        return i;
                }

                return levels_to_child.Length;
            }
        }
        public int AllyCapacity
        {
            get
            {
                for (int i = 0; i < levels_to_ally.Length; i++)
                {
                    if (levels_to_ally[i] > PlayerLevel)
                        return i;
                }

                return levels_to_ally.Length;
            }
        }

        public bool ChildAllowed
        {
            get
            {
                return child_count < ChildCapacity;
            }
        }
        public bool AllyAllowed
        {
            get
            {
                return ally_count < AllyCapacity;
            }
        }

        public int NextAllyLevel
        {
            get
            {
                // Level of the next ally threshold, clamped to the last one once all are reached,
                // so at full capacity it stays at 35.
                return levels_to_ally[Mathf.Min(AllyCapacity, levels_to_ally.Length - 1)];
            }
        }
        public int NextChildLevel
        {
            get
            {
                return levels_to_child[Mathf.Min(ChildCapacity, levels_to_child.Length - 1)];
            }
        }
    }

    #region //Functions

    /// <summary>
    /// GoldCurrent is spendable gold, while GoldTotal is progress toward the next level and is used
    /// up as levels are gained. For example, at level 1 with total 0, adding 250 gives 250 &gt;
    /// 100, so 150 at level 2. Then 150 &gt; 130 gives 20 at level 3, and 20 &lt; 156 stops. A
    /// total exactly equal to the cost does not level up.
    /// </summary>
    public static void AddGold(int value)
    {
        GoldTotal += value;
        GoldCurrent += value;
        while(PlayerLevel <= GoldToLevel.Length && GoldTotal > GoldToLevel[PlayerLevel-1])
        {
            GoldTotal -= GoldToLevel[PlayerLevel - 1];
            PlayerLevel++;
        }
        Save();
    }
    /// <summary>
    /// Runs once per session; later calls return at the loaded flag. ally_info and StatLevels are
    /// created before Load, which writes into them.
    /// </summary>
    public static void Init()
    {
        if (loaded)
            return;

        ally_info = new AllyInfo();

        //Stats
        StatLevels = new Dictionary<StatType, int>();
        StatLevels.Add(StatType.health, 1);
        StatLevels.Add(StatType.energy, 1);
        StatLevels.Add(StatType.hunger, 1);
        StatLevels.Add(StatType.water, 1);

        //Stat upgrade prices
        StatUpgradePrices = new Dictionary<StatType, int[]>();
        StatUpgradePrices.Add(StatType.health, new int[] { 200,300,400,500,600,700,800,900,1000,1100 });
        StatUpgradePrices.Add(StatType.energy, new int[] { 200,300,400,500,600,700,800,900,1000,1100});
        StatUpgradePrices.Add(StatType.hunger, new int[] { 200,300,400,500,600,700,800,900,1000,1100 });
        StatUpgradePrices.Add(StatType.water, new int[] { 200,300,400,500,600,700,800,900,1000,1100 });


        //Audio
        InitAudio();
        Load();

        loaded = true;
    }

    public static int GetUpgradePrice(StatType type)
    {
        // Prices are indexed by level minus one, so levels 1 to 10 have a price.
        return StatUpgradePrices[type][StatLevels[type] - 1];
    }
    public static int GetStatValue(StatType type)
    {
        // Level 1 gives 100, and each further level adds 20.
        return 80 + (StatLevels[type] * 20);
    }

    static void InitAudio()
    {
        // Each clip under Resources/sound is keyed by its asset name, so two clips with the same
        // name make Add throw.
        Audio = new Dictionary<string, AudioClip>();
        string path = "sound";

        AudioClip[] audio_list = Resources.LoadAll<AudioClip>(path);
        foreach (var item in audio_list)
        {
            Audio.Add(item.name, item);
        }
    }

    #region //Save/Load
    public static void Save()
    {
        PlayerPrefs.SetInt("GoldCurrent", GoldCurrent);
        PlayerPrefs.SetInt("GoldTotal", GoldTotal);
        PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
        PlayerPrefs.SetInt("HigestLevel", HigestLevel);
        PlayerPrefs.SetInt("MissionLevel", MissionLevel);

        PlayerPrefs.SetInt("TutorialCompleted", TutorialCompleted ? 1 : 0);

        PlayerPrefs.SetInt("ChildCount", ally_info.ChildCount);
        PlayerPrefs.SetInt("AllyCount", ally_info.AllyCount);

        PlayerPrefs.SetInt("HealthLevel", StatLevels[StatType.health]);
        PlayerPrefs.SetInt("EnergyLevel", StatLevels[StatType.energy]);
        PlayerPrefs.SetInt("HungerLevel", StatLevels[StatType.hunger]);
        PlayerPrefs.SetInt("WaterLevel", StatLevels[StatType.water]);
    }
    public static void Load()
    {
        // A missing GoldCurrent key is treated as no save at all and triggers the defaults. Ally
        // and child counts default to 0 when absent.
        if (!PlayerPrefs.HasKey("GoldCurrent"))
        {
            LoadDefault();
            return;
        }

        GoldCurrent = PlayerPrefs.GetInt("GoldCurrent");
        GoldTotal = PlayerPrefs.GetInt("GoldTotal");
        PlayerLevel = PlayerPrefs.GetInt("PlayerLevel");
        HigestLevel = PlayerPrefs.GetInt("HigestLevel");
        MissionLevel = PlayerPrefs.GetInt("MissionLevel");
        TutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted") == 1;

        ally_info.Init(
            PlayerPrefs.GetInt("AllyCount",0),
            PlayerPrefs.GetInt("ChildCount",0)
            );

        StatLevels[StatType.health] = PlayerPrefs.GetInt("HealthLevel");
        StatLevels[StatType.energy] = PlayerPrefs.GetInt("EnergyLevel");
        StatLevels[StatType.hunger] = PlayerPrefs.GetInt("HungerLevel");
        StatLevels[StatType.water]= PlayerPrefs.GetInt("WaterLevel");
    }
    public static void LoadDefault()
    {
        // Resets gold, levels and stats, then saves. MissionLevel, TutorialCompleted and the ally
        // counts keep their current values.
        GoldCurrent = 0;
        GoldTotal = 0;
        PlayerLevel = 1;
        HigestLevel = 1;

        StatLevels[StatType.health] = 1;
        StatLevels[StatType.energy] = 1;
        StatLevels[StatType.hunger] = 1;
        StatLevels[StatType.water] = 1;

        Save();
    }
    #endregion

    #endregion
}
