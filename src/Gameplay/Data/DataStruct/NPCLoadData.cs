/*
 * Serializable saved state of one NPC: key, map and area, task sign and mission id, position and
 * facing, and animation, load, battle, escape and blocking flags.
 */
using System;

[Serializable]
public class NPCLoadData
{
    public string key;
    public bool presentedsBool;
    public MapAreaType mapType;
    public GameAreaType areaType;
    public TaskSignType taskSignType;
    public int missionId;
    public bool usePositionSettings;
    public int x;
    public int y;
    public RoleDir dir;
    public bool inDefaultAnim;   //是否在默认动作
    public LoadState loadState;
    public NPCBattleState battleState;
    public bool isEscaped;
    public bool ignoreBlock;      //绕过阻挡

}
