/*
 * Holds one battle action and works out its outcome. CaculateResult picks a private resolver by
 * mainAction: skill, capture, item, escape or switch. The resolver sets result flags and a
 * localized battleMsg, and for skills it fills the damage, buff and abnormal-state target lists.
 * Later, TryAttachBuff, TrySetAbnState, TryCapture and TryUseItem apply side effects only when the
 * matching flag is set, and GetSkillFxInfo hands copies of the target lists to effect playback.
 * The resolvers read and change shared battle state through BattlePkm and several singletons, such
 * as item counts and status counters. So results must be worked out before the Try methods are
 * called.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleAction
{
    /// <summary>
    /// Chooses which resolver CaculateResult runs. A value outside the five handled cases leaves
    /// every result flag false but still marks the action as calculated.
    /// </summary>
    public MainAction mainAction;

    /// <summary>
    /// Supplies teamLeft for picking the opposing side in capture and in the empty-field check for
    /// skills, and playerId for the escape lookup.
    /// </summary>
    public BattlePlayer player;

    /// <summary>
    ///     技能ID
    /// </summary>
    public int skillId;

    /// <summary>
    ///     行动技能是否成功
    /// </summary>
    public bool skiResult { get; private set; }

    /// <summary>
    ///     道具ID
    /// </summary>
    public int itemId;

    /// <summary>
    ///     道具命中结果
    /// </summary>
    public bool iteResult { get; private set; }

    /// <summary>
    ///     逃跑命中结果
    /// </summary>
    public bool escResult { get; private set; }

    /// <summary>
    ///     捕获命中结果
    /// </summary>
    public bool capResult { get; private set; }

    /// <summary>
    ///     交换精灵命中结果
    /// </summary>
    public bool swiResult { get; private set; }

    /// <summary>
    ///     并没有真正被计算, 只是记录可能的结果的集合
    /// </summary>
    public List<LeftPairTarget> dmgTargets = new List<LeftPairTarget>();

    /// <summary>
    ///     并没有真正被计算, 只是记录可能的结果的集合
    /// </summary>
    public List<LeftPairTarget> bufTargets = new List<LeftPairTarget>();

    /// <summary>
    ///     并没有真正被计算, 只是记录可能的结果的集合
    /// </summary>
    public List<LeftPairTarget> abnTargets = new List<LeftPairTarget>();

    /// <summary>
    /// Turned into a BattlePkm with GetBattlePkm each time it is used. Every resolver that reads it
    /// treats a null actioner as failure.
    /// </summary>
    public LeftPairTarget actioner;

    /// <summary>
    /// Can be filled in by the capture resolver when it starts out null. The skill resolver works
    /// on a local copy, so retargeting there never writes back to this field.
    /// </summary>
    public LeftPairTarget target;

    /// <summary>
    /// Starts from the skill data, may gain one extra hit in a mode-specific case, and is cut down
    /// when the damage rolled already reaches the target's health.
    /// </summary>
    public int hitTimes { get; private set; }

    public bool hitResult { get; private set; }

    public bool bufResult { get; private set; }

    public bool abnResult { get; private set; }

    /// <summary>
    /// Set when damage is voided by invincibility, the physical guard, mode-specific immunity or
    /// the boss buff block. Nothing in this class sets it back to false.
    /// </summary>
    public bool invalidDmg { get; private set; }

    /// <summary>
    /// Later checks overwrite earlier text, so only the last message set survives. For example, the
    /// Chaos message is replaced if the actioner then cannot move.
    /// </summary>
    public string battleMsg { get; private set; }

    /// <summary>
    /// Reset to None at the start of each skill resolution. It then records the abnormal state that
    /// blocked or altered the move.
    /// </summary>
    public AbnormalState abnAnim { get; private set; }

    /// <summary>
    ///     攻击对象就是自己(可能来源于 混乱)
    /// </summary>
    /// <returns>true, false</returns>
    public bool IsAttackSelf()
    {
        // Compares BattlePkm references. It is true only when the single damage target is the
        // actioner itself, which the confusion self-hit path produces.
        return dmgTargets.Count == 1 && dmgTargets[0].GetBattlePkm() == actioner.GetBattlePkm();
    }

    public int GetTotalDmgs()
    {
        // Sums each damage target's own total. For example, targets holding 30 and 45 give 75; an
        // empty list gives 0.
        var allDmgs = 0;
        if (dmgTargets != null)
            for (int i = 0, imax = dmgTargets.Count; i < imax; i++)
                allDmgs += dmgTargets[i].GetTotalDmgs();

        return allDmgs;
    }

    /// <summary>
    ///     教程战斗强制命中专用
    /// </summary>
    public void CaculateSkillForTutorial(int dmg)
    {
        // Forces one hit of the given damage onto target, skipping skill data and all random
        // rolls. It does not set the calculated flag.
        hitTimes = 1;
        skiResult = true;
        hitResult = true;
        bufResult = false;
        abnResult = false;

        var dmgInfo = new DmgInfo();
        dmgInfo.dmgAmount = dmg;
        target.skDmgs.Add(dmgInfo);
        dmgTargets.Add(target);
    }

    /// <summary>
    ///     教程战斗强制命中专用
    /// </summary>
    public void CaculateCaptureForTutorial(bool success)
    {
        // Sets only the capture flag. No ball is spent and no message is set.
        capResult = success;
    }

    /// <summary>
    ///     只有被执行时该函数才会执行
    /// </summary>
    /// <returns>理论上结果时一定是existed, 计数可能只能为零, so return false</returns>
    public bool CaculateResult()
    {
        // A second call does nothing and returns false, so random rolls and item use happen at
        // most once per action.
        if (caculated)
            return false;

        switch (mainAction)
        {
            case MainAction.Skill:
                CaculateSkillResult();
                break;

            case MainAction.Capture:
                CaculateCaptureResult();
                break;

            case MainAction.Item:
                CaculateItemResult();
                break;

            case MainAction.Escape:
                CaculateEscapeResult();
                break;

            case MainAction.Switch:
                CaculateSwitchResult();
                break;
        }

        // Set after the dispatch, so even an unhandled mainAction counts as resolved.
        caculated = true;
        return true;
    }

    private void CaculateItemResult()
    {
        // Starts as success. Each failing check below sets it to false, sets a message and
        // returns.
        iteResult = true;

        BattlePkm actioner = this.actioner == null ? null : this.actioner.GetBattlePkm();
        // For item 3609 with an actioner present, the dead check is skipped. Any other item, or a
        // missing actioner, fails if the actioner is null or dead.
        if (itemId != 3609 || actioner == null)
            if (actioner == null || actioner.deaded)
            {
                iteResult = false;
                battleMsg = Localization.Get("k5059");
                return;
            }

        // An unknown id fails with the same message as a missing or dead actioner.
        Item item = ItemMgr.Instance.GetItem(itemId);
        if (item == null)
        {
            Debug.Log("B "+ itemId);
            iteResult = false;
            battleMsg = Localization.Get("k5059");
            return;
        }

        // Items flagged as not usable in battle fail with a message naming the item.
        if (!item.database.useAbleInBattle)
        {
            iteResult = false;
            battleMsg = string.Format(Localization.Get("k5060"), item.GetName());
            return;
        }

        // 检查道具数量
        if (actioner.teamLeft)
        {
            // Only left-team items are counted from save data. One is deducted here, before
            // TryUseItem applies its effect, so the item is spent even if that later call returns
            // false.
            GameData data = DataManager.I.currData;
            int itemLeft = data.GetItemAmount(itemId);
            if (itemLeft <= 0)
            {
                iteResult = false;
                battleMsg = string.Format(Localization.Get("k5061"), item.GetName());
                return;
            }
            data.UpdateItemAmount(itemId, -1);
        }
        else
        {
            // 强制战斗敌人无限道具
        }

        // Picks one of two side labels by teamLeft, then adds the actioner's name and the item's
        // name.
        battleMsg = string.Format(Localization.Get("k5062"),
            actioner.teamLeft ? Localization.Get("k5044") : Localization.Get("k5045"), actioner.pkmName, item.GetName());
    }

    private void CaculateSwitchResult()
    {
        // A switch needs the actioner on the field and the target in the bag and alive. Failing
        // that check sets no message.
        swiResult = true;

        BattlePkm actioner = this.actioner == null ? null : this.actioner.GetBattlePkm();
        BattlePkm target = this.target == null ? null : this.target.GetBattlePkm();

        if (actioner == null || actioner.inBag || target == null || !target.inBag || target.deaded)
        {
            swiResult = false;
            return;
        }

        // When the actioner cannot be switched out, the failure message names it.
        if (!actioner.switchAble)
        {
            battleMsg = string.Format(Localization.Get("k5063"), actioner.pkmName);
            swiResult = false;
            return;
        }
    }

    /// <summary>
    /// Starts with a generic message. If the actioner has a listed buff, the text is replaced with
    /// one naming that buff's skill, and the first match wins.
    /// </summary>
    public string CantUseSkillToMsg(BattlePkm actioner)
    {
        var des = string.Format(Localization.Get("k5064"), actioner.pkmName);
        var list = new List<int>(){ 1066 };
        for (var i = 0; i < list.Count; i++)
            if (actioner.IsInBuffs(list[i]))
            {
                des = string.Format(Localization.Get("k5065"), actioner.pkmName, SkillDataMgr.Instance.GetData(list[i]).GetName());
                break;
            }
        
        return des;
    }

    /// <summary>
    /// Walks the ten ids in order and stops at the first hit. A held buff names that skill in the
    /// message. An id equal to SkillMissHitDeal.Instance.skill that the actioner does not hold also
    /// names it, and sets actionAble back to true.
    /// </summary>
    public string CantMoveToMsg(BattlePkm actioner)
    {
        var des = string.Format(Localization.Get("k5066"), actioner.pkmName);
        var list = new List<int>(){ 1024, 1046, 1068, 1104, 1112, 1143, 1147, 1148, 1277, 1269 };
        for (var i = 0; i < list.Count; i++)
            if (actioner.IsInBuffs(list[i]))
            {
                des = string.Format(Localization.Get("k5067"), actioner.pkmName, SkillDataMgr.Instance.GetData(list[i]).GetName());
                break;
            }
            else if (list[i] == SkillMissHitDeal.Instance.skill)
            {
                des = string.Format(Localization.Get("k5067"), actioner.pkmName, SkillDataMgr.Instance.GetData(list[i]).GetName());
                actioner.actionAble = true;
                break;
            }
        return des;
    }

    /// <summary>
    /// Runs in this order: validation, abnormal-state rolls, movement and skill locks, the
    /// confusion redirect, hit-count and effect rolls, target choice with precomputed damage, mode
    /// immunities, the final accuracy roll, then buff targets and abnormal targets.
    /// </summary>
    private void CaculateSkillResult()
    {
        abnAnim = AbnormalState.None;

        SkillDataInDB sk = SkillDataMgr.Instance.GetData(skillId);
        BattlePkm actioner = this.actioner == null ? null : this.actioner.GetBattlePkm();
        BattlePkm target = this.target == null ? null : this.target.GetBattlePkm();

        // Clears every skill flag and sets hitTimes to 0, so the Try methods and effects do
        // nothing for this action.
        System.Action failed = () =>
        {
            skiResult = false;
            hitResult = false;
            bufResult = false;
            abnResult = false;
            hitTimes = 0;
        };

        /** 技能不存在则直接返回 */
        if (sk == null)
        {
            Debug.LogWarning(string.Format("[Error] 哈哈哈哈哈哈, skill = {0}", skillId));
            failed();
            return;
        }

        /** 执行者不存在时则直接返回 */
        if (actioner == null)
        {
            Debug.LogWarning("[Error] 哈哈哈哈哈哈");
            failed();
            return;
        }

        // 如果这个宝可梦死亡 或者 被放到包中的时候 不计算 [指，模拟版战斗中的切换]
        if (actioner.deaded || actioner.inBag)
        {
            failed();
            return;
        }

        /** 技能不被执行者拥有则直接返回 */
        SkillData skill;
        // Confirms the actioner owns the skill. The out variable is reused later as a scratch
        // value in the 1264 and 1255 checks.
        if (!actioner.GetSkill(skillId, out skill))
        {
            failed();
            return;
        }

        // An actioner flagged isBeAtk cannot use skill 1275.
        if (actioner.isBeAtk && skillId.Equals(1275))
        {
            failed();
            return;
        }

        // Provisional success. The abnormal-state switch below may turn it off.
        skiResult = true;

        // 不是受惊状态 则可以清掉受惊状态下使用受惊技能的惩罚
        if (actioner.abnormal != AbnormalState.Afraid)
            actioner.Afraid = 0;

        // 异常状态导致的 行动结果修正
        switch (actioner.abnormal)
        {
            case AbnormalState.Palsy:
                // Paralysis blocks one move in four (Random.value below 0.25), and the state
                // remains.
                if (Random.value < 0.25f)
                {
                    skiResult = false;
                    battleMsg = string.Format(Localization.Get("k5068"), actioner.pkmName);
                    abnAnim = AbnormalState.Palsy;
                }

                break;

            case AbnormalState.Sleep:
                // While sleepCounter is above 0, the move is blocked and the counter ticks. At 0,
                // the actioner wakes and acts this same turn.
                if (actioner.sleepCounter > 0)
                {
                    actioner.SleepCounterTick();
                    skiResult = false;
                    battleMsg = string.Format(Localization.Get("k5069"), actioner.pkmName);
                    abnAnim = AbnormalState.Sleep;
                }
                else
                {
                    // 原始模式机制
                    actioner.SetAbnormalState(AbnormalState.None);
                }

                break;

            case AbnormalState.Frozen:
                // A 30% roll thaws the actioner so it acts now. Otherwise, 70% of the time, the
                // move is blocked.
                if (Random.value < 0.3f)
                {
                    actioner.SetAbnormalState(AbnormalState.None);
                }
                else
                {
                    skiResult = false;
                    battleMsg = string.Format(Localization.Get("k5070"), actioner.pkmName);
                    abnAnim = AbnormalState.Frozen;
                }

                break;

            // 受惊状态出招即可失败
            case AbnormalState.Afraid:
                // The move succeeds only when the Afraid counter is already above 0 and the roll
                // is below 0.2. With Afraid at 0 it always fails, the state is cleared, and the
                // counter is set to 1.
                float rate = Random.value;
                if (actioner.Afraid > 0 && rate < 0.2f)
                {
                    actioner.Afraid = 0;
                    battleMsg = string.Format(Localization.Get("k900086"), actioner.pkmName);
                }
                else
                {
                    skiResult = false;
                    battleMsg = string.Format(Localization.Get("k5071"), actioner.pkmName);
                    actioner.SetAbnormalState(AbnormalState.None);
                    abnAnim = AbnormalState.Afraid;

                    // 去掉受惊状态 加受惊技能使用惩罚
                    actioner.Afraid = 1;
                }

                break;

            // 混乱状态出招不一定失败
            case AbnormalState.Chaos:
                // Confusion only sets the message and animation here. The 50% self-hit roll comes
                // after the movement checks.
                battleMsg = string.Format(Localization.Get("k5072"), actioner.pkmName);
                abnAnim = AbnormalState.Chaos;
                break;
        }

        // Stops before the movement locks, so a status-blocked move keeps its status message.
        if (!skiResult)
        {
            failed();
            return;
        }

        // 在计算使用能力前，考虑到命中导致的技能封印和身上的痛等不能行动等限制时，有时会因为这些限制直接判断失败
        // 使用能力后，在计算命中时会将这些能力0扣以外的效果一并反馈掉，这里给予限制。（目前对痛不能行动无出招太多了，所以领出来单独处理了一下）
        if (!actioner.actionAble)
        {
            // These locks run after the status rolls, so their messages overwrite a Chaos message
            // set above.
            battleMsg = CantMoveToMsg(actioner);
            skiResult = false;
        }
        else if (!actioner.skillAble)
        {
            battleMsg = CantUseSkillToMsg(actioner);
            skiResult = false;
        }
        else if (BattlePkm.GetPkmSize(!player.teamLeft) == 0)
        {
            // 模拟战中 前置精灵已经被打败(地面吸血鬼)的情况下, 再计算技能
            skiResult = false;
        }

        if (!skiResult)
        {
            failed();
            return;
        }

        // 混乱状态攻击自身
        bool atkSelf = actioner.abnormal == AbnormalState.Chaos && Random.value < 0.5f && sk.damageType != DamageType.Buff;
        // A confused actioner hits itself half the time, but only with a non-buff skill. The
        // skillId field is replaced too, so every later roll, TryAttachBuff and TrySetAbnState use
        // skill 1013's data.
        if (atkSelf)
        {
            skillId = 1013;
            sk = SkillDataMgr.Instance.GetData(skillId);
        }

        // [Fix] 守龙1模式中,ME持有的粉碎之役和枯坐之死技能命中为1.
        bool isBossMod = MonoSingleton<BattleMgr>.Instance.mode == BattleMode.GodMonster && actioner.teamLeft;

        // 基本上是要设置多命中的次数的
        hitTimes = sk.SetUpHitTimes();

        // 命中计数
        hitResult = true;

        // BUFF & 异常 命中计数
        bufResult = sk.SetUpBuffResult();
        // The buff and abnormal rolls are made before any target is known. Both can be cleared
        // later if the hit fails.
        abnResult = sk.SetUpAbnormalResult();

        // 世界对战 自己先选打地陷，对方选且不出招则自己必定命中2次
        if (skillId.Equals(1264) && MonoSingleton<BattleMgr>.Instance.secondActionPkm.GetBattlePkm().GetSkill(1264, out skill))
            ++hitTimes;

        // 受迫击炮 / 力量之锁封印 自己再选地庇护，由于选后行动实际效果为优先于对方行动，所以必定命中
        if (skillId.Equals(1255) && MonoSingleton<BattleMgr>.Instance.secondActionPkm.GetBattlePkm().GetSkill(skillId, out skill) &&
            MonoSingleton<BattleMgr>.Instance.mode == BattleMode.FieldMonster)
            MonoSingleton<BattleMgr>.Instance.ChangeLastAction(MainAction.Escape, actioner, target);

        /** 是Buff技能 则伤害目标直接设置成自己 */
        if (sk.damageType == DamageType.Buff)
        {
            // Buff-type skills deal no damage and get no damage targets. Because hitResult is
            // false, the final accuracy roll is skipped and no abnormal targets are set, but
            // bufResult survives.
            hitResult = false;
            BattleDataMgr.BuffNoDamage(actioner, sk, target);
        }
        else
        {
            // 普通命中能力机制 普通情况下由于判定为攻击专用生命体力必然不为0，而在发动能力的解析判定中只要有生命体力存在就会视为攻击成立
            System.Action failHit = () =>
            {
                // Runs the single-target damage path, whatever its name. A confused self-hit
                // points the local target at the actioner.
                if (atkSelf)
                    target = actioner;

                if (target == null)
                {
                    hitResult = false;
                }
                else
                {
                    // The target is recorded as a damage target before any hit is rolled, so its
                    // entry stays even when the hit is later voided.
                    var dt = target.GetLeftPairTarget();
                    dmgTargets.Add(dt);

                    int damageSum = 0;
                    int health = (int)target.health;

                    // 优化：双方等级较大差异时
                    for (int i = 0; i < hitTimes; i++)
                    {
                        // Stops rolling once total damage reaches the health read before the loop.
                        // For example, with hitTimes 3, health 50 and hits of 30 then 25, the
                        // total is 55 after the second hit, so hitTimes becomes 2.
                        DmgInfo info = BattleDataMgr.CaculateDamage(actioner, sk, target);
                        dt.skDmgs.Add(info);
                        damageSum += info.dmgAmount;
                        if (damageSum >= health)
                        {
                            hitTimes = i + 1;
                            break;
                        }
                    }

                    // A skill lapse marks a miss and skips the invincibility and guard checks. The
                    // rolled damage entries remain in dmgTargets.
                    if (actioner.skilllapse)
                    {
                        hitResult = false;
                        return;
                    }

                    // 无敌异常检查
                    if (target.invincibility)
                    {
                        // An invincible target turns the hit into a voided miss, and its damage
                        // entries are kept.
                        hitResult = false;
                        invalidDmg = true;
                        battleMsg = string.Format(Localization.Get("k900086"), target.pkmName);
                    }

                    // 全体物理高防御 防御物理技能
                    if (target.skillPhyInvincible && sk.damageType == DamageType.Physical)
                    {
                        // The block chance is 1 when SmallSkillCount is 1, otherwise 0.6 to the
                        // power (count − 1); a count of 3 gives 0.36. A block calls ChangeHealth
                        // with floor(20% of maxHealth), for example 24 for 123. Either way the
                        // guard flag is cleared, and a failed block lowers the count by one.
                        float rate_0 = 0f;
                        if (target.SmallSkillCount == 1)
                            rate_0 = 1f;
                        else
                            rate_0 = 1f * Mathf.Pow(0.6f, target.SmallSkillCount - 1);

                        if (rate_0 > Random.value)
                        {
                            hitResult = false;
                            invalidDmg = true;
                            target.ChangeHealth(Mathf.FloorToInt(target.maxHealth * 0.2f));
                            target.skillPhyInvincible = false;
                            battleMsg = string.Format(Localization.Get("k900086"), target.pkmName);
                        }
                        else
                        {
                            target.skillPhyInvincible = false;
                            --target.SmallSkillCount;
                            battleMsg = Localization.Get("k1841");
                        }
                    }
                }
            };

            switch (sk.damageTarget)
            {
                // A chosen target that is in the bag or dead is swapped for a random living
                // opponent on the field. If none is found, the damage step records a miss.
                case AffectTarget.Enemy:
                    if (target != null)
                        if (target.inBag || target.deaded)
                            target = null;
                    if (target == null)
                        target = BattlePkm.GetPkmInSceneNotDeadedRandom(!actioner.teamLeft);
                    failHit();
                    break;

                case AffectTarget.RandomEnemy:
                    // Always picks a fresh random opponent, ignoring any chosen target.
                    target = BattlePkm.GetPkmInSceneNotDeadedRandom(!actioner.teamLeft);
                    failHit();
                    break;

                case AffectTarget.Enemies:
                    // Takes every opposing pokemon as returned by GetAllPkms. With none, the skill
                    // misses.
                    var pkms = BattlePkm.GetAllPkms(!actioner.teamLeft);
                    var count = pkms.Count;

                    /** 没有攻击对象, 则失败 */
                    if (count == 0)
                    {
                        hitResult = false;
                    }
                    else if (atkSelf)
                    {
                        // A confused area skill hits only the actioner, using the same early stop
                        // as the single-target path.
                        target = actioner;
                        var dt = target.GetLeftPairTarget();
                        dmgTargets.Add(dt);

                        int damageSum = 0;
                        int health = (int)target.health;

                        // 优化：双方等级较大差异时
                        for (int i = 0; i < hitTimes; i++)
                        {
                            DmgInfo info = BattleDataMgr.CaculateDamage(actioner, sk, target);
                            dt.skDmgs.Add(info);

                            damageSum += info.dmgAmount;
                            if (damageSum >= health)
                            {
                                hitTimes = i + 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Adds one entry per opponent in pkms order. This assumes dmgTargets was
                        // empty, so that dmgTargets[i] pairs with pkms[i].
                        for (int i = 0; i < count; i++)
                            dmgTargets.Add(pkms[i].GetLeftPairTarget());

                        // Per target, records the hit on which total damage first reaches health.
                        // Unlike the single-target path, all hitTimes hits are still rolled and
                        // stored for every target.
                        var hitTimess = new List<int>();
                        for (int i = 0; i < count; i++)
                        {
                            var dt = dmgTargets[i];
                            var pkm = pkms[i];
                            int health = (int)pkm.health;
                            int damageSum = 0;
                            bool isDead = false;
                            hitTimess.Add(hitTimes);
                            for (var j = 0; j < hitTimes; j++)
                            {
                                DmgInfo info = BattleDataMgr.CaculateDamage(actioner, sk, pkm);
                                dt.skDmgs.Add(info);

                                damageSum += info.dmgAmount;
                                if (!isDead)
                                    if (damageSum >= health)
                                    {
                                        hitTimess[i] = j + 1;
                                        isDead = true;
                                    }
                            }
                        }

                        // Trims the hits after the last one any target needed. For example, with
                        // hitTimes 3 and two targets falling on hits 1 and 2, maxHits is 2, each
                        // list loses its third entry and hitTimes becomes 2. If any target
                        // survives every hit, nothing is trimmed.
                        var maxHits = Mathf.Max(hitTimess.ToArray());
                        if (maxHits < hitTimes)
                        {
                            for (var j = maxHits; j < hitTimes; j++)
                            {
                                // Every target holds the same number of entries, so the last index
                                // taken from the first target is valid for all of them.
                                var num = dmgTargets[0].skDmgs.Count;
                                for (var i = 0; i < count; i++)
                                    dmgTargets[i].skDmgs.RemoveAt(num - 1);
                            }

                            hitTimes = maxHits;
                        }
                    }

                    break;

                default:
                    // Any other damage target type leaves no damage targets and counts as a miss.
                    hitResult = false;
                    break;
            }

            // Fix: 守龙1模式中
            if (isBossMod || MonoSingleton<FightClubDataMgr>.Instance.FightClubMode)
            {
                // A physical skill is voided if any damage target has hashId 10072, or has
                // immuneATk 1 and is not on the left team. Other damage types are voided only for
                // a target off the left team that has one of the listed hashIds or immuneSatk 1.
                // The first match stops the scan, and the damage entries are kept.
                if (sk.damageType == DamageType.Physical)
                {
                    for (int i = 0, imax = dmgTargets.Count; i < imax; i++)
                    {
                        var pkm = dmgTargets[i].GetBattlePkm();
                        if (pkm != null)
                            if (pkm.hashId == 10072 || (pkm.immuneATk == 1 && !pkm.teamLeft))
                            {
                                hitResult = false;
                                invalidDmg = true;
                                break;
                            }
                    }
                }
                else
                {
                    for (int i = 0, imax = dmgTargets.Count; i < imax; i++)
                    {
                        var pkm = dmgTargets[i].GetBattlePkm();
                        if (pkm != null)
                            if (pkm.hashId == 10071 || pkm.hashId == 10128 || pkm.hashId.Equals(10178) || pkm.immuneSatk == 1)
                                if (!pkm.teamLeft)
                                {
                                    hitResult = false;
                                    invalidDmg = true;
                                    break;
                                }
                    }
                }
            }
        }

        // The skill data's accuracy roll runs only if nothing above has already caused a miss.
        if (hitResult) hitResult = sk.SetUpHitResult(actioner);

        // 对于非buff技能, 技能出手并未命中时, buff技能没有作用
        if (sk.damageType != DamageType.Buff && !hitResult)
            bufResult = false;

        // Filled only if the buff roll survived. Each branch may still cancel it when no valid
        // target exists.
        if (bufResult)
        {
            switch (sk.buffSelect)
            {
                // Reuses the damage targets on a hit. When there are no damage targets, the buff
                // is cancelled.
                case TargetSelectType.DamageTarget:
                    // 如果正常命中才应用伤害控制
                    if (hitResult)
                        bufTargets.AddRange(dmgTargets);

                    // 如果这次技能没有造成伤害，则buff一定无效（如转移术被免疫）
                    if (dmgTargets.Count == 0)
                        bufResult = false;
                    break;

                default:
                    switch (sk.buffTarget)
                    {
                        // Only buff-type skills may buff a member. A given target must be on the
                        // same side, on the field and alive; with no target, the actioner is
                        // buffed.
                        case AffectTarget.Member:

                            // Note: 这里的self指的是对战中当前出手的宝可梦而不是玩家
                            if (sk.damageType == DamageType.Buff)
                            {
                                if (target != null)
                                    if (target.teamLeft != actioner.teamLeft || target.inBag || target.deaded)
                                        bufResult = false;
                                    else
                                        bufTargets.Add(target.GetLeftPairTarget());
                                else
                                    bufTargets.Add(actioner.GetLeftPairTarget());
                            }
                            else
                            {
                                // 对创建Buff技能无效, 睡觉等能用
                                bufResult = false;
                            }
                            break;

                        // Fills a null local target with a random living opponent. The target must
                        // be on the opposite side, on the field and alive, or the buff is
                        // cancelled.
                        case AffectTarget.Enemy:
                            // 睡觉/震动 等Buff技能需要, 这里是对战精灵自身是攻击Buff技能所需
                            if (target == null)
                                target = BattlePkm.GetPkmInSceneNotDeadedRandom(!actioner.teamLeft);
                            if (target != null)
                                if (target.inBag || target.deaded || target.teamLeft == actioner.teamLeft)
                                    bufResult = false;
                                else
                                    bufTargets.Add(target.GetLeftPairTarget());
                            else
                                bufResult = false;
                            break;

                        case AffectTarget.All:
                            // No filter is applied here. Dead or benched pokemon are skipped
                            // later, when buffs are attached.
                            var all = BattlePkm.GetAllPkms();
                            for (int i = 0, imax = all.Count; i < imax; i++)
                                bufTargets.Add(all[i].GetLeftPairTarget());
                            break;

                        case AffectTarget.RandomEnemy:
                            BattlePkm enemy = BattlePkm.GetPkmInSceneNotDeadedRandom(!actioner.teamLeft);
                            if (enemy == null)
                                bufResult = false;
                            else
                                bufTargets.Add(enemy.GetLeftPairTarget());
                            break;

                        case AffectTarget.RandomMember:
                            // Picks a random living ally on the field, which can be the actioner
                            // itself. If none is found, the buff is cancelled.
                            BattlePkm member = BattlePkm.GetPkmInSceneNotDeadedRandom(actioner.teamLeft);
                            if (member == null)
                                bufResult = false;
                            else
                                bufTargets.Add(member.GetLeftPairTarget());
                            break;

                        case AffectTarget.Members:
                            // Adds every pokemon on the actioner's side that GetAllPkms returns.
                            var members = BattlePkm.GetAllPkms(actioner.teamLeft);
                            for (int i = 0, imax = members.Count; i < imax; i++)
                                bufTargets.Add(members[i].GetLeftPairTarget());
                            break;

                        case AffectTarget.Enemies:
                            var enemies = BattlePkm.GetAllPkms(!actioner.teamLeft);
                            for (int i = 0, imax = enemies.Count; i < imax; i++)
                                bufTargets.Add(enemies[i].GetLeftPairTarget());
                            break;

                        case AffectTarget.Self:
                            // Always the actioner, whatever the target.
                            bufTargets.Add(actioner.GetLeftPairTarget());
                            break;
                    }
                    break;
            }

            // Only the first buff target is checked. If it is an UltraRare on the right team and
            // the skill is one of the four listed, the buff is dropped entirely and marked
            // invalid.
            if (isBossMod)
                if (bufTargets.Count > 0)
                {
                    var pkm = bufTargets[0].GetBattlePkm();
                    if (pkm != null && !pkm.teamLeft)
                        if (skillId == 1011 || skillId == 1012 || skillId == 1025 || skillId == 1231)
                            if (pkm.rare == PkmRare.UltraRare)
                            {
                                invalidDmg = true;
                                bufResult = false;
                                bufTargets.Clear();
                            }
                }
        }

        // Abnormal targets copy the damage targets only when both the hit and the abnormal roll
        // succeeded.
        if (hitResult && abnResult)
            abnTargets.AddRange(dmgTargets);
        else
            abnResult = false;
    }

    /// <summary>
    /// A working queue for attaching buffs. It is refilled from bufTargets on each call, so
    /// bufTargets itself stays intact for GetSkillFxInfo.
    /// </summary>
    private readonly List<LeftPairTarget> cacheTargets = new List<LeftPairTarget>();

    /// <summary>
    /// Removes and returns the front entry, so targets are handled in bufTargets order. Returns
    /// false when the queue is empty.
    /// </summary>
    private bool PopTarget(out LeftPairTarget target)
    {
        target = null;
        bool exsited = cacheTargets.Count > 0;
        if (exsited)
        {
            target = cacheTargets[0];
            cacheTargets.RemoveAt(0);
        }

        return exsited;
    }

    /// <summary>
    /// Chains asynchronously. Each AddBuffToPkm gets a continuation that handles the next target,
    /// and null, dead or benched targets are skipped at once. The callback runs once the queue is
    /// empty.
    /// </summary>
    private void AddBuffToTargets(SkillDataInDB sk, System.Action callback)
    {
        LeftPairTarget target;

        if (PopTarget(out target))
        {
            BattlePkm p = target.GetBattlePkm();
            if (p == null || p.deaded || p.inBag)
                AddBuffToTargets(sk, callback);
            else
                sk.AddBuffToPkm(p, () => { AddBuffToTargets(sk, callback); });
        }
        else
        {
            LogicHelper.ExcuteCB(callback);
        }
    }

    /// <summary>
    /// Guards CaculateResult against repeated resolution. The tutorial helpers leave it false.
    /// </summary>
    private bool caculated;

    /// <summary>
    /// The callback is always invoked: directly on the early exits, or at the end of the chain. It
    /// reads the current skillId, which may have been replaced by a confused self-hit.
    /// </summary>
    public void TryAttachBuff(System.Action callback)
    {
        if (!bufResult)
        {
            LogicHelper.ExcuteCB(callback);
            return;
        }

        SkillDataInDB d = SkillDataMgr.Instance.GetData(skillId);
        if (d == null)
        {
            LogicHelper.ExcuteCB(callback);
            return;
        }

        int count = bufTargets.Count;
        if (count == 0)
        {
            LogicHelper.ExcuteCB(callback);
            return;
        }

        // Copy到栈上, 使得这个对象在没有被计算时也能进行真正的计算
        cacheTargets.Clear();
        cacheTargets.AddRange(bufTargets);

        AddBuffToTargets(d, callback);
    }

    /// <summary>
    /// Needs a successful capture and a live target reference. It then builds a random PokemonData
    /// from the database entry for the target's hashId and level, returning false if there is no
    /// entry or no result.
    /// </summary>
    public bool TryCapture(out PokemonData pd)
    {
        pd = null;
        if (!capResult)
            return false;

        BattlePkm target = this.target == null ? null : this.target.GetBattlePkm();
        if (target == null)
            return false;

        PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(target.hashId);
        if (db != null)
        {
            pd = db.RandomPokemon(target.level);
            return pd != null;
        }

        return false;
    }

    /// <summary>
    /// The item was already deducted during resolution. This only applies its effect to the
    /// actioner.
    /// </summary>
    public bool TryUseItem()
    {
        if (!iteResult)
            return false;

        BattlePkm actioner = this.actioner == null ? null : this.actioner.GetBattlePkm();
        if (actioner == null)
            return false;

        return ItemMgr.Instance.ApplyUsingInBattle(itemId, actioner);
    }

    /// <summary>
    /// Applies the state to each abnormal target that is alive and on the field. It returns true
    /// whenever the list is non-empty, even if every entry was skipped.
    /// </summary>
    public bool TrySetAbnState()
    {
        if (!abnResult)
            return false;

        SkillDataInDB d = SkillDataMgr.Instance.GetData(skillId);
        if (d == null)
            return false;

        int count = abnTargets.Count;
        if (count == 0)
            return false;

        for (int i = 0; i < count; i++)
        {
            BattlePkm p = abnTargets[i].GetBattlePkm();
            if (p != null && !p.deaded && !p.inBag)
                d.SetPkmAbnState(p);
        }

        return true;
    }

    private void CaculateCaptureResult()
    {
        // Starts as success. The checks below fail with a message and return.
        capResult = true;

        BattlePkm target = this.target == null ? null : this.target.GetBattlePkm();

        // With no chosen target, a random living opponent of the player is used.
        if (target == null)
            target = BattlePkm.GetPkmInSceneNotDeadedRandom(!player.teamLeft);

        if (target == null || target.inBag || target.deaded)
        {
            capResult = false;
            battleMsg = Localization.Get("k5073");
            return;
        }

        // Stores the chosen target back, so TryCapture builds data for the same pokemon that was
        // rolled against.
        if (target != null && (this.target == null))
            this.target = target.GetLeftPairTarget();

        Item item = ItemMgr.Instance.GetItem(itemId);
        if (item == null)
        {
            capResult = false;
            battleMsg = Localization.Get("k5074");
            return;
        }

        PokemonBall pkmBall = item as PokemonBall;
        if (pkmBall == null)
        {
            capResult = false;
            battleMsg = Localization.Get("k5075");
            return;
        }

        // The ball count is read from save data whichever side is acting. One ball is spent before
        // the roll, so a failed throw still costs a ball.
        GameData data = DataManager.I.currData;
        int itemLeft = data.GetItemAmount(itemId);
        if (itemLeft <= 0)
        {
            capResult = false;
            battleMsg = Localization.Get("k5076");
            return;
        }

        data.UpdateItemAmount(itemId, -1);

        // In GodMonster mode, hashId 10128 uses fixed odds: Normal 1%, Good 5%, High 10%, Diamond
        // certain, and any other ball type fails.
        if (MonoSingleton<BattleMgr>.Instance.mode == BattleMode.GodMonster && target.hashId == 10128)
        {
            switch (pkmBall.type)
            {
                case PokemonBall.Enums.Normal:
                    capResult = Random.value <= 0.01f;
                    break;
                case PokemonBall.Enums.Good:
                    capResult = Random.value <= 0.05f;
                    break;
                case PokemonBall.Enums.High:
                    capResult = Random.value <= 0.1f;
                    break;
                case PokemonBall.Enums.Diamond:
                    capResult = true;
                    break;
                default:
                    capResult = false;
                    break;
            }
        }
        else
        {
            // Succeeds when the roll is at most the computed odds. For example, rate 0.35 with a
            // roll of 0.2 captures.
            float rate = BattleDataMgr.Instance.CaculateCaptureOdds(pkmBall, target);

            float randval = Random.value;
            if (randval <= rate)
                capResult = true;
            else
                capResult = false;
        }

        battleMsg = capResult ? Localization.Get("k5077") : Localization.Get("k5078");

        // Only a failed capture calls TargetRunWayRate with the ball and target.
        if (!capResult) BattleDataMgr.Instance.TargetRunWayRate(pkmBall, target);
    }

    private void CaculateEscapeResult()
    {
        var bEscape = true;
        // For skill 1255 in FieldMonster mode, escape resolves as failed with no message set.
        if (skillId.Equals(1255) && MonoSingleton<BattleMgr>.Instance.mode == BattleMode.FieldMonster)
        {
            bEscape = false;
            return;
        }

        // 获取是否存在状态能够使用选项并生成提示语
        if (player.teamLeft)
            bEscape = Buff_BattleGroundMgr.Instance.cantLeaveTeamTrue.ContainsKey(player.playerId);
        else
            bEscape = Buff_BattleGroundMgr.Instance.cantLeaveTeamFalse.ContainsKey(player.playerId);

        // True when the player's id is in the cannot-leave table for its side. Left-side text
        // names the skill stored in leaveSKILLID; right-side text gets no argument.
        if (bEscape)
        {
            escResult = false;
            if (player.teamLeft)
                battleMsg = string.Format(Localization.Get("k900018"),
                    SkillDataMgr.Instance.GetData(player.leaveSKILLID).GetName());
            else
                battleMsg = string.Format(Localization.Get("k900018")); // 没有leaveSKILL就是幽灵跟神兽，都用最初始的状态击中的异常表
            return;
        }

        // Reached only when no block was found, so the success message is always chosen here.
        escResult = true;
        battleMsg = escResult ? Localization.Get("k5079") : Localization.Get("k5080");
    }

    /// <summary>
    /// Copies the three target lists into new lists, so a later Clear or AddRange on this action
    /// does not change the effect info. The entries themselves are the same LeftPairTarget
    /// references.
    /// </summary>
    public SkillFxInfo GetSkillFxInfo()
    {
        var pdmg = new List<LeftPairTarget>();
        pdmg.AddRange(dmgTargets);

        var pbuf = new List<LeftPairTarget>();
        pbuf.AddRange(bufTargets);

        var pabn = new List<LeftPairTarget>();
        pabn.AddRange(abnTargets);

        // 使得实际目标依赖于这项技能的实际情况
        return new SkillFxInfo(actioner, pdmg, pbuf, pabn);
    }
}
