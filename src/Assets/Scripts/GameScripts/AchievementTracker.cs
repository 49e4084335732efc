/*
 * Turns game events into counters and counters into achievement flags, both kept in PlayerPrefs.
 * Each On method feeds Count, which adds to the cached value from GetStat, writes it back at once
 * and checks that counter's GOALS thresholds. Achieve marks each threshold that is reached, only
 * once, and then rewrites every cached counter through StoreStatsNow. The bool properties mark
 * one-off achievements directly, and reading them goes to PlayerPrefs through IsAchieved rather
 * than to the cache.
 */
using System.Collections.Generic;
using UnityEngine;

//Counts the game's feats and marks achievements (no Steam). Kept in PlayerPrefs: counters as "stat_NAME"
//(written as they change), achievements as "achievement_NAME" = 1 (written when marked).
public class AchievementTracker : MonoBehaviour
{
    public static AchievementTracker instance;

    //counter -> the counts that mark the achievement "COUNTER_COUNT"
    private static readonly Dictionary<string, int[]> GOALS = new Dictionary<string, int[]>
    {
        { "AnimalsCaptured", new int[] { 1, 10 } },
        { "WildIslandsVisited", new int[] { 1, 25 } },
        { "BountyQuestsAccepted", new int[] { 1, 10 } },
        { "BuriedTreasuresFound", new int[] { 1, 10 } },
        { "CaptainDeaths", new int[] { 1 } },
        { "CombatsWon", new int[] { 1, 50 } },
        { "CrewmatesTurnedHostile", new int[] { 1 } },
        { "EnemiesKilled", new int[] { 1, 100, 1000 } },
        { "EnemyShipsCaptured", new int[] { 1, 10 } },
        { "EnemyShipsPlundered", new int[] { 1, 10 } },
        { "GoldLooted", new int[] { 1000, 100000 } },
        { "HobosKilled", new int[] { 1 } },
        { "HorkePoops", new int[] { 1 } },
        { "KaboomsUsed", new int[] { 1 } },
        { "LegendaryEncountersWon", new int[] { 1 } },
        { "PirateFlagsPlaced", new int[] { 1 } },
        { "TavernsEntered", new int[] { 1 } },
        { "TreasureChestsOpened", new int[] { 1, 100 } },
        { "Sailed", new int[] { 1, 100 } },
    };

    /// <summary>
    /// Cache of the counters already read or counted this session; a name missing here is loaded
    /// from PlayerPrefs the first time GetStat sees it.
    /// </summary>
    private Dictionary<string, int> stats = new Dictionary<string, int>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Counters with no GOALS entry, such as CombatsBegun, CombatsLost and
    /// LegendaryEncountersBegun, are still counted and stored but never mark an achievement.
    /// </summary>
    public void OnAnimalCaptured() { Count("AnimalsCaptured", 1); }
    public void OnArrivedToWildIsland() { Count("WildIslandsVisited", 1); }
    public void OnBountyQuestAccepted() { Count("BountyQuestsAccepted", 1); }
    public void OnBuriedTreasureFound() { Count("BuriedTreasuresFound", 1); }
    public void OnCaptainDeath() { Count("CaptainDeaths", 1); }
    public void OnCombatBegun() { Count("CombatsBegun", 1); }
    public void OnCombatEnded(bool won) { Count(won ? "CombatsWon" : "CombatsLost", 1); }
    public void OnCrewmateTurnedHostile() { Count("CrewmatesTurnedHostile", 1); }
    public void OnEnemyKilled() { Count("EnemiesKilled", 1); }
    public void OnEnemyShipCaptured() { Count("EnemyShipsCaptured", 1); }
    public void OnEnemyShipPlundered() { Count("EnemyShipsPlundered", 1); }
    /// <summary>
    /// The whole amount is added at once, so a single loot of 100000 or more marks both
    /// GoldLooted_1000 and GoldLooted_100000 in one call.
    /// </summary>
    public void OnGoldLooted(int amount) { Count("GoldLooted", amount); }
    public void OnHoboKilled() { Count("HobosKilled", 1); }
    public void OnHorkePooped() { Count("HorkePoops", 1); }
    public void OnKaboomUsed() { Count("KaboomsUsed", 1); }
    public void OnLegendaryEncounterBegun() { Count("LegendaryEncountersBegun", 1); }
    public void OnLegendaryEncounterWon() { Count("LegendaryEncountersWon", 1); }
    public void OnPirateFlagPlaced() { Count("PirateFlagsPlaced", 1); }
    public void OnTavernEntered() { Count("TavernsEntered", 1); }
    public void OnTreasureChestOpened() { Count("TreasureChestsOpened", 1); }

    /// <summary>
    /// Setting true marks the achievement once; setting false does nothing, so these flags can't be
    /// cleared from here.
    /// </summary>
    public bool AllLegendariesKilled { get { return IsAchieved("AllLegendariesKilled"); } set { if (value) Achieve("AllLegendariesKilled"); } }
    public bool ChristmasSet { get { return IsAchieved("ChristmasSet"); } set { if (value) Achieve("ChristmasSet"); } }
    public bool DiapersWorn { get { return IsAchieved("DiapersWorn"); } set { if (value) Achieve("DiapersWorn"); } }
    public bool EpicTreasureFound { get { return IsAchieved("EpicTreasureFound"); } set { if (value) Achieve("EpicTreasureFound"); } }
    public bool HoboIslandFound { get { return IsAchieved("HoboIslandFound"); } set { if (value) Achieve("HoboIslandFound"); } }
    public bool MetaAchieved { get { return IsAchieved("MetaAchieved"); } set { if (value) Achieve("MetaAchieved"); } }
    public bool MightyPirate { get { return IsAchieved("MightyPirate"); } set { if (value) Achieve("MightyPirate"); } }
    public bool PandariaFound { get { return IsAchieved("PandariaFound"); } set { if (value) Achieve("PandariaFound"); } }
    /// <summary>
    /// Setting stores the difference as a Count: with 3 stored, setting 5 counts 2 and checks
    /// Sailed_1 and Sailed_100. A lower value counts a negative amount and lowers the counter, but
    /// achievements already marked stay.
    /// </summary>
    public int SailedCount { get { return GetStat("Sailed"); } set { Count("Sailed", value - GetStat("Sailed")); } }

    public int GetStat(string name)
    {
        int value;
        // A counter never written reads as 0 from PlayerPrefs, and that 0 is cached.
        if (!stats.TryGetValue(name, out value))
        {
            value = PlayerPrefs.GetInt("stat_" + name);
            stats[name] = value;
        }
        return value;
    }

    public bool IsAchieved(string name)
    {
        return PlayerPrefs.GetInt("achievement_" + name) == 1;
    }

    private void Count(string name, int amount)
    {
        int value = GetStat(name) + amount;
        stats[name] = value;
        PlayerPrefs.SetInt("stat_" + name, value);
        int[] goals;
        if (GOALS.TryGetValue(name, out goals))
        {
            foreach (int goal in goals)
            {
                // Every threshold at or under the new value is tried each time: EnemiesKilled
                // going from 99 to 100 tries EnemiesKilled_1 and EnemiesKilled_100, and Achieve
                // returns early for the first because it was marked when the counter reached 1.
                if (value >= goal) Achieve(name + "_" + goal);
            }
        }
    }

    private void Achieve(string name)
    {
        // Checking first limits the log line and the rewrite of all counters to the first time an
        // achievement is reached.
        if (IsAchieved(name)) return;
        PlayerPrefs.SetInt("achievement_" + name, 1);
        Debug.Log("Achievement: " + name);
        StoreStatsNow();
    }

    public void StoreStatsNow()
    {
        // Only the counters in the cache are rewritten; any not read this session stay as
        // PlayerPrefs already has them.
        foreach (KeyValuePair<string, int> stat in stats)
        {
            PlayerPrefs.SetInt("stat_" + stat.Key, stat.Value);
        }
    }
}
