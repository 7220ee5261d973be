using System;
using UnityEngine;

/// <summary>
/// One wave of a level: MotherBrain waits initialDelay, then spawns its enemies (1-based enemy
/// types) one every spawnDelay seconds while fewer than maxEnemies are on the field.
/// </summary>
[System.Serializable]
public class Wave
{
    public float initialDelay;

    public float spawnDelay;

    public int maxEnemies;

    public int[] enemies;
}
