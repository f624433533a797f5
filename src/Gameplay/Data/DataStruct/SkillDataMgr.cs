/*
 * The skill table, kept as a ScriptableObject asset that is loaded lazily from Resources under
 * "SkillDataMgr"; GetData looks rows up by hashId.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能表
/// </summary>
public class SkillDataMgr : ScriptableObject
{
    [SerializeField]
    private List<SkillDataInDB> database = new List<SkillDataInDB>();

    private static SkillDataMgr _instance;

    public static SkillDataMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<SkillDataMgr>("SkillDataMgr");
            }
            return _instance;
        }
    }

    public SkillDataInDB GetData(int hashId)
    {
        // A linear search that returns the first row with this id, or null when no row matches.
        return database.Find(d => d.hashId == hashId);
    }
}
