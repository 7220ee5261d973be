/*
 * Finds the shared Database on wake and immediately loads its transferLevel.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneTransfer : MonoBehaviour
{
    public Database DB;

    void Awake()
    {
        DB = (Database)GameObject.Find("**DATABASE").GetComponent("Database");
        Application.LoadLevel(DB.transferLevel);
    }
}
