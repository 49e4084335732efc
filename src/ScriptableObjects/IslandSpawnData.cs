/*
 * Serializable settings for one spawn rule: NPC and island type, danger-level and amount ranges, a
 * horizontal spawn area, two chances, a layer and a team.
 */
using System;
using UnityEngine;

[System.Serializable]
public class IslandSpawnData {

    public PirateData.PirateTypes NPCType;
    public IslandData.IslandTypes IslandType;

    public int MinDangerLevel;
    public int MaxDangerLevel;

    public int MinAmount;
    public int MaxAmount;

    public float SpawnAreaLeftEdge;
    public float SpawnAreaRightEdge;

    public float SpawnChance;


    public string Data;
    public int DataChance;


    public int Layer;

    public int Team;
}
