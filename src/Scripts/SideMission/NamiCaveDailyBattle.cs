/*
 * Resets the daily NPC battles in a group of cave areas at fixed times of day, checked against
 * network time. Init registers HasEvent and CheckEvent with AreaEventMgr. On entering the group,
 * CheckEvent fetches a stamp and compares it with the one saved in nami_cd. If an 8:00 or 18:00
 * boundary has passed, the fight NPCs are set to battle again. It then runs a one-time scene for
 * NPC "k10098".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NamiCaveDailyBattle
{
    /// <summary>
    /// Area ids forming the cave group; HasEvent uses them to tell entry from outside apart from
    /// moves inside the group.
    /// </summary>
    private static List<int> _areaIds;

    private static List<int> areaIds
    {
        get
        {
            if (_areaIds == null)
            {
                _areaIds = new List<int>() { 100, 105, 110, 115 };
            }

            return _areaIds;
        }
    }

    private static List<int[]> _dts;

    /// <summary>
    /// Daily reset times, in ascending order as FindNextDate expects.
    /// </summary>
    private static List<int[]> dts
    {
        get
        {
            if (_dts == null)
            {
                _dts = new List<int[]>();
                _dts.Add(new int[] { 8, 0, 0 });
                _dts.Add(new int[] { 18, 0, 0 });
            }
            return _dts;
        }
    }

    public static void Init()
    {
        AreaEventMgr.Add(HasEvent, CheckEvent);
    }

    /// <summary>
    /// 奈美洞穴 检查 每日更换战斗
    /// </summary>
    private static void CheckEvent(Action callback)
    {
        // Set when no stamp could be fetched. The message below is shown only if the scene has
        // already been played.
        bool failed = false;
        Action checkEvent = () =>
        {
            if (DataManager.I.currData.event_k10098)
            {
                if (failed && UISingleton<UIConfirmationBox>.Instance != null)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6162"), null);
                }
                LogicHelper.ExcuteCB(callback);
                return;
            }

            NPCBase npc = RoleManager.Instance.GetNPCByNameKey("k10098");
            if (npc == null)
            {
                LogicHelper.ExcuteCB(callback);
                return;
            }

            // Runs when the walk ends. Only with load data present does it persist the position
            // and set event_k10098, so the scene may replay otherwise.
            Action fun = () =>
            {
                npc.SetDirection(RoleDir.left);
                if (npc.loadData != null)
                {
                    npc.loadData.loadState = LoadState.LoadAndActive;
                    npc.loadData.dir = RoleDir.left;
                    DataManager.I.currData.event_k10098 = true;
                }
                MonoSingleton<UIDialogMenu>.Instance.Open(40418, GameUIControl.Instance.AllowControl);
            };
            GameUIControl.Instance.NotAllowControl();
            npc.SetRolePoint(98, 24);
            npc.SetDirection(RoleDir.down);
            MoveCtrlNode node = new MoveCtrlNode();
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 8));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
            npc.gameObject.SetActive(true);
            npc.StartMove(node, fun);
            // The caller's callback runs right after the walk starts, without waiting for it or
            // the dialog.
            LogicHelper.ExcuteCB(callback);
        };

        Action<string> setTimeStamp = (string str) =>
        {
            if (string.IsNullOrEmpty(str))
            {
                failed = true;
                checkEvent();
                return;
            }
            string time = string.Empty;
            // The first two characters are dropped. A reply of two or fewer characters leaves time
            // empty, which NeedRefreshNPCBattle rejects.
            if (str.Length > 2)
            {
                time = str.Substring(2);
            }
            if (!NeedRefreshNPCBattle(time))
            {
                checkEvent();
                return;
            }
            Debug.LogWarning("[Info] 更新奈美洞穴NPC战斗状态成功！！来自奈美洞穴每日战斗检测");
            RefreshNPCBattle(areaIds);
            checkEvent();
        };

        DateTimeHelper.GetTimeStamp(setTimeStamp);
    }

    private static bool HasEvent(int from, int to)
    {
        int t = to;
        switch (t)
        {
            case (int)GameAreaType.NM_F1_A1:
                {
                    // True only when entering from outside the group into NM_F1_A1, whose own id
                    // must also be listed.
                    if (areaIds.Contains(from)) return false;
                    if (!areaIds.Contains(t)) return false;
                    return true;
                }
            default: return false;
        }
    }

    /// <summary>
    /// 刷新存档NPC战斗状态
    /// </summary>
    private static void RefreshNPCBattle(List<int> areaIds)
    {
        List<string> nameKeys = new List<string>();
        List<GameAreaType> areaTypes = new List<GameAreaType>();
        // The first pass collects every Fight NPC across the areas into two parallel lists, key
        // and area.
        int index = 0;
        int jmax = areaIds.Count;
        for (; index < jmax; index++)
        {
            GameAreaType gameArea = (GameAreaType)areaIds[index];
            List<NPCCData> nd = RoleManager.Instance.GetNPCCData(MapAreaType.TM_naimei, gameArea);
            if (nd == null) continue;
            for (int i = 0, imax = nd.Count; i < imax; i++)
            {
                var item = nd[i];
                if (item.roleFunType == RoleFunType.Fight)
                {
                    nameKeys.Add(item.nameKey);
                    areaTypes.Add(gameArea);
                }
            }
        }
        GameData gd = DataManager.I.currData;
        index = 0;
        jmax = nameKeys.Count;
        for (; index < jmax; index++)
        {
            NPCLoadData ld = gd.GetNPCLoadData(nameKeys[index], areaTypes[index]);
            if (ld == null) continue;
            // Only NPCs whose battle is off are re-armed; any other state is left alone.
            if (ld.battleState != NPCBattleState.DoNotBattle) continue;

            ld.battleState = NPCBattleState.BattleAndGetAwards;
        }
        // Clears ignoreBlock on three NPCs in NM_F1_A1.
        NPCLoadData blockData = gd.GetNPCLoadData("k10099", GameAreaType.NM_F1_A1);
        if (blockData != null) blockData.ignoreBlock = false;
        blockData = gd.GetNPCLoadData("k10100", GameAreaType.NM_F1_A1);
        if (blockData != null) blockData.ignoreBlock = false;
        blockData = gd.GetNPCLoadData("k10101", GameAreaType.NM_F1_A1);
        if (blockData != null) blockData.ignoreBlock = false;
    }

    /// <summary>
    /// 判断是否需要刷新战斗 
    /// timeStamp：从网络获取的最新的时间戳
    /// </summary>
    private static bool NeedRefreshNPCBattle(string timeStamp)
    {
        if (string.IsNullOrEmpty(timeStamp))
        {
            Debug.LogWarning("[Error] 获取到的时间戳失败！！来自http请求");
            return false;
        }
        DateTime worldDate = DateTimeHelper.GetWorldDate(timeStamp);
        DateTime gameDate = GetGameDataTime();
        bool result = false;

        // An empty saved stamp always refreshes. Otherwise a refresh happens once the world time
        // reaches the next boundary. For example, saved 10:00 and world 17:59 gives no refresh,
        // and world 18:00 gives one.
        if (string.IsNullOrEmpty(DataManager.I.currData.nami_cd))
        {
            result = true;
        }
        else if (!DateTimeHelper.Cross(worldDate, gameDate, dts))
        {
            result = true;
        }

        if (!result)
        {
            Debug.LogWarning("[Info] 世界时间[" + worldDate.ToString() + "], 存档时间[" + gameDate.ToString() + "]");
        }
        else
        {
            // Saving the new stamp moves the next boundary forward.
            DataManager.I.currData.nami_cd = timeStamp;
        }

        return result;
    }

    /// <summary>
    /// 获取备份值
    /// </summary>
    public static DateTime GetGameDataTime()
    {
        string backup = DataManager.I.currData.nami_cd;
        // An empty backup gives the epoch.
        return DateTimeHelper.GetWorldDate(backup);
    }

    public static void Upgrade_2_4_6()
    {
        // A null stamp becomes empty, and "k10098" is set to load inactive until its scene runs.
        if(DataManager.I.currData.nami_cd == null)
        {
            DataManager.I.currData.nami_cd = string.Empty;
        }
        NPCLoadData ld = DataManager.I.currData.GetNPCLoadData("k10098", GameAreaType.NM_F1_A1);
        if (ld != null)
        {
            ld.loadState = LoadState.LoadAndInactive;
        }
    }
}
