using System;
using UnityEngine;

[Serializable]
public class LootTableRow
{
    public int ItemID;
    public int MinimumLevel;
    public int MaximumLevel;
    public int DropRate;

    public enum LootTypes
    {
        Gold,
        MeleeWeapon,
        RangedWeapon,
        PassiveItem
    }

    public int GoldAmount; // Only used for Gold LootType
    public string ItemName; // Only used for items, not gold
    /// <summary>
    /// LootType decides whether GoldAmount or ItemName is read for this row.
    /// </summary>
    public LootTypes LootType;
}
