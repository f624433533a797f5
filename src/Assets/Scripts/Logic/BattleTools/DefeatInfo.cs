/*
 * Holds the winning and the losing BattlePkm of a single defeat.
 */
using UnityEngine;

public class DefeatInfo
{
    // 赢家
    public BattlePkm winner; 
    // 输家
    public BattlePkm loser;  
}
