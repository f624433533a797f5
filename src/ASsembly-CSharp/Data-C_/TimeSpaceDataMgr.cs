/*
 * Holds the time-space gate's per-layer tables for awards, battles and cooldowns, plus fixed exit
 * and entrance points, in a ScriptableObject. TimeSpaceDataMgr only finds an entry by its layer
 * value; callers then act on that entry. An award entry rolls one of three amount tables, keeping
 * the positive amounts with their ids. A battle entry first draws three distinct AI ids by weight
 * into aiIDAfter through FirstRandomAI, and StartBattle later reorders that draw and starts the
 * fight, so FirstRandomAI must run before StartBattle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TimeSpaceAwardData
{
    public int layer;
    public List<int> awardIds = new List<int>();
    public List<int> amounts0 = new List<int>();
    public List<int> amounts1 = new List<int>();
    public List<int> amounts2 = new List<int>();
    public List<int> odds = new List<int>();

    /// <summary>
    /// odds[0] and odds[1] are percentages whose running sums split the 0..1 roll. With odds 50 and
    /// 30 the cut points are 0.5 and 0.8, so a roll of 0.6 picks amounts1 and 0.9 picks amounts2.
    /// Entries of zero or less are skipped, and each id comes from awardIds at the same index. It
    /// returns false when the picked table has no positive amount.
    /// </summary>
    public bool GetAwardInfo(out List<int> ids, out List<int> amounts)
    {
        ids = new List<int>();
        amounts = new List<int>();
        float percentage = odds[0] * 0.01f;
        float percentage1 = (odds[1] + odds[0]) * 0.01f;
        float num = UnityEngine.Random.value;
        // This local shadows the field of the same name, so the third branch reads the field
        // through this.
        List<int> amounts2 = null;
        if (num < percentage)
        {
            amounts2 = amounts0;
        }
        else if (num < percentage1)
        {
            amounts2 = amounts1;
        }
        else
        {
            amounts2 = this.amounts2;
        }
        for (int i = 0, len1 = amounts2.Count; i < len1; ++i)
        {
            int value = amounts2[i];
            if (value <= 0)
            {
                continue;
            }
            ids.Add(awardIds[i]);
            amounts.Add(value);
        }
        if (ids.Count == 0)
        {
            return false;
        }
        return true;
    }
}

[Serializable]
public class TimeSpaceBattleData
{
    public int layer;
    [SerializeField]
    private int[] aiId;
    public int[] aiIDOdds;
    public int[] aiIDAfter;
    public int lv;
    public float hp;
    public float atk;
    public float def;
    public float satk;
    public float sdef;
    public float spe;
    public float exp;

    /// <summary>
    /// 开始战斗
    /// </summary>
    /// <param name="index">怪物的index</param>
    /// <param name="callback">战斗结束回调</param>
    public void StartBattle(int index, Action<BattleResult> callback)
    {
        // This works on a copy so aiIDAfter itself is not reordered. The chosen monster is moved
        // to the front and the others keep their order: [7,8,9] with index 2 becomes [9,7,8].
        List<int> ais = new List<int>();
        ais.AddRange(aiIDAfter);

        int val = aiIDAfter[index];
        ais.RemoveAt(index);
        ais.Insert(0, val);

        // 加入player
        BattleMgr.Instance.AddPlayer(BattlePlayer.GenerateSelfPlayer());
        BattleMgr.Instance.AddPlayer(BattlePlayer.GenerateAIPlayer(ais, false, false));
        // 应用属性
        List<BattlePkm> all = BattlePkm.GetAllPkms(false);
        for (int i = 0, len1 = all.Count; i < len1; i++)
        {
            all[i].ApplyTSBattleScale(this);
        }
        // 战斗中不要重置hp
        BattleMgr.Instance.NotAllResetHPAndPPWhenBattleEnd();
        // 开始战斗
        BattleMgr.Instance.StartBattle(BattleMode.SpaceTimeGate, FightSceneType.Default, callback);
    }

    /// <summary>
    /// 首次随机排列ai
    /// </summary>
    public void FirstRandomAI()
    {
        // The odds and ids are copied into new lists because Weight removes each pick from them.
        // The serialized arrays stay whole for the next draw. Both arrays need at least three
        // entries, matched by index.
        aiIDAfter = new int[3];
        int[] oddsClone = new int[aiIDOdds.Length];
        int[] aiIDClone = new int[aiId.Length];
        aiIDOdds.CopyTo(oddsClone, 0);
        aiId.CopyTo(aiIDClone, 0);
        List<int> list0 = new List<int>(oddsClone);
        List<int> list1 = new List<int>(aiIDClone);
        // 加权随机
        Weight(3, list0, list1);
    }

    /// <summary>
    /// 根据几率加权随机
    /// </summary>
    /// <param name="count"></param>
    /// <param name="aiIDOddsClone"></param>
    /// <param name="aiIDClone"></param>
    private void Weight(int count, List<int> aiIDOddsClone, List<int> aiIDClone)
    {
        for (int i = 0; i < count; i++)
        {
            int sum = 0;
            for (int j = 0; j < aiIDOddsClone.Count; j++)
            {
                sum += aiIDOddsClone[j];
            }
            int random = UnityEngine.Random.Range(1, sum + 1);
            for (int k = aiIDOddsClone.Count - 1; k >= 0; k--)
            {
                int index = aiIDOddsClone[k];
                sum -= index;
                if (sum < random)
                {
                    this.aiIDAfter[i] = aiIDClone[k];
                    //移除撒子里的目标元素,避免重复放入.
                    aiIDOddsClone.RemoveAt(k);
                    aiIDClone.RemoveAt(k);
                    break;
                }
            }
        }
    }

    public int[] GetAiID()
    {
        return aiId;
    }
    public void SetAiID(int[] _aiID)
    {
        aiId = _aiID;
    }
}

[Serializable]
public class TimeSpaceCD
{
    public int layer;
    public int inCount;
    public int cdTime;
    public int cdTimeMoney;
}

/// <summary>
/// 时空装置数据管理器
/// </summary>
public class TimeSpaceDataMgr : ScriptableObject
{
    /// <summary>
    /// Each lookup scans these lists in order and returns the first entry whose layer matches.
    /// </summary>
    [SerializeField]
    private List<TimeSpaceAwardData> awardData = new List<TimeSpaceAwardData>();
    [SerializeField]
    private List<TimeSpaceBattleData> battleData = new List<TimeSpaceBattleData>();
    [SerializeField]
    private List<TimeSpaceCD> cdData = new List<TimeSpaceCD>();
    /// <summary>
    /// Only indexes 0 to 2 of this array are valid for GetPos.
    /// </summary>
    [SerializeField]
    private Vector2[] pos = new Vector2[3] { new Vector2(98, 210), new Vector2(103, 210),
        new Vector2(108, 210) };
    [SerializeField]
    private FastTravelPoint exit = new FastTravelPoint()
    {
        mapArea = MapAreaType.TM_Machinery,
        gameArea = GameAreaType.MA_T1_H8_L1, roleDir = RoleDir.up, x = 103, y = 207
    };
    [SerializeField]
    private FastTravelPoint exitFightClub = new FastTravelPoint()
    {
        mapArea = MapAreaType.TM_Fighting, gameArea = GameAreaType.FT_T1_H3_L1,
        roleDir = RoleDir.up, x = 160, y = 202
    };
    [SerializeField]
    private FastTravelPoint exitFightClubexit = new FastTravelPoint()
    {
        mapArea = MapAreaType.TM_Fighting, gameArea = GameAreaType.FT_T1_H4_L1,
        roleDir = RoleDir.up, x = 156, y = 185
    };
    [SerializeField]
    private FastTravelPoint entrance = new FastTravelPoint()
    {
        mapArea = MapAreaType.TM_Machinery,
        gameArea = GameAreaType.MA_T1, roleDir = RoleDir.down, x = 139, y = 123
    };

    /// <summary>
    /// 得到入口的坐标信息
    /// </summary>
    /// <returns></returns>
    public FastTravelPoint GetEntrance()
    {
        return entrance;
    }
    /// <summary>
    /// 得到退出的坐标信息
    /// </summary>
    /// <returns></returns>
    public FastTravelPoint GetExit()
    {
        return exit;
    }
    /// <summary>
    /// 得到挑战擂台的出口坐标
    /// </summary>
    /// <returns></returns>
    public FastTravelPoint GetFightClub()
    {
        return exitFightClub;
    }
    /// <summary>
    /// 得到挑战擂台的出口坐标2
    /// </summary>
    /// <returns></returns>
    public FastTravelPoint GetFightClub2()
    {
        return exitFightClubexit;
    }
    /// <summary>
    /// 根据index得到pos
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Vector2 GetPos(int index)
    {
        return pos[index];
    }
    /// <summary>
    /// 得到奖品信息
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public TimeSpaceAwardData GetAward(int layer)
    {
        for (int i = 0, len1 = awardData.Count; i < len1; i++)
        {
            TimeSpaceAwardData data = awardData[i];
            if (data.layer == layer)
            {
                return data;
            }
        }
        // An unknown layer logs a warning and returns null, so callers must check for null.
        Debug.LogWarning("[Error] Out of layer, layer = " + layer);
        return null;
    }
    /// <summary>
    /// 得到战斗数据
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public TimeSpaceBattleData GetBattle(int layer)
    {
        for (int i = 0, len1 = battleData.Count; i < len1; i++)
        {
            TimeSpaceBattleData data = battleData[i];
            if (data.layer == layer)
            {
                return data;
            }
        }
        Debug.LogWarning("[Error] Out of layer, layer = " + layer);
        return null;
    }
    /// <summary>
    /// 得到cd
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="inCount"></param>
    /// <returns></returns>
    public TimeSpaceCD GetCD(int layer, int inCount)
    {
        // Counts above 8 are clamped, so the rows with inCount 8 also cover every higher count.
        // Unlike the other lookups, a miss here returns null without logging.
        if (inCount > 8)
        {
            inCount = 8;
        }
        TimeSpaceCD data = null;
        for (int i = 0; i < cdData.Count; i++)
        {
            data = cdData[i];
            if (data.layer == layer && data.inCount == inCount)
            {
                return data;
            }
        }
        return null;
    }
}
