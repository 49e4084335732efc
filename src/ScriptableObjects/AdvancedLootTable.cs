using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AdvancedLootTable
{
    public List<LootTableRow> TableRows = new List<LootTableRow>();

    /// <summary>
    /// Gets the rows that can be dropped at the given level, optionally limited to the given loot types.
    /// </summary>
    /// <returns>A weighted list of the rows that can be dropped.</returns>
    public WeightedList<LootTableRow> GetAvailableLoot(int targetLevel, bool DropRateAsWeight = false, params LootTableRow.LootTypes[] allowedLootTypes)
    {
        WeightedList<LootTableRow> tableRows = new WeightedList<LootTableRow>();

        // Every row weighs 1 unless DropRateAsWeight is set, in which case each row's own DropRate
        // is its weight.
        int weight = 1;

        foreach (LootTableRow row in TableRows)
        {
            if (DropRateAsWeight) weight = row.DropRate;
            if (targetLevel < row.MinimumLevel) continue;
            // A MaximumLevel of 0 means no upper bound, so a row with minimum 3 and maximum 0
            // matches level 3 and above.
            if (targetLevel > row.MaximumLevel && row.MaximumLevel != 0) continue;

            // An empty type list accepts every type. The break stops a row being added twice when
            // a type is listed twice.
            if (allowedLootTypes.Length > 0)
            {
                foreach (LootTableRow.LootTypes lootType in allowedLootTypes)
                {
                    if (row.LootType == lootType)
                    {
                        tableRows.Add(row, weight);
                        break;
                    }
                }
            }
            else
            {
                tableRows.Add(row, weight);
            }
        }

        return tableRows;
    }
}
