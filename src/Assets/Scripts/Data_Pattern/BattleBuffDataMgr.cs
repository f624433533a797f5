/*
 * An asset holding the buff rows. A lookup by hashId returns the first matching row, or null when
 * none matches.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// buff表
/// </summary>
public class BattleBuffDataMgr : ScriptableObject
{
    [SerializeField]
    private List<BattleBuffDataInDB> database = new List<BattleBuffDataInDB>();

    public BattleBuffDataInDB GetBattleBuffDataInDB(int id)
    {
        return database.Find(d => d.hashId == id);
    }
}
