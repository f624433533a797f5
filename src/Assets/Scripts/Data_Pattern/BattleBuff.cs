/*
 * Abstract base for battle effects whose settings live in a BattleBuffDataInDB record, with
 * defaults when no record is set. New buffs are made from a prototype fetched from BattleBuffMgr:
 * the prototype builds a bare instance, OnCopyFrom gives it the prototype's hashId and a cloned
 * record, and then one of two sets of target coordinates is filled in. Create fills the set used
 * by Target and Targets, while LCreate fills the set used by LTarget. Two parallel hook families
 * follow: Affect, Tick and End take a callback, while the L-prefixed ones take none. Both tick
 * hooks count lifeTime down, and IsDead reports when it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BattleBuff
{
    /********** 以下是抽象接口区*************/
    /********** 注意 [注意调用更改UI状态函数] 请在函数末[必需]加上Buff_BattleGroundMgr.Instance.BuffIconChange();[/注意]**************/
    public abstract BattleBuff Create();

    public int hashId { get; set; }

    public enum Attach
    {
        /** 根据目标, 自动 重叠/刷新 */
        Auto,

        /** 强制刷新, 设置剩余时间 包括 寄生 持续时间*/
        Refresh,

        /** 强制重叠, 增加剩余时间  包括 寄生 持续时间*/
        Overlap,
        Repeat
    }

    public Attach attachType
    {
        // With no record the buff falls back to Auto attaching.
        get { return database == null ? Attach.Auto : database.attachType; }
    }

    /// <summary>
    ///     呈现效果在什么时候生效
    /// </summary>
    /// <value>The affect trigger.</value>
    public BattlePhase affectTrigger
    {
        get { return database == null ? BattlePhase.AfterAttach : database.affectTrigger; }
    }

    /// <summary>
    ///     每回合触发的效果在什么时候生效
    /// </summary>
    /// <value>The tick trigger.</value>
    public BattlePhase tickTrigger
    {
        get { return database == null ? BattlePhase.AfterAttach : database.tickTrigger; }
    }

    /// <summary>
    ///     结束效果在什么时候生效
    /// </summary>
    /// <value>The end trigger.</value>
    public BattlePhase endTrigger
    {
        get { return database == null ? BattlePhase.AfterAttach : database.endTrigger; }
    }

    public int lifeTime
    {
        // With no record lifeTime reads 0, so IsDead is true at once and the setter below does
        // nothing.
        get { return database == null ? 0 : database.lifeTime; }
        set
        {
            if (database != null)
                database.lifeTime = value;
        }
    }

    public List<int> toCancel
    {
        // With no record each call returns a fresh empty list, so anything added to it is lost.
        get { return database == null ? new List<int>() : database.toCancel; }
    }

    public List<int> toCover
    {
        get { return database == null ? new List<int>() : database.toCover; }
    }

    public List<string> iconNames
    {
        get { return database == null ? new List<string>() : database.iconNames; }
    }

    /// <summary>
    /// This set is filled only by LCreate and read only by LTarget.
    /// </summary>
    protected NetworkPlayer playerId { get; private set; }
    protected bool teamLeft { get; private set; }
    protected int inBagIndex { get; private set; }

    /// <summary>
    /// This set is filled only by Create and read by Target and Targets.
    /// </summary>
    protected int playerId2 { get; private set; }
    protected bool teamLeft2 { get; private set; }
    protected int inBagIndex2 { get; private set; }

    private BattleBuffDataInDB _database = null;

    public BattleBuffDataInDB database
    {
        get { return _database; }
        set
        {
            _database = value;
            // 不要试图在这里访问 _database 的属性，其他属性此时可能还未被设置
        }
    }

    public virtual void OnRelease()
    {
    }

    public virtual void OnCopyFrom(BattleBuff rawBuff)
    {
        hashId = rawBuff.hashId;
        // Cloning gives each instance its own record, so lifeTime changes stay off the prototype.
        // rawBuff must have a record here.
        database = rawBuff.database.Clone();
    }

    public BattlePkm Target()
    {
        return BattlePkm.GetPkmInTeam(playerId2, teamLeft2, inBagIndex2);
    }

    public List<BattlePkm> Targets()
    {
        return BattlePkm.GetPkmInTeam(playerId2, teamLeft2);
    }

    public LBattlePkm LTarget()
    {
        // Returns null when no LBattleMgr exists.
        if (LBattleMgr.Instance == null) return null;
        return LBattleMgr.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex);
    }

    public static BattleBuff Create(int buffId, bool teamLeft, int inBagIndex, int playerId)
    {
        BattleBuff prefab = BattleBuffMgr.Instance.GetRawBuff(buffId);
        // An unknown id logs a warning and yields null, so callers must check the result.
        if (prefab == null)
        {
            Debug.LogWarning("[Error] buffId = " + buffId);
            return null;
        }

        BattleBuff buff = prefab.Create();
        // The record must be copied before use, because the property getters read from it.
        buff.OnCopyFrom(prefab);
        buff.teamLeft2 = teamLeft;
        buff.inBagIndex2 = inBagIndex;
        buff.playerId2 = playerId;
        return buff;
    }

    public static BattleBuff LCreate(int buffId, bool teamLeft, int inBagIndex, NetworkPlayer playerId)
    {
        BattleBuff prefab = BattleBuffMgr.Instance.GetRawBuff(buffId);
        if (prefab == null)
        {
            Debug.LogWarning("[Error] buffId = " + buffId);
            return null;
        }

        BattleBuff buff = prefab.Create();
        buff.OnCopyFrom(prefab);
        buff.teamLeft = teamLeft;
        buff.inBagIndex = inBagIndex;
        buff.playerId = playerId;
        return buff;
    }

    /// <summary>
    ///     判断 BUFF 是否死亡
    /// </summary>
    /// <returns><c>true</c>, if dead was ised, <c>false</c> otherwise.</returns>
    public bool IsDead()
    {
        // For example, lifeTime 3 is dead after three Tick or LTick calls (3 to 2 to 1 to 0).
        return lifeTime <= 0;
    }

    public virtual void Affect(System.Action callback)
    {
        LogicHelper.ExcuteCB(callback);
    }

    public virtual void Tick(System.Action callback)
    {
        // The count drops before the callback runs, so the callback sees the new value.
        --lifeTime;
        LogicHelper.ExcuteCB(callback);
    }

    public virtual void End(System.Action callback)
    {
        LogicHelper.ExcuteCB(callback);
    }

    /// <summary>
    /// Empty hooks for subclasses; the same-kind buff is passed in as same.
    /// </summary>
    public virtual void Refresh(BattleBuff same)
    {
    }

    public virtual void Overlap(BattleBuff same)
    {
    }

    public virtual void LAffect()
    {
    }

    public virtual void LTick()
    {
        --lifeTime;
    }

    public virtual void LEnd()
    {
    }

    public virtual void LRefresh(BattleBuff same)
    {
    }

    public virtual void LOverlap(BattleBuff same)
    {
    }
    
    /// <summary>
    /// Subclasses may override this; the base value is 0.
    /// </summary>
    public virtual int GetPower()
    {
        return 0;
    }
}
