/*
 * Serializable record of a player's fight-club run: current level, revive count, highest layer
 * reached (starting at 1), the fightable NPC list with its lock flag, per-NPC battle states, and
 * whether a fight is running or was won.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用以保存玩家在争霸赛场连胜的数据，以达到减时NPC的信息的优化
/// </summary>
[System.Serializable]
public class FCLvdata
{
    public int inLV;
    public int reviveTimes;//玩家复活次数
    public int maxLayer = 1;                                    
    public List<NPCLoadData> npcList = new List<NPCLoadData>();                     // (可与之战斗的NPClist)
    public int lockState;                                                           // (是否可与NPClist进行战斗)
    public List<NPCBattleState> npcBattleState = new List<NPCBattleState>();       //存储当前npc异常状态
    public bool InFight;//是否在战斗中
    public bool fightSucces;
}
