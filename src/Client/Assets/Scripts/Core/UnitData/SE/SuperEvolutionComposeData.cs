/*
 * Serializable rows and an asset for super evolution. SuperEvolution holds one evolution rule:
 * origin and result IDs, level, item and count, open flag and skill. SECompose is a recipe of up
 * to three ingredient ID and amount pairs, and SuperEvolutionComposeData is an asset that exposes
 * its recipe list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SuperEvolution
{
    public int pmOrginID;
    public int pmAfterID;
    public int evoLevel;
    public int evoItemID;
    public int itemNum;
    public int friendshipNum;
    public int isOpen;
    public int evoSkillID;
}

public class SuperEvolutionComposeData : ScriptableObject
{
    private SuperEvolutionComposeData mgr;

    [SerializeField]
    private List<SECompose> dataList;

    /// <summary>
    /// Returns the serialized list object itself, so changes made by callers alter the loaded
    /// asset's list.
    /// </summary>
    public List<SECompose> GetData()
    {
        return dataList;
    }
}
[Serializable]
public class SECompose
{
    public int composeItemID;
    public int cpItemID1;
    public int cpItemNeed1;
    public int cpItemID2;
    public int cpItemNeed2;
    public int cpItemID3;
    public int cpItemNeed3;
}
