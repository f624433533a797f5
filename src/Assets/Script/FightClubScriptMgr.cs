/*
 * Asset holding an Inspector-serialized FightClubData list; GetData returns that same list
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightClubScriptMgr : ScriptableObject 
{

    private FightClubScriptMgr mgr;
 
    [SerializeField]
    private List<FightClubData> datalist;
    
    public List<FightClubData> GetData()
    {
        return datalist;
    }

}
