/*
 * Tracks active ground effects and players who cannot escape, each with remaining rounds, in one
 * lazily created shared instance. SetGround and SetCantLeave register entries, CanSetAbnormalState
 * and the public dictionaries are queried, and RoundEnd must run once per round to count
 * everything down and drop what expires.
 */
using System.Collections.Generic;

/// <summary>
/// 场地效果: 防止某种异常状态的场地 (如充电), 以及被缠绕不能逃跑的玩家
/// </summary>
public class Buff_BattleGroundMgr
{
    private static Buff_BattleGroundMgr _instance;

    public static Buff_BattleGroundMgr Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Buff_BattleGroundMgr();
            return _instance;
        }
    }

    /// <summary> 左队不能逃跑的玩家: playerId -> 剩余回合 </summary>
    public Dictionary<int, int> cantLeaveTeamTrue = new Dictionary<int, int>();
    /// <summary> 右队不能逃跑的玩家: playerId -> 剩余回合 </summary>
    public Dictionary<int, int> cantLeaveTeamFalse = new Dictionary<int, int>();

    private class Ground
    {
        public int skillId;
        public AbnormalState abnormal;
        public int rounds;
    }

    private List<Ground> grounds = new List<Ground>();

    public void SetGround(int skillId, AbnormalState abnormal, int rounds)
    {
        // Using the same ground skill again replaces its entry, resetting its rounds instead of
        // stacking a second one.
        grounds.RemoveAll(g => g.skillId == skillId);
        grounds.Add(new Ground { skillId = skillId, abnormal = abnormal, rounds = rounds });
    }

    /// <summary> 返回阻止该异常状态的场地技能id, 没有则为0 </summary>
    public int CanSetAbnormalState(AbnormalState abn)
    {
        // If several grounds block the same state, the earliest in the list decides the returned
        // skill id.
        Ground g = grounds.Find(x => x.abnormal == abn);
        return g == null ? 0 : g.skillId;
    }

    /// <summary>
    /// The indexer overwrites an existing count, so re-applying resets rather than adds.
    /// </summary>
    public void SetCantLeave(bool teamLeft, int playerId, int rounds)
    {
        (teamLeft ? cantLeaveTeamTrue : cantLeaveTeamFalse)[playerId] = rounds;
    }

    public void RemoveCantLeave(bool teamLeft, int playerId)
    {
        (teamLeft ? cantLeaveTeamTrue : cantLeaveTeamFalse).Remove(playerId);
    }

    /// <summary> 回合结束: 场地与缠绕的剩余回合减一 </summary>
    public void RoundEnd()
    {
        // Runs backwards so RemoveAt does not skip the next entry; a ground set with 1 or 0 rounds
        // is removed at the first RoundEnd.
        for (int i = grounds.Count - 1; i >= 0; i--)
        {
            if (--grounds[i].rounds <= 0)
                grounds.RemoveAt(i);
        }
        TickCantLeave(cantLeaveTeamTrue);
        TickCantLeave(cantLeaveTeamFalse);
    }

    private void TickCantLeave(Dictionary<int, int> dic)
    {
        // The keys are copied first because changing a dictionary while enumerating its own keys
        // throws.
        foreach (int id in new List<int>(dic.Keys))
        {
            if (--dic[id] <= 0)
                dic.Remove(id);
        }
    }
}
