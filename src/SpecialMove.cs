/*
 * Serializable record of a move's name, timer and cooldown range.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpecialMove
{
    public string moveName;

    public float timer;

    public float cooldownMin;

    public float cooldownMax;
}
