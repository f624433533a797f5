/*
 * Identifies one pokemon by side, bag slot and player id, and collects skill damage entries in
 * skDmgs. It keeps two player ids: an int used to search BattlePkm.GetAllPkms, and a NetworkPlayer
 * used to look up through LBattleMgr. GetControl chooses between the two lookups by the active
 * scene name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 左右是否与后来添加的值相对应 并保存是否与对应的值相同
/// </summary>
[System.Serializable]
public class LeftPairTarget
{
    public int target = -1;
    public bool left;
    private int playerId;
    private NetworkPlayer playerId2;

    public List<DmgInfo> skDmgs = new List<DmgInfo>();

    public int GetPlayerId()
    {
        return playerId;
    }

    public void SetPlayerId(int id)
    {
        playerId = id;
    }

    public NetworkPlayer LGetPlayerId()
    {
        return playerId2;
    }

    public void LSetPlayerId(NetworkPlayer id)
    {
        playerId2 = id;
    }

    public int GetTotalDmgs()
    {
        // A null list sums to 0, the same as an empty one.
        if (skDmgs != null)
        {
	        int Dmgs = 0;
            int i, c;
            for (i = 0, c = skDmgs.Count; i < c; ++i)
            {
                DmgInfo dmgInfo = skDmgs[i];
                Dmgs = Dmgs + dmgInfo.dmgAmount;
            }
            return Dmgs;
        }
        return 0;
    }

    public LBattlePkm LGetBattlePkm()
    {
        return LBattleMgr.Instance.GetPkmInTeam(playerId2, left, target);
    }

    public BattlePkm GetBattlePkm()
    {
        List<BattlePkm> pkms = BattlePkm.GetAllPkms();
        int i, c;
        for (i = 0, c = pkms.Count; i < c; ++i)
        {
            // Side, bag slot and int player id must all match; the first match in list order is
            // returned, and null if none matches.
            if (pkms[i].teamLeft == left && pkms[i].inBagIndex == target && pkms[i].playerId == playerId)
            {
                return pkms[i];
            } 
        }
        return null;
    }

    public FightElvesControl GetControl()
    {
        // Only the scene named Play uses the BattlePkm lookup; every other scene goes through
        // LBattlePkm.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Play")
        {
            var bp = GetBattlePkm();
            return bp != null ? bp.controller : null;
        }

        var lbp = LGetBattlePkm();
        return lbp == null ? null : lbp.controller;
    }
}
