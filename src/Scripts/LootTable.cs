/*
 * Serializable loot entry holding an id, a tag, and a chance defaulting to 1.
 */
using UnityEngine;
using System;

[Serializable]
public class LootTable {
    public int id = 0;
    public string tag = string.Empty;
    public float chance = 1.0f;
}
