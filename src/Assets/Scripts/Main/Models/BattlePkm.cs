/*
 * Keeps the battle-time state of one creature and a static registry of every creature in the
 * current battle. The Generate… factories build instances from player data, AI settings or
 * challenge data, and each one registers the result through Add; Clear empties the registry. The
 * stat properties derive effective values from the base ability, the rank modifiers, the per-stat
 * scale factors and the abnormal state. Damage, healing, buffs, entering, leaving and death run
 * asynchronously through callbacks, and they raise playing… flags that WaitForAllPkmAnims and
 * other waiters poll. Init, InitCelestialMonster, ImmuneSetCharacteristic or GenerateAIPokemons2
 * must create immuneAbnormal before CanToAbnormalState or IsImmuneCharacteristic iterates it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Members used here but not declared here, such as health, maxHealth, ability, modifyRanks, inBag,
/// controller, allBuffs and hpShield, are inherited from BattlePkmBase, because this class is not
/// partial.
/// </summary>
public class BattlePkm : BattlePkmBase
{
	public int Afraid = 0;//畏縮觸發
	public int numForSkill1246 = 0;
    public int numForSkill1270 = 0;
    // 效果为无敌（无视攻击类技能）
    public bool invincibility = false;
    public int SkillCount = 0;      // 大技能计数（done：技能535、877使用）
    public int SmallSkillCount = 0; // 小技能计数
    public bool skilllapse = false; // 上次技能大技能是否可发动
    // 无敌（无视物理攻击技能）
    public bool skillPhyInvincible = false;
    // 记录离场技能ID
    public int leaveSKILLID = 0;

	//造成傷害 
	public int buffhurt = 0;//緩慢燃燒造成的傷害
    /// <summary>
    /// skillthurt is written through SetSkillHurtValue; nothing in this class writes skillohurt.
    /// </summary>
    public int skillohurt = 0, skillthurt = 0;

    public float atkscale = 1f, defscale = 1f; // 25237:0051030 【精灵病变】精灵效果--变化攻防(道系精灵凯西)

    /// <summary>
    /// Counts how many escape rolls needEscape has made; once it reaches 2, needEscape always
    /// returns false.
    /// </summary>
    private int checkEscapeTimes = 0;      // 检测次数
    /// <summary>
    /// Set by the first needEscape roll, made when health drops to 20% or less; it switches later
    /// reads to the turn-count check.
    /// </summary>
    private bool checkEscapeByHp = false;  // =>是否已经通过血量检测
    /// <summary>
    /// Set by the second needEscape roll, made once the battle reaches turn 6, so that roll happens
    /// at most once.
    /// </summary>
    private bool checkEscapeByTurns = false; // =>是否已经通过回合数检测

    /// <summary>
    /// Passed to ItemMgr.GetItem by GetEquiped; the AI factories force it to -1, and the player
    /// factories copy it from the saved data.
    /// </summary>
    private int itemEquipedId = -1; // 装备物品
    /// <summary>
    /// Set from FightClubData in GenerateAIPokemons2; other factories leave it at 0.
    /// </summary>
    public  int immuneATk = 0;     // 免疫物理
    public int immuneSatk = 0;     // 免疫法术
	public int immuneRankDown = 0; 	 // 免疫罩子效果

	// 记录每回合首次攻击
	public int firstAttack = 0;
	
	// 额外记录一些状态&属性
    private int usedHpItemTimes = 0; // 已使用回血物品次数

    //interns specific fields
    private int recoverPP; //when selected skill times mod recoverPP equals to 0 restore all skills' pp, otherwise 0(don't recover)
    /// <summary>
    /// Incremented on every SelectNextSkill call and compared with recoverPP by needRecoverPP; it
    /// is never reset here.
    /// </summary>
    private int selectSkillTimes; //skill selection times, used for recover pp

    /// <summary>
    /// Starts at -1 so that the first SelectNextSkill increments it to 0 and picks the first entry
    /// of skillOrder.
    /// </summary>
    private int lastSkillIndex = -1; // 上次选择的技能顺序索引
    /// <summary>
    /// Holds 1-based positions into skills; SelectNextSkill subtracts 1 and clamps the result into
    /// the skills range.
    /// </summary>
    private List<int> skillOrder = new List<int>(); // 技能释放顺序

    // 能力缩放系数
    private float hpS = 1f;
    /// <summary>
    /// The five stat factors and hpS all default to 1, so the getters return the unscaled values
    /// until ApplyTSBattleScale overwrites them.
    /// </summary>
    private float atkS = 1f;
    private float defS = 1f;
    private float satkS = 1f;
    private float sdefS = 1f;
    private float speS = 1f;

    // 所有战斗精灵
    private static List<BattlePkm> allPkms = new List<BattlePkm>();

    public int playerId { get; private set; } //玩家的第几次派出的精灵（与playerIndex区别是，playerIndex只代表玩家编号,与玩家设计精灵个数无关, >= 0）

    /// <summary>
    /// Copied from the database entry by every factory, so creatures of the same species share the
    /// same rarity.
    /// </summary>
    public PkmRare rare { get; private set; }
    /// <summary>
    /// Each factory clones the database's strugglingAbilityGetWhenDead, so later changes on one
    /// creature do not touch the shared template.
    /// </summary>
    public PokemonAbility struggling { get; private set; }

    /// <summary>
    /// Effective attack: ability × rank scale × atkS, rounded. Chaos skips the rank scale, and Burn
    /// then halves the result. For example, ability 100 with rank scale 1.5 gives 150, and burned
    /// gives 75; 37.5 would round to 38, because Mathf.RoundToInt rounds halves to the even
    /// integer.
    /// </summary>
    public int attack { get {
            int result = 0;
            // Under Chaos, rank boosts and drops are both ignored, so only the base ability and
            // atkS count.
            if(abnormal == AbnormalState.Chaos)//混乱
            {
               result = Mathf.RoundToInt(ability.attack * atkS);
            }else
            {
               // GetAbilityScale receives the ATK rank and the team side, and its factor
               // multiplies the base value before rounding.
               result = Mathf.RoundToInt(BattleDataMgr.Instance.GetAbilityScale(modifyRanks.ATK, teamLeft) * ability.attack * atkS);
            }

            // Burn halves the value already rounded above, so the result is rounded twice.
            if (abnormal == AbnormalState.Burn) // if burning badge status, then the attack value will reduce to its 50%
                result = Mathf.RoundToInt(0.5f * result);
            
            return result;
        } } // 攻击力
    /// <summary>
    /// Defence uses the rank scale and defS only; no abnormal state changes it.
    /// </summary>
    public int defence { get { return Mathf.RoundToInt(BattleDataMgr.Instance.GetAbilityScale(modifyRanks.DEF, teamLeft) * ability.defence * defS); } } // 防御力
    /// <summary>
    /// Same rule as attack, applied to the special-attack rank, base value and satkS: Chaos drops
    /// the rank scale, and Burn halves the rounded result.
    /// </summary>
    public int specificAttack { get {
            int result = 0;
            if (abnormal == AbnormalState.Chaos) //混乱
            {
                result = Mathf.RoundToInt(ability.specificAttack * satkS);
            }
            else
            {
                result = Mathf.RoundToInt(BattleDataMgr.Instance.GetAbilityScale(modifyRanks.SATK, teamLeft) * ability.specificAttack * satkS);
            }

            if (abnormal == AbnormalState.Burn) // if burning badge status, then the attack value will reduce to its 50%
                result = Mathf.RoundToInt(0.5f * result);

            return result;
        } } // 特攻
    /// <summary>
    /// Like defence, special defence ignores the abnormal state.
    /// </summary>
    public int specificDefence { get { return Mathf.RoundToInt(BattleDataMgr.Instance.GetAbilityScale(modifyRanks.SDEF, teamLeft) * ability.specificDefence * sdefS); } } // 特防
    /// <summary>
    /// Speed is rounded from rank scale × ability × speS, then cut to a quarter under Palsy; for
    /// example, 101 becomes round(25.25) = 25.
    /// </summary>
    public int speed
    {
        get
        {
            int result = 0;          
            result = Mathf.RoundToInt(BattleDataMgr.Instance.GetAbilityScale(modifyRanks.SPE, teamLeft) * ability.speed * speS);

            if (abnormal == AbnormalState.Palsy) // if paralysed, then the speed value will reduce to its 25%
                result = Mathf.RoundToInt(0.25f * result);

            return result;
        }
    } // 速度

    /// <summary>
    /// Looked up from BattleMgr on every read, keyed by side and playerId, so it follows
    /// SetUpPlayerId.
    /// </summary>
    public BattlePlayer player { get { return MonoSingleton<BattleMgr>.Instance.GetPlayer(teamLeft, playerId); } } // 所属玩家

    /// <summary>
    /// Only ApplyEnterRoom sets this to true in this class, and nothing here resets it.
    /// </summary>
    public bool battled { get; private set; } // 是否被场上技能打过：命中技能、反击，或者进行过伤害结算
    public bool playingHPBarAnim { get; private set; }
    public bool playingBuffFxAnim { get; private set; }
    public bool playingModifyRanksAnim { get; private set; }
    public bool playingAbnormalFxAnim { get; private set; }
    public bool playingDeadAnim { get; private set; }
    public bool playingFlickerAnim { get; private set; }
    /// <summary>
    /// True while any one of the six animation flags is set; WaitForAllPkmAnims polls this for
    /// every creature on the field.
    /// </summary>
    public bool playingAnim
    {
        get
        {
            return playingHPBarAnim || playingBuffFxAnim || playingModifyRanksAnim || playingAbnormalFxAnim || playingDeadAnim || playingFlickerAnim;
        }
    }

    // 是否需要逃跑
    public bool needEscape
    {
        // Reading this property changes state, so every read can use up a check. The first roll
        // fires on the first read after health falls to round(maxHealth × 0.2) or below, for
        // example 31 of 153. A later read, once the battle is at turn 6 or more, makes the second
        // roll. Each roll succeeds with 10% chance, and after two rolls the answer is always
        // false.
        get
        {
            // 检测次数已满
            if (checkEscapeTimes >= 2) return false;

            // The HP check and the turn check are never made on the same read: the turn branch
            // only runs on reads after the HP check has passed.
            if (!checkEscapeByHp)
            {
                // 血量低于20%每回合检测10%的逃跑概率
                if (health <= Mathf.RoundToInt(maxHealth * 0.2f))
                {
                    // 增加检测次数
                    checkEscapeTimes++;
                    // 通过血量检测
                    checkEscapeByHp = true;
                    // 计算逃跑概率
                    return UnityEngine.Random.value < 0.1f;
                }
            }
            else
            {
                // 如果还没通过回合数检测，且回合数大于6
                if (!checkEscapeByTurns && MonoSingleton<BattleMgr>.Instance.turns >= 6)
                {
                    // 增加检测次数
                    checkEscapeTimes++;
                    // 通过回合数检测
                    checkEscapeByTurns = true;
                    // 计算逃跑概率
                    return UnityEngine.Random.value < 0.1f;
                }
            }
            // Reached when the current check's condition is not met yet; no roll is used up.
            return false;
        }
    }

    // 免疫所有异常状态列表
    public List<AbnormalState> immuneAbnormal { get; private set; }

    /// <summary>
    /// Set by the factories from expParam × level, and changed by ApplyTSBattleScale and
    /// GenerateAIPokemons2.
    /// </summary>
    public int exp { get; private set; }
 

    //testing proposes fields
    public int pmAiSettingID { get; private set; } //专用于测试决斗

    /// <summary>
    /// 等待所有精灵死亡，并等待死亡动画结束
    /// </summary>
    /// <param name="callback">回调</param>
    public static void WaitForAllPkmDead(System.Action callback)
    {
        // Selects only creatures on the field that are still alive (inBag false, deaded false) and
        // plays the death sequence for each one without a callback.
        List<BattlePkm> allPkms = BattlePkm.GetAllPkms(false, true);
        for (int i = 0, count = allPkms.Count; i < count; i++)
        {
            allPkms[i].ApplyDead(null);
        }
        // The deaths run in parallel, and the single callback fires once no creature on the field
        // has an animation flag left.
        WaitForAllPkmAnims(callback);
    }

    /// <summary>
    /// 等待场上所有精灵的动画结束
    /// </summary>
    /// <param name="callback">回调</param>
    public static void WaitForAllPkmAnims(System.Action callback)
    {
        // The count is read once, so creatures registered after this call are not checked by the
        // poll.
        int len = BattlePkm.allPkms.Count;
        LogicHelper.WaitUntil(delegate()
        {
            for (int i = 0; i < len; i++)
            {
                BattlePkm pkm = BattlePkm.allPkms[i];
                // Creatures in the bag are skipped, because ApplyDead and ApplyExitRoom set inBag
                // only after their animations end.
                if (pkm != null && !pkm.inBag)
                {
                    if (pkm.playingAnim) return false;
                }
            }
            return true;
        }, callback);
    }

    /// <summary>
    /// 批量刷新所有精灵身下的图标
    /// </summary>
    public static void UpdateAllPkmIconsUnderHPBar()
    {
        // Refreshes every registered creature, including those in the bag and dead ones.
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm.allPkms[i].UpdateIconsUnderHPBar();
        }
    }

    /// <summary>
    /// 获取玩家精灵在背包中的信息和精灵头像
    /// </summary>
    /// <param name="uiInfo">返回精灵在背包中的信息</param>
    /// <param name="icons">返回头像名称</param>
    public static void GetSelfsUIInBag(out List<UIPkmInBag> uiInfo, out List<string> icons)
    {
        // Both lists are always created, so on no match the caller gets two empty lists rather
        // than null; their entries line up by index.
        uiInfo = new List<UIPkmInBag>();
        icons = new List<string>();
        List<BattlePkm> selfsInBag = BattlePkm.GetSelfsInBag();
        for (int i = 0, count = selfsInBag.Count; i < count; i++)
        {
            UIPkmInBag inBag = selfsInBag[i].GetUIPkmInBag();
            uiInfo.Add(inBag);
            icons.Add(inBag.pkmIcon);
        }
    }

    /// <summary>
    /// 获取玩家背包中存活的精灵
    /// </summary>
    /// <returns>多个精灵</returns>
    public static List<BattlePkm> GetSelfsInBag()
    {
        List<BattlePkm> pkms = new List<BattlePkm>();
        BattlePlayer player;
        // If no self player is found, the result is an empty list.
        if (MonoSingleton<BattleMgr>.Instance.FindSelfPlayer(out player))
        {
            var owned = player.GetOwned();
            for (int i = 0, count = owned.Count; i < count; i++)
            {
                BattlePkm pkm = owned[i];
                // Keeps creatures that are in the bag and alive, which are the ones that can be
                // switched in.
                if (pkm.inBag && !pkm.deaded)
                {
                    pkms.Add(pkm);
                }
            }
        }
        return pkms;
    }

    /// <summary>
    /// 获取某队伍里的精灵队列
    /// </summary>
    /// <param name="playerId">玩家ID</param>
    /// <param name="teamLeft">队伍</param>
    /// <returns>多个精灵</returns>
    public static List<BattlePkm> GetPkmInTeam(int playerId, bool teamLeft)
    {
        // Matches on playerId and side only, so the list mixes dead, benched and active creatures.
        List<BattlePkm> pkms = new List<BattlePkm>();
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.playerId != playerId) continue;
            if (pkm.teamLeft != teamLeft) continue;
            pkms.Add(pkm);
        }
        // Sorting is skipped for zero or one entry, because the order cannot change.
        if (pkms.Count > 1) pkms.Sort(Comparisons.SortBattlePkm);
        return pkms;
    }

    /// <summary>
    /// 根据背包的精灵数据信息 拿到战斗前我方队列中对应的精灵对象
    /// </summary>
    /// <param name="playerId">玩家ID</param>
    /// <param name="teamLeft">队伍</param>
    /// <param name="inBagIndex">背包的精灵数据信息索引</param>
    /// <returns></returns>
    public static BattlePkm GetPkmInTeam(int playerId, bool teamLeft, int inBagIndex)
    {
        // Returns the first registry entry with all three keys equal, or null; the registry holds
        // no duplicates of one object, but it can hold two objects with the same keys.
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.teamLeft == teamLeft && pkm.inBagIndex == inBagIndex && pkm.playerId == playerId)
            {
                return pkm;
            }
        }
        return null;
    }
    
    /// <summary>
    /// 获取指定场地的存活精灵
    /// </summary>
    /// <param name="teamLeft">队伍</param>
    /// <param name="sceneIndex">场地位置</param>
    /// <param name="result">精灵</param>
    /// <returns></returns>
    public static bool GetPkmInSceneNotDeaded(bool teamLeft, int sceneIndex, out BattlePkm result)
    {
        // result is null unless a match is found, so callers should check the returned bool.
        result = null;
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            // Dead creatures and creatures in the bag are not placed on the field, even if their
            // sceneIndex is stale.
            if (pkm.deaded || pkm.inBag) continue;
            if (pkm.teamLeft != teamLeft) continue;
            if (pkm.sceneIndex == sceneIndex)
            {
                result = pkm;
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// 获取基地队伍中的随机活着的精灵
    /// </summary>
    /// <param name="teamLeft">队伍</param>
    /// <returns>精灵</returns>
    public static BattlePkm GetPkmInSceneNotDeadedRandom(bool teamLeft)
    {
        // Alive creatures on the field for the given side; Random.Range with int bounds excludes
        // the maximum, so indexes 0 to num-1 are possible.
        List<BattlePkm> allAlivePkm = BattlePkm.GetAllPkms(teamLeft, false, false);        
        int num = allAlivePkm.Count;
		if(num>0)
		{
	        return allAlivePkm[UnityEngine.Random.Range(0, num)];
		}
		return null;
    }

    /// <summary>
    /// 获取在背包或者不在的死亡或者存活精灵
    /// </summary>
    /// <param name="inBag">是否在背包中</param>
    /// <param name="deaded">是否已死亡</param>
    /// <returns>多个精灵</returns>
    public static List<BattlePkm> GetAllPkms(bool inBag, bool deaded)
    {
        // Filters the whole registry on both flags, for either side.
        List<BattlePkm> allPkms = new List<BattlePkm>();
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.inBag == inBag && pkm.deaded == deaded)
                allPkms.Add(pkm);
        }
        return allPkms;
    }

    /// <summary>
    /// 获取全部的精灵
    /// </summary>
    /// <param name="teamLeft">是否为基地</param>
    /// <param name="inBag">是否在背包中</param>
    /// <param name="deaded">死or活</param>
    /// <returns></returns>
    public static List<BattlePkm> GetAllPkms(bool teamLeft, bool inBag, bool deaded)
    {
        // Same filter as above, limited to one side.
        List<BattlePkm> _allPkms = new List<BattlePkm>();
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.teamLeft == teamLeft && pkm.inBag == inBag && pkm.deaded == deaded)
                _allPkms.Add(pkm);
        }
        return _allPkms;
    }
    /// <summary>
    /// 获取战场上基地或者对手的精灵，包括死亡和背包中的 （目前有精灵病变类型时使用，25237:0051030 【精灵病变】精灵效果--变化攻防(道系精灵凯西)）
    /// </summary>
    /// <param name="teamLeft"></param>
    /// <returns></returns>
    public static List<BattlePkm> GetAllPkms(bool teamLeft)
    {
        // No state filter: dead creatures and those in the bag are included.
        List<BattlePkm> _allPkms = new List<BattlePkm>();
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.teamLeft == teamLeft)
                _allPkms.Add(pkm);
        }
        return _allPkms;
    }

    /// <summary>
    /// 获取特定条件下的精灵个数
    /// </summary>
    /// <param name="teamLeft">队伍</param>
    /// <param name="inBag">是否已经结束展示返回到背包</param>
    /// <param name="deaded">是否已经死亡了</param>
    /// <returns>个数</returns>
    public static int GetPkmSize(bool teamLeft, bool inBag = false, bool deaded = false)
    {
        // Counts with the same filter as GetAllPkms(teamLeft, inBag, deaded); by default it counts
        // alive creatures on the field.
        int num = 0;
        for (int i = 0, count = BattlePkm.allPkms.Count; i < count; i++)
        {
            BattlePkm pkm = BattlePkm.allPkms[i];
            if (pkm.teamLeft == teamLeft && pkm.inBag == inBag && pkm.deaded == deaded)
                num++;
        }
        return num;
    }

    /// <summary>
    /// 平分现有的所有精灵的HP
    /// </summary>
    /// <param name="pokemons">玩家添加入场的精灵</param>
    /// <returns>取整后的平均生命值</returns>
    public static int AverageHealth(List<BattlePkm> pokemons)
    {
        // Removes creatures in the bag from the caller's list itself, walking backwards so
        // RemoveAt does not skip entries. It then gives each remaining creature the integer mean
        // of their HP: 100, 50 and 31 sum to 181, and 181 / 3 = 60.
        int health = 0;
        int num = pokemons.Count;
        for (int i = num - 1; i >= 0; i--)
        {
            BattlePkm pkm = pokemons[i];
            if (pkm.inBag)
            {
                pokemons.RemoveAt(i);
            }
            else
            {
                health += pkm.health;
            }
        }
        num = pokemons.Count;
        health /= num;
        // A mean of 0 is raised to 1, so sharing HP never knocks anything out.
        if (health <= 0) health = 1;
        for (int i = 0; i < num; i++)
        {
            var p = pokemons[i];
            // A creature whose maxHealth is below the mean is capped at its maxHealth; the
            // returned value is still the uncapped mean.
            p.health = health <= p.maxHealth ? (HideValue)health : p.maxHealth;
            // Only the last creature raises playingHPBarAnim and clears it in its callback, so
            // waiters track one bar instead of all of them.
            if (i != num - 1)
            {
                p.controller.Refresh(p.GetUIPkmNotInBag());
            }
            else
            {
                p.playingHPBarAnim = true;
                p.controller.Refresh(p.GetUIPkmNotInBag(), delegate ()
                {
                    p.playingHPBarAnim = false;
                });
            }
        }
        return health;
    }

    /// <summary>
    /// 获取基地和对手的所有精灵
    /// </summary>
    /// <returns>所有精灵</returns>
    public static List<BattlePkm> GetAllPkms()
    {
        // Returns a new list, so callers can add or remove entries without changing the registry.
        List<BattlePkm> _allPkms = new List<BattlePkm>();
        _allPkms.AddRange(allPkms);
        return _allPkms;
    }

    /// <summary>
    /// 把战斗精灵加入战斗精灵列表
    /// </summary>
    /// <param name="pkm">战斗精灵对象</param>
    public static void Add(BattlePkm pkm)
    {
        // Contains keeps each object registered only once, even if Add is called again after a
        // factory already added it.
        if (!BattlePkm.allPkms.Contains(pkm))
        {
            BattlePkm.allPkms.Add(pkm);
        }
    }

    /// <summary>
    /// 清除所有战斗精灵信息
    /// </summary>
    public static void Clear()
    {
        // Removes the references only; it does not call Release on the creatures.
        BattlePkm.allPkms.Clear();
    }

    /// <summary>
    /// 根据精灵数据信息生成战斗精灵对象信息
    /// </summary>
    /// <param name="data">精灵数据</param>
    /// <param name="left">是否为基地方</param>
    /// <returns>精灵</returns>
    public static BattlePkm GeneratePokemon(PokemonData data, bool left)
    {
        // Builds a player-side creature from saved data. Level, HP, abnormal state, sleep counter,
        // item and skills come from the data; type, icon, name and rarity come from the database.
        PokemonDataInDB pokemonInDB = PokemonMgr.Instance.GetPokemonDataInDB(data.hashId);
        BattlePkm pkm = new BattlePkm();
        
        // [start]
        pkm.hashId = data.hashId;
        // [level]
        pkm.level = (int)data.lv;
        // [battleAttribute]
        pkm.attribute = pokemonInDB.battleAttribute;
        // [battleSpecialAttribute]
        pkm.attribute2 = data.battleAttribute2;
        // [exp]
        pkm.exp = (int)(pokemonInDB.expParam * data.lv);
        // [abnormal]
        pkm.abnormal = data.abnormal;
        // [health]
        pkm.health = data.hp;
        // [icon]
        pkm.icon = pokemonInDB.icon;
        // [image]
        pkm.image = left ? pokemonInDB.imageBack : pokemonInDB.image;
        // [pkmName]
        pkm.pkmName = pokemonInDB.GetName();
        // [sleepCounter]
        pkm.sleepCounter = data.sleepCounter;
        // [itemEquipedId]
        pkm.itemEquipedId = data.itemId;
        // [skills]
        pkm.skills = data.CloneSkillEquiped();
        // [ability]
        pkm.ability = data.GetAbility();
        // [maxHealth]
        pkm.maxHealth = pkm.ability.health;
		//still need struggling ability 
		pkm.struggling = pokemonInDB.strugglingAbilityGetWhenDead.Clone();
        // [teamLeft]
        pkm.teamLeft = left;
        // [rare]
        pkm.rare = pokemonInDB.rare;

        // A creature saved with zero HP is created unable to act or use skills, but it is still
        // registered.
        if (pkm.health <= 0)
        {
            pkm.actionAble = false;
            pkm.skillAble = false;
        }

        BattlePkm.Add(pkm);

        return pkm;
    }

    /// <summary>
    /// Replaces the level and the per-stat factors that the getters multiply by, then scales exp by
    /// data.exp and maxHealth by data.hp, and refills health. maxHealth is multiplied from its
    /// current value: 200 × 1.5 gives 300.
    /// </summary>
    public void ApplyTSBattleScale(TimeSpaceBattleData data)  // [time＆space]
    {
        level = data.lv;

        hpS = data.hp;
        atkS = data.atk;
        defS = data.def;
        satkS = data.satk;
        sdefS = data.sdef;
        speS = data.spe;

        // If no database entry is found, exp keeps the value set by the factory.
        PokemonDataInDB pokemonInDB = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
        if (pokemonInDB != null)
            exp = Mathf.RoundToInt(pokemonInDB.expParam * level * data.exp);

        maxHealth = Mathf.RoundToInt(maxHealth * hpS);
        health = maxHealth;
    }

    /// <summary>
    /// Multiplies the current maxHealth by the boss factor or the ordinary factor, then refills
    /// health to the new maximum.
    /// </summary>
    public void ApplyCopyBossBattleScale(CopyBossData data, bool isBoss)//[copyboss]
    {
        if (isBoss)
            maxHealth = Mathf.RoundToInt(maxHealth * data.bossHp);
        else
            maxHealth = Mathf.RoundToInt(maxHealth * data.pkmHp);

        health = maxHealth;
    }

    /// <summary>
    /// Produces one creature per entry, in input order, and each one is registered as it is built.
    /// </summary>
    public static List<BattlePkm> GeneratePokemons(List<PokemonData> dataList, bool left)
    {
        List<BattlePkm> pkms = new List<BattlePkm>();
        for (int i = 0, count = dataList.Count; i < count; i++)
        {
            pkms.Add(GeneratePokemon(dataList[i], left));
        }
        return pkms;
    }

    /// <summary>
    /// Produces one creature per AI id, in order, through GeneratePokemonChoasBattlePokemon.
    /// </summary>
    public static List<BattlePkm> GeneratePokemonChoasBattle(List<int> aiIds, bool left)
        {
            List<BattlePkm> pkms = new List<BattlePkm>();
            for (int i = 0, count = aiIds.Count; i < count; i++)
            {
                pkms.Add(GeneratePokemonChoasBattlePokemon(aiIds[i], left));
            }
            return pkms;
        }

    // 二套阵容的循环赛使用
    public static BattlePkm GeneratePokemonChoasBattlePokemon(int aiId, bool left)
    {
        // Reads the settings first and then the database entry named by them; the hashId comes
        // from the settings.
        PokemonMgr pMgr = PokemonMgr.Instance;
        PokemonChoasBattleSelf pkmSettings = pMgr.GetPokemonChoasBattleSelfSettings(aiId);
        PokemonDataInDB pkmDataInDB = pMgr.GetPokemonDataInDB(pkmSettings.pokemonId);
        // 创建出一个全新的战斗精灵
        BattlePkm pkm = new BattlePkm();
        // 1. 设置精灵的战斗信息
        // [start]
        pkm.hashId = pkmSettings.hashId;
        // [level]
        pkm.level = pkmSettings.GetPokemonLv();
        // [battleAttribute]
        pkm.attribute = pkmDataInDB.battleAttribute;
        // [battleSpecialAttribute]
        pkm.attribute2 = pkmDataInDB.battleAttribute2;
        // [exp]
        pkm.exp = pkmDataInDB.expParam * pkm.level;
        // [abnormal]
        pkm.abnormal = AbnormalState.None;
        // [ability]
        pkm.ability = pkmDataInDB.GetAIAbility(pkm.level);
        // [health]
        pkm.health = pkm.ability.health;
        // [icon]
        pkm.icon = pkmDataInDB.icon;
        // [image]
        pkm.image = left ? pkmDataInDB.imageBack : pkmDataInDB.image;
        // [pkmName]
        pkm.pkmName = pkmDataInDB.GetName();
        // [skills]
        pkm.skills = pkmSettings.GetSkillEquiped();
        // [maxHealth]
        pkm.maxHealth = pkm.ability.health;
		//need struggling ability	
		pkm.struggling = pkmDataInDB.strugglingAbilityGetWhenDead.Clone();
        // [teamLeft]
        pkm.teamLeft = left;
        // [rare]
        pkm.rare = pkmDataInDB.rare;

        // 添加这个精灵
        if (pkm.health <= 0)
        {
            // Starts at full ability HP with no abnormal state; the zero-HP guard only matters if
            // the configured ability has zero health.
            pkm.actionAble = false;
            pkm.skillAble = false;
        }

        BattlePkm.Add(pkm);

        return pkm;
    }

    /// <summary>
    /// Applies the same scale and name to every entry in the list.
    /// </summary>
    public static List<BattlePkm> GenerateCelestialMonsterPokemon(List<PokemonData> dataList, bool left, float scale, string name)
    {
        List<BattlePkm> pkms = new List<BattlePkm>();
        for (int i = 0, count = dataList.Count; i < count; i++)
        {
            pkms.Add(GenerateCelestialMonsterPokemon(dataList[i], left, scale,name));
        }
        return pkms;
    }

    /// <summary>
    /// Like GeneratePokemon, but every ability stat and the saved HP are multiplied by scale, and
    /// maxHealth comes from the scaled ability.
    /// </summary>
    public static BattlePkm GenerateCelestialMonsterPokemon(PokemonData data, bool left, float scale, string name)
    {
        PokemonDataInDB pokemonInDB = PokemonMgr.Instance.GetPokemonDataInDB(data.hashId);
        BattlePkm pkm = new BattlePkm();
        // [start]
        pkm.hashId = data.hashId;
        // [level]
        pkm.level = (int)data.lv;
        // [battleAttribute]
        pkm.attribute = pokemonInDB.battleAttribute;
        // [battleSpecialAttribute]
        pkm.attribute2 = data.battleAttribute2;
        // [exp]
        pkm.exp = (int)(pokemonInDB.expParam * data.lv);
        // [abnormal]
        pkm.abnormal = data.abnormal;
        // [health]
        pkm.health = data.hp; 
        // [icon]
        pkm.icon = pokemonInDB.icon;
        // [image]
        pkm.image = left ? pokemonInDB.imageBack : pokemonInDB.image;
        // [pkmName]
        pkm.pkmName = pokemonInDB.GetName();
        // [sleepCounter]
        pkm.sleepCounter = data.sleepCounter;
        // [itemEquipedId]
        pkm.itemEquipedId = data.itemId;
        // [skills]
        pkm.skills = data.CloneSkillEquiped();
        // [ability]
        pkm.ability = data.GetAbility();
        // =============================================================================
        pkm.ability = pkm.ability.Scale(scale);
        // The saved current HP is scaled on its own, so a half-HP creature stays about half HP: 80
        // with a scale of 2 gives 160.
        pkm.health = Mathf.RoundToInt(pkm.health * scale);
        // =============================================================================
        pkm.maxHealth = pkm.ability.health;
		//need struggling ability
		pkm.struggling = pokemonInDB.strugglingAbilityGetWhenDead.Clone();
        // [teamLeft]
        pkm.teamLeft = left;
        // [rare]
        pkm.rare = pokemonInDB.rare;

        // Both name checks compare exact strings and run after maxHealth was taken, so they only
        // lower the two defence stats; 200 × 0.3 gives 60.
        if (name == "Thunder")
        {
            pkm.ability.defence = Mathf.RoundToInt(pkm.ability.defence * 0.3f);
            pkm.ability.specificDefence = Mathf.RoundToInt(pkm.ability.specificDefence * 0.3f);
        }
        // Here both defences are halved, for example 200 becomes 100.
        if (name == "Wrestle")
        {
            pkm.ability.defence = Mathf.RoundToInt(pkm.ability.defence * 0.5f);
            pkm.ability.specificDefence = Mathf.RoundToInt(pkm.ability.specificDefence * 0.5f);
        }
        // 添加这个精灵
        if (pkm.health <= 0)
        {
            pkm.actionAble = false;
            pkm.skillAble = false;
        }

        BattlePkm.Add(pkm);

        return pkm;
    }

    /// <summary>
    /// 生成AI精灵队列
    /// </summary>
    /// <param name="aiIds">精灵的设定AIID索引</param>
    /// <param name="left">是否为基地方</param>
    /// <returns></returns>
    public static List<BattlePkm> GenerateAIPokemons(List<int> aiIds, bool left)
    {
        // One AI creature per id, in order; each is registered by GenerateAIPokemon.
        List<BattlePkm> pkms = new List<BattlePkm>();
        for (int i = 0, count = aiIds.Count; i < count; i++)
        {
            pkms.Add(GenerateAIPokemon(aiIds[i], left));
        }
        return pkms;
    }

    /// <summary>
    /// Builds AI creatures and then multiplies their ability stats and exp by the FightClubData
    /// entry at index fdataNum, rounding down: attack 101 × 1.2 = 121.2 gives 121.
    /// </summary>
    public static List<BattlePkm> GenerateAIPokemons2(List<int> aiIds, bool left, int fdataNum)    //[格斗俱乐部]
    {
        List<BattlePkm> pkms = new List<BattlePkm>();
        // Clone returns a list from FightClubDataMgr; every creature here reads the same fdataNum
        // entry.
        List<FightClubData> fdata = MonoSingleton<FightClubDataMgr>.Instance.Clone();

        for (int i = 0, count = aiIds.Count; i < count; i++)
        {
            BattlePkm pkm = GenerateAIPokemon(aiIds[i], left);
            pkm.ability.health = Mathf.FloorToInt(pkm.ability.health * fdata[fdataNum].lifeUp);
            pkm.ability.attack = Mathf.FloorToInt(pkm.ability.attack * fdata[fdataNum].AtkUp);
            pkm.ability.specificAttack = Mathf.FloorToInt(pkm.ability.specificAttack * fdata[fdataNum].SAtkUp);
            pkm.ability.defence = Mathf.FloorToInt(pkm.ability.defence * fdata[fdataNum].defUp);
            pkm.ability.specificDefence = Mathf.FloorToInt(pkm.ability.specificDefence * fdata[fdataNum].SdefUp);
            pkm.ability.speed = Mathf.FloorToInt(pkm.ability.speed * fdata[fdataNum].SpeUp);
            pkm.exp = Mathf.FloorToInt(pkm.exp * fdata[fdataNum].ExpUp);
            // Copied as plain integers; this class does not read them anywhere else.
            pkm.immuneATk = fdata[fdataNum].immuneAtk;
            pkm.immuneSatk = fdata[fdataNum].immuneSatk;
            // A flag of 1 gives a new immunity list with the seven listed states; any other value
            // leaves immuneAbnormal as it was.
            if (fdata[fdataNum].immuneAbnormal == 1)
            {
                List<AbnormalState> list = new List<AbnormalState>()   //获得完全免疫
                {
                    AbnormalState.Afraid,
                    AbnormalState.Burn,
                    AbnormalState.Chaos,
                    AbnormalState.Frozen,
                    AbnormalState.Palsy,
                    AbnormalState.Poisoning,
                    AbnormalState.Sleep
                };
                // A separate list is created per creature, so later changes to one creature's
                // immunities do not affect the others.
                pkm.immuneAbnormal = new List<AbnormalState>(list);
            }
            pkms.Add(pkm);
        }
        return pkms;
    }

    /// <summary>
    /// 生成数组AI精灵
    /// </summary>
    /// <param name="aiIds">对象ID</param>
    /// <param name="left">是否为基地阵营</param>
    /// <returns>返回多个AI精灵</returns>
    public static List<BattlePkm> GenerateCelestialMonsterAIPokemons(List<int> aiIds, bool left)
    { 
        // One celestial AI creature per id, in order.
        List<BattlePkm> pkms = new List<BattlePkm>();
        for (int i = 0, count = aiIds.Count; i < count; i++)
        {
            pkms.Add(GenerateCelestialMonsterAIPokemon(aiIds[i], left));
        }
        return pkms;
    }

    /// <summary>
    /// 生成配置精灵对象
    /// </summary>
    /// <param name="aiId">处于的配置ID</param>
    /// <param name="left">所属于方</param>
    /// <returns>精灵</returns>
    public static BattlePkm GenerateAIPokemon(int aiId, bool left)
    {
        // Builds a creature from AI settings: level and skills come from the settings, and stats
        // come from GetAIAbility at that level, so HP starts full.
        PokemonMgr pokemonMgr = PokemonMgr.Instance;
        PokemonAISettings pkmSettings = pokemonMgr.GetPokemonAISettings(aiId);
        PokemonDataInDB pkmDataInDB = pokemonMgr.GetPokemonDataInDB(pkmSettings.pokemonId);
        // 创建出一个全新的战斗精灵
        BattlePkm pkm = new BattlePkm();
        // 0. 设置AI精灵的配置索引ID
        pkm.pmAiSettingID = aiId;
        // 1. 设置精灵的战斗信息
        // [start]
        pkm.hashId = pkmDataInDB.hashId;
        // [level]
        pkm.level = pkmSettings.GetPokemonLv();
        // [battleAttribute]
        pkm.attribute = pkmDataInDB.battleAttribute;
		//use the attribute2 from the config files first, if not exist, use the datadb defaultValue
		// =============================================================================
        // [battleSpecialAttribute]
        if (pkmSettings.attribute2 > 0 && pkmSettings.attribute2 < 11)
            pkm.attribute2 = pkmSettings.attribute2;
        else
            pkm.attribute2 = pkmDataInDB.battleAttribute2;
        // =============================================================================
        // [exp]
        pkm.exp = pkmDataInDB.expParam * pkm.level;
        // [abnormal]
        pkm.abnormal = AbnormalState.None;
        // [ability]
        pkm.ability = pkmDataInDB.GetAIAbility(pkm.level);
        // [health]
        pkm.maxHealth = pkm.ability.health;
        // [current hp]
        pkm.health = pkm.ability.health;
        // [icon]
        pkm.icon = pkmDataInDB.icon;
        // [image]
        pkm.image = left ? pkmDataInDB.imageBack : pkmDataInDB.image;
        // [pkmName]
        pkm.pkmName = pkmDataInDB.GetName();
        // [itemEquipedId]
        pkm.itemEquipedId = -1;    // AI精灵强制不携带任何物品
        // [recoverPP]
        pkm.recoverPP = pkmSettings.recoverPP;
        // [skills]
        pkm.skills = pkmSettings.GetSkillEquiped();
        // [skillOrder]
        pkm.skillOrder = pkmSettings.GetSkillOrder();
        // [lastSkillIndex]
        pkm.lastSkillIndex = -1; // 重置 lastSkillIndex
        // [teamLeft]
		//need struggling ability
		pkm.struggling = pkmDataInDB.strugglingAbilityGetWhenDead.Clone();
        // The side is set after the struggling clone, and both happen before registration.
        pkm.teamLeft = left;
        // [rare]
        pkm.rare = pkmDataInDB.rare;
        // 合法性检查
        int skillOrderCount = pkm.skillOrder.Count;
        // An empty skillOrder only produces a warning; the creature is still built and registered.
        if (skillOrderCount == 0)
        {
            Debug.LogWarning(string.Format("[Info] 精灵{0}的AIMode被设为自动", pkm.pkmName));
        }
        // 添加这个精灵

        BattlePkm.Add(pkm);

        return pkm;
    }

    /// <summary>
    /// Builds an AI boss creature. Its health is fixed by hashId, and its attack, special attack
    /// and both defences are raised by 30%.
    /// </summary>
    public static BattlePkm GenerateCelestialMonsterAIPokemon(int aiId, bool left)
    {
        PokemonMgr pokemonMgr = PokemonMgr.Instance;
        PokemonAISettings pkmSettings = pokemonMgr.GetPokemonAISettings(aiId);
        PokemonDataInDB pkmDataInDB = pokemonMgr.GetPokemonDataInDB(pkmSettings.pokemonId);
        // 创建出一个全新的战斗精灵
        BattlePkm pkm = new BattlePkm();
        // 1. 设置精灵的战斗信息
        // [start]
        pkm.hashId = pkmDataInDB.hashId;
        // [3.5.3]
        pkm.pmAiSettingID = aiId;
        // [level]
        pkm.level = pkmSettings.GetPokemonLv();
        // [battleAttribute]
        pkm.attribute = pkmDataInDB.battleAttribute;
        // [battleSpecialAttribute]
        pkm.attribute2 = pkmDataInDB.battleAttribute2;
        // [exp]
        pkm.exp = pkmDataInDB.expParam * pkm.level;
        // [abnormal]
        pkm.abnormal = AbnormalState.None;
        // [ability]
        pkm.ability = pkmDataInDB.GetAIAbility(pkm.level);
        
        // Each CeleMonCahllange id sets maxHealth and health to a fixed value, and some ids also
        // raise speed; ids that match no branch get no HP assignment here.
        int id = pkm.hashId;
        // Speed × 1.1 is rounded, so a speed of 95 gives 104.5, which rounds to 104.
        if (id == CeleMonCahllange.WoodId)
        {
            pkm.maxHealth = 2500;
            pkm.health = 2500;            
            pkm.ability.speed = Mathf.RoundToInt(pkm.ability.speed * 1.1f);
        }
        else if (id == CeleMonCahllange.WaterId)
        {
            // The water boss's HP depends on the saved count of successful challenges: 1 gives
            // 999, 2 gives 2000, 3 or more gives 3000 plus 5% speed; a count of 0 sets no HP here.
            int challengeCount = DataManager.I.currData.successChallangeWaterCelestialMonsterCount;
            if (challengeCount == 1)
            {
                pkm.maxHealth = 999;
                pkm.health = 999;
            }
            else if ( challengeCount == 2)
            {
                pkm.maxHealth = 2000;
                pkm.health = 2000;
            }
            else if (challengeCount >= 3)
            {
                pkm.maxHealth = 3000;
                pkm.health = 3000;
                pkm.ability.speed = Mathf.RoundToInt(pkm.ability.speed * 1.05f);
            }
        }
        else if (id == CeleMonCahllange.WindId)
        {
            // Speed × 1.2 is rounded, so 90 gives 108.
            pkm.maxHealth = 3000;
            pkm.health = 3000;                        
            pkm.ability.speed = Mathf.RoundToInt(pkm.ability.speed * 1.2f);
        }
        else if (id == CeleMonCahllange.FireId)
        {
            pkm.maxHealth = 3500;
            pkm.health = 3500;
        }
        else if (id == CeleMonCahllange.MachineId)
        {
            pkm.maxHealth = 3000;
            pkm.health = 3000;
        }
        else if (id == CeleMonCahllange.ThunderId)
        {
            pkm.maxHealth = 3000;
            pkm.health = 3000;
        }
        else if (id == CeleMonCahllange.SoilId)
        {
            pkm.maxHealth = 3000;
            pkm.health = 3000;
        }
        else if (id == CeleMonCahllange.WrestleId)
        {
            pkm.maxHealth = 3000;
            pkm.health = 3000;
        }
        else if (id == CeleMonCahllange.TimeSpaceId)
        {
            pkm.maxHealth = 3500;
            pkm.health = 3500;
        }
        // These four multipliers apply to every id, including ids that matched no branch above;
        // 100 becomes 130.
        pkm.ability.attack = Mathf.RoundToInt(pkm.ability.attack * 1.3f);
        pkm.ability.specificAttack = Mathf.RoundToInt(pkm.ability.specificAttack * 1.3f);
        pkm.ability.defence = Mathf.RoundToInt(pkm.ability.defence * 1.3f);
        pkm.ability.specificDefence = Mathf.RoundToInt(pkm.ability.specificDefence * 1.3f);
        // [icon]
        pkm.icon = pkmDataInDB.icon;
        // [image]
        pkm.image = left ? pkmDataInDB.imageBack : pkmDataInDB.image;
        // [pkmName]
        pkm.pkmName = pkmDataInDB.GetName();
        // [itemEquipedId]
        pkm.itemEquipedId = -1;    // AI精灵强制不携带任何物品

            // =============================================================================
        // [recoverPP]
        pkm.recoverPP = pkmSettings.recoverPP;
        // [skills]
        {
            // The configured skills are loaded first so the extra entry below is appended after
            // them.
            pkm.skills = pkmSettings.GetSkillEquiped();
            // Appends an extra SkillData with hashId 1160 and 99 uses after the configured skills.
            pkm.skills.Add(new SkillData { hashId = 1160, times = 99 });
        }
            
            // =============================================================================
                
            // [skillOrder]
        pkm.skillOrder = pkmSettings.GetSkillOrder();
        // [lastSkillIndex]
        pkm.lastSkillIndex = -1; // 重置 lastSkillIndex
        // [teamLeft]
		//need struggling ability
		pkm.struggling = pkmDataInDB.strugglingAbilityGetWhenDead.Clone();
        // The side is set after the struggling clone; registration follows.
        pkm.teamLeft = left;
        // [rare]
        pkm.rare = pkmDataInDB.rare;

        // 添加这个精灵
        BattlePkm.Add(pkm);
        return pkm;
    }

    /// <summary>
    /// 计算此精灵逃跑的概率
    /// </summary>
    /// <returns>判断</returns>
    public bool CaculateEscapeResult()
    {
        // Escape chance = clamp(0.2 + 0.01 × (sum of the opponents' on-field speeds − own speed) /
        // 20, 0.05, 1). For example, opponents totalling 300 against own speed 100 give 0.2 + 0.1
        // = 0.3, and 100 against 500 gives 0, which is clamped to 0.05.
        List<BattlePkm> opponent = GetAllPkms(!teamLeft, false, false);
        int sumSpeed = 0;
        for (int i = 0, count = opponent.Count; i < count; i++)
        {
            sumSpeed += opponent[i].speed;
        }
        // Random.value can be exactly 1, and the <= comparison makes a probability of 1 always
        // succeed.
        return UnityEngine.Random.value <= Mathf.Clamp(0.2f + 0.01f * (sumSpeed - speed) / 20, 0.05f, 1f);
    }

    /// <summary>
    /// 用护盾抵消伤害
    /// </summary>
    /// <param name="damge">伤害值</param>
    /// <returns>护盾抵消后剩余的伤害</returns>
    private int HPShield(int damge)
    {
        // The shield absorbs first and the remainder is returned. Shield 30 against 50 damage
        // returns 20 and empties the shield; shield 30 against 10 returns 0 and leaves 20.
        int num = hpShield - damge;
        if (hpShield > 0)
        {
            // The log shows the shield value before this hit is subtracted.
            BattleMsg.Log(string.Format(Localization.Get("k900019"), hpShield));
        }
        if (num < 0)
        {
            damge -= hpShield;
            hpShield = 0;
            return damge;
        }
        else
        {
            hpShield = num;
            return 0;
        }
    }

    /// <summary>
    /// 同步下战斗精灵自定义的index变量
    /// </summary>
    /// <param name="sceneIndex">当前场地上的位置</param>
    public void SetUpSceneIndex(int sceneIndex)
    {
        // The value is stored as given; ApplyDead resets it to -1 when the creature leaves the
        // field.
        this.sceneIndex = sceneIndex;
    }

    /// <summary>
    /// 设置玩家ID号
    /// </summary>
    /// <param name="playerId">玩家ID</param>
    public void SetUpPlayerId(int playerId)
    {
        // The player property uses this id to look up the owning player.
        this.playerId = playerId;
    }

    /// <summary>
    /// 是否还有剩余的pp次数
    /// </summary>
    /// <returns>pp状态</returns>
    public bool HasPP()
    {
        // Returns true if any skill has at least one use left; a null skills list counts as no PP.
        if (this.skills == null)
        {
            return false;
        }
        for (int i = 0, count = this.skills.Count; i < count; i++)
        {
            if (this.skills[i].times > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 重写 BattlePkmBase 基类函数释放
    /// </summary>
    public override void Release()
    {
        // Clears and releases this class's own lists before the base class releases the rest.
        if (immuneAbnormal != null)
        {
            immuneAbnormal.Clear();
            immuneAbnormal = null;
        }
        if (skillOrder != null)
        {
            skillOrder.Clear();
            skillOrder = null;
        }
        base.Release();
    }

    /// <summary>
    /// 获取左右队列的target
    /// </summary>
    /// <returns>数据</returns>
    public LeftPairTarget GetLeftPairTarget()
    {
        // Packs side, bag index and playerId, which are the same three keys GetPkmInTeam(playerId,
        // teamLeft, inBagIndex) searches on.
        LeftPairTarget pair = new LeftPairTarget();
        pair.left = teamLeft;
        pair.target = inBagIndex;
        pair.SetPlayerId(playerId);
        return pair;
    }

    /// <summary>
    /// A null skills list, or an empty one, counts as full.
    /// </summary>
    public bool CheckAllPPIsFull()
    {
        if (skills != null)
        {
            for (int i = 0, count = skills.Count; i < count; i++)
            {
                if (!skills[i].IsMaxTimes()) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A per-battle override in changgeSkillAttr takes priority over the skill's attribute from
    /// SkillDataMgr.
    /// </summary>
    public int GetBattleSkillAttr(int skillID)
    {//获取临时战斗技能属性
        if (changgeSkillAttr.ContainsKey(skillID))
        {
            return (int)changgeSkillAttr[skillID];
        }
        else
        {
            return SkillDataMgr.Instance.GetData(skillID).attribute;
        }
    }

    /// <summary>
    /// Only the first skill with the matching id is ticked, and uses never go below 0.
    /// </summary>
    public void SkillTimesTick(int skillId)
    {
        for (int j = 0, count = skills.Count; j < count; j++)
        {
            var s = skills[j];
            if (s.hashId == skillId)
            {
                if (s.times > 0) s.times--;
                break;
            }
        }
    }

    //消耗睡眠(SLEEP)
    public void SleepCounterTick() {
        // Decrements without a lower bound, so callers decide when the counter has run out.
        sleepCounter--;
    }

    /// <summary>
    /// 获取战斗精灵的技能
    /// </summary>
    /// <param name="skillId">技能不同的ID</param>
    /// <param name="sk">技能结果对象</param>
    /// <returns>是否找到该技能</returns>
    public bool GetSkill(int skillId, out SkillData sk)
    {
        // sk is null whenever the method returns false.
        sk = null;
        if (this.skills != null)
        {
            for (int i = 0, count = this.skills.Count; i < count; i++)
            {
                SkillData skill = this.skills[i];
                if (skill.hashId == skillId)
                {
                    sk = skill;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 初始化精灵对象信息
    /// </summary>
    /// <param name="indexInBag">精灵序号(背包中)</param>
    public void Init(int indexInBag)
    {
        // The creature starts in the bag with every ability enabled and an empty immunity list,
        // which CanToAbnormalState needs before it can run.
        this.inBagIndex = indexInBag;// 设置背包序号
        // 初始化战斗属性
        this.inBag = true;                                  // [in bag]
        this.actionAble = true;                             // [action able]
        this.skillAble = true;                              // [skill able]
        this.switchAble = true;                             // [switch able]
        this.immuneAbnormal = new List<AbnormalState>();    // [immune abnormal]
    }

    /// <summary>
    /// Same setup as Init, except the immunity list holds all seven listed states.
    /// </summary>
    public void InitCelestialMonster(int indexInBag)
    {
        this.inBagIndex = indexInBag;// 设置背包序号
        // 初始化战斗属性
        this.inBag = true;                                  // [in bag]
        this.actionAble = true;                             // [action able]
        this.skillAble = true;                              // [skill able]
        this.switchAble = true;                             // [switch able]
        // =============================================================================
        List<AbnormalState> states = new List<AbnormalState>()   //获得完全免疫
        {
            AbnormalState.Afraid,
            AbnormalState.Burn,
            AbnormalState.Chaos,
            AbnormalState.Frozen,
            AbnormalState.Palsy,
            AbnormalState.Poisoning,
            AbnormalState.Sleep
        };
        this.immuneAbnormal = new List<AbnormalState>(states);    // [immune abnormal]
        // =============================================================================
    }

    /// <summary>
    /// Replaces the immunity list with a copy of the argument, so later changes to the caller's
    /// list have no effect; with the flag set, it also re-enables switching.
    /// </summary>
    public void ImmuneSetCharacteristic(List<AbnormalState> characteristicList, bool ImmunSwitchAble = false) //强制免疫束缚
    {
        if (ImmunSwitchAble) switchAble = true;
        immuneAbnormal = new List<AbnormalState>();
        immuneAbnormal.AddRange(characteristicList);
    }

    /// <summary>
    /// 获取是否拥有免疫该异常状态
    /// </summary>
    /// <param name="abs">异常状态</param>
    /// <returns>判断结果</returns>
    public bool IsImmuneCharacteristic(AbnormalState abs, bool isSwitchAble = false)//判断免疫状态
    {
        // Aimless with isSwitchAble counts as immune even when it is not in the list.
        if (isSwitchAble && abs == AbnormalState.Aimless)
        {
            BattleMsg.Log(teamLeft, string.Format("{0}免疫了束縛", pkmName));
            return true;
        }
        // Returns on the first match and logs once per call.
        for (int i = 0, count = immuneAbnormal.Count; i < count; i++)
        {
            if (immuneAbnormal[i] == abs)
            {
                BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5089"), pkmName));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks run in order: the field rule from Buff_BattleGroundMgr, the same state already set,
    /// the immunity list, then the type rules; each rejection except the repeat logs its reason.
    /// </summary>
    public bool CanToAbnormalState(AbnormalState abn)
    {
        // A non-zero result is used as a skill id, and that skill's name goes into the message.
        int errorBitID = Buff_BattleGroundMgr.Instance.CanSetAbnormalState(abn);
        if (errorBitID != 0) {
            string badName = SkillDataMgr.Instance.GetData(errorBitID).GetName();
            BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5088"), badName));
            return false;
        }
        // Aimless is the only state that may be applied again while already set.
        if (abnormal == abn && abn != AbnormalState.Aimless)
        {
            return false;
        }
        for (int i = 0, count = immuneAbnormal.Count; i < count; i++)
        {
            if (immuneAbnormal[i] == abn)
            {
                BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5089"), pkmName));
                return false;
            }
        }
        switch (abn)
        {
            case AbnormalState.Poisoning:
                if (attribute == (int)BattleAttribute.MACROMOLECULE)
                {
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5090"), pkmName));
                    return false;
                }
                break;
            case AbnormalState.Burn:
                if (attribute == (int)BattleAttribute.FIRE)
                {
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5091"), pkmName));
                    return false;
                }
                break;
            case AbnormalState.Frozen:
                if (attribute == (int)BattleAttribute.WATER)
                {
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5092"), pkmName));
                    return false;
                }
                break;
            // All is rejected with a warning; SetAbnormalState also ignores it.
            case AbnormalState.All:
                Debug.LogWarning("[Error] 不要设置成All");
                return false;
        }
        return true;
    }

    /// <summary>
    /// Sets the abnormal state without the checks in CanToAbnormalState; those are expected to run
    /// first.
    /// </summary>
    public void SetAbnormalState(AbnormalState state)
    {
        if (abnormal == state)
        {
            return;
        }
        if (state == AbnormalState.All)
        {
            return;
        }
        // When Aimless replaces an existing state, a message is logged naming the state that ends;
        // Afraid ends without a message.
        if (state == AbnormalState.Aimless)
        {
            switch (abnormal)
            {
                case AbnormalState.Afraid:
                    break;
                case AbnormalState.Burn:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5093"), pkmName));
                    break;
                case AbnormalState.Chaos:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5094"), pkmName));
                    break;
                case AbnormalState.Frozen:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5095"), pkmName));
                    break;
                case AbnormalState.Palsy:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5096"), pkmName));
                    break;
                case AbnormalState.Poisoning:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5097"), pkmName));
                    break;
                case AbnormalState.Sleep:
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5098"), pkmName));
                    break;
            }
        }
        abnormal = state;
        // Sleep lasts 2 turns when this creature made the last skill action, otherwise 2 or 3
        // turns, because the int Random.Range excludes 4.
        if (abnormal == AbnormalState.Sleep)
        {
            BattlePkm lastActionUser = MonoSingleton<BattleMgr>.Instance.GetLastSkillActioner();
            if(lastActionUser != null && lastActionUser == this)
            {
                sleepCounter = 2;
            }
            else
            {
                sleepCounter = UnityEngine.Random.Range(2, 4);
            }
        }

        // Refreshes the icons so the new state shows at once.
        UpdateIconsUnderHPBar();
    }

    /// <summary>
    /// 更新buff
    /// </summary>
    /// <param name="trigger">触发点</param>
    /// <param name="callback">回调</param>
    public void UpdateBuffs(BattlePhase trigger, System.Action callback)
    {
        // CacheAllBuffs takes the buffs to process, and PopBuff then hands them out one at a time.
        CacheAllBuffs();
        UpdateBuffsR(trigger, callback);
    }

    /// <summary>
    /// Handles one buff and then recurses from its final callback, so the next buff only starts
    /// after the previous one's animations finish; callback runs once none are left.
    /// </summary>
    private void UpdateBuffsR(BattlePhase trigger, System.Action callback)
    {
        // 获取buffs
        BattleBuff buff;
        if (PopBuff(out buff))
        {
            System.Action endEnd = delegate ()// 结束
            {
                UpdateBuffsR(trigger, callback);
            };
            // After the tick, the buff is ended and removed only if this phase is its end phase
            // and IsDead reports true.
            System.Action tickEnd = delegate ()// 显示效果
            {
                if (buff.endTrigger == trigger && buff.IsDead())
                {
                    if (allBuffs.Contains(buff)) allBuffs.Remove(buff);
                    buff.End(endEnd);
                    buff.OnRelease();
                }
                else
                {
                    endEnd();
                }
            };
            // The tick step runs only when tickTrigger matches this phase; otherwise it goes
            // straight to the end check.
            System.Action affectCb = delegate ()// 数值作用
            {
                if (buff.tickTrigger == trigger)
                {
                    buff.Tick(tickEnd);
                }
                else
                {
                    tickEnd();
                }
            };
            // The affect step runs only when affectTrigger matches; every branch continues the
            // chain, so callback is always reached.
            if (buff.affectTrigger == trigger)
            {
                buff.Affect(affectCb);
            }
            else
            {
                affectCb();
            }
        }
        else
        {
            LogicHelper.ExcuteCB(callback);
        }
    }

    /// <summary>
    /// Releases each buff without calling End, so no end animation or end effect runs.
    /// </summary>
    protected override void ForceEndAllBuffs()
    {
        if (allBuffs == null) return;
        for (int i = 0, count = allBuffs.Count; i < count; i++)
        {
            BattleBuff buff = allBuffs[i];
            buff.OnRelease();
        }
        allBuffs.Clear();
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip neighbours; every buff with this id is released
    /// without End.
    /// </summary>
    public void ForceEndBuffs(int buff)
    {
        for (int i = allBuffs.Count - 1; i >= 0; i--)
        {
            BattleBuff b = allBuffs[i];
            if (b.hashId == buff)
            {
                allBuffs.RemoveAt(i);
                b.OnRelease();
            }
        }
    }

    /// <summary>
    /// 添加buff
    /// </summary>
    /// <param name="buffId">buff Id</param>
    /// <param name="callback">回调</param>
    public void AttachBuff(int buffId, System.Action callback)
    {
        // callback is called exactly once on every path, including when the raw buff data is
        // missing.
        BattleBuff rb = MonoSingleton<BattleBuffMgr>.Instance.GetRawBuff(buffId);
        if (rb == null)
        {
            Debug.LogWarning("[Error] 没有找到buff原数据，Id = " + buffId);
            LogicHelper.ExcuteCB(callback);
            return;
        }
        List<BattleBuff> olds;
        // If this id is already present and the attach type is not Repeat, the existing copies are
        // updated and no new buff is added.
        if (IsInBuffs(buffId, out olds) && rb.attachType != BattleBuff.Attach.Repeat)
        {
            // 已有重复效果，且覆盖方式为刷新/叠加
            if (rb.attachType == BattleBuff.Attach.Refresh)
            {
                for (int i = 0, count = olds.Count; i < count; i++)
                {
                    rb.Refresh(olds[i]);
                }
            }
            else
            {
                for (int i = 0, count = olds.Count; i < count; i++)
                {
                    rb.Overlap(olds[i]);
                }
            }
            LogicHelper.ExcuteCB(callback);
        }
        else
        {
            // 将要附加的buff被禁用
            if (IsInBuffs(rb.toCancel))
            {
                LogicHelper.ExcuteCB(callback);
                return;
            }
            // 处理将原有相反的buff强制结束并附加
            if (IsInBuffs(rb.toCover, out olds))
            {
                // Buffs listed in toCover are ended, released and removed before the new buff is
                // created, walking backwards over the found list.
                for (int i = olds.Count - 1; i >= 0; i--)
                {
                    BattleBuff ob = olds[i];
                    ob.End(null);
                    ob.OnRelease();
                    allBuffs.Remove(ob);
                }
                olds.Clear();
            }
            // 开始添加当前buff
            BattleBuff b = BattleBuff.Create(buffId, teamLeft, inBagIndex, playerId);
            allBuffs.Add(b);
            // Mirrors UpdateBuffsR using the AfterAttach phase, so a buff can act, tick and even
            // expire at the moment it is attached.
            System.Action tickEnd = delegate ()// 显示效果
            {
                if (b.endTrigger == BattlePhase.AfterAttach && b.IsDead())
                {
                    allBuffs.Remove(b);
                    b.End(null);
                    b.OnRelease();
                }
                LogicHelper.ExcuteCB(callback);
            };
            System.Action affectCb = delegate ()// 数值作用
            {
                if (b.tickTrigger == BattlePhase.AfterAttach)
                {
                    b.Tick(tickEnd);
                }
                else
                {
                    tickEnd();
                }
            };
            if (b.affectTrigger == BattlePhase.AfterAttach)
            {
                b.Affect(affectCb);
            }
            else
            {
                affectCb();
            }
        }
    }
	
	/// <summary>
    /// 更改精灵的对象属性
    /// </summary>
    /// <param name="mr">属性数值</param>
    public void ModifyRanksAddValue(ModifyRanks mr)
    {
        // Without a controller no message or animation runs, but the ranks are still applied at
        // the end.
        FightElvesControl controller = this.controller;
        if (controller != null)
        {
            int[] mp = mr.GetAbnAnims();
            MaskUVDir uvDir = MaskUVDir.Top;
            SkillMaskType maskType = SkillMaskType.AbilityUp;
            bool anyAnim = false;
            // GetAbnAnims is read as seven per-stat deltas, lined up with the seven localized stat
            // names below.
            for (int i = 0; i < 7; i++)
            {
                int v = mp[i];
                if (v != 0)
                {
                    // When the ranks cannot be lowered, the drop is erased from mr before
                    // AddValue, so only the allowed changes take effect.
                    if (v < 0 && !modifyRanks.canSubValue)
                    {
                        ModifyRanks.ResetModifyRanks(mr, i);
                        continue;
                    }
                    // Direction and mask type are overwritten on each changed stat, so one mask
                    // plays for the last one.
                    uvDir = v > 0 ? MaskUVDir.Top : MaskUVDir.Bottom;
                    maskType = v > 0 ? SkillMaskType.AbilityUp : SkillMaskType.AbilityDown;
                    string[] metricName = new string[] { Localization.Get("k5099"), Localization.Get("k5100"), Localization.Get("k5101"), Localization.Get("k5102"), Localization.Get("k5103"), Localization.Get("k5104"), Localization.Get("k5105")};
                    string say = v > 0 ? Localization.Get("k5106") : Localization.Get("k5107");
                    string tmp = string.Format(Localization.Get("k5108"), pkmName, metricName[i], say);
                    BattleMsg.Log(teamLeft, tmp);
                    if (!anyAnim)
                    {
                        anyAnim = true;
                    }
                }
            }
            if (anyAnim)
            {
                // A single mask plays however many stats changed, and its callback clears the
                // flag.
                this.playingModifyRanksAnim = true;
                controller.PlayMask(uvDir, maskType, delegate ()
                {
                    this.playingModifyRanksAnim = false;
                });
            }
        }

        // Runs even without a controller.
        modifyRanks.AddValue(mr);
    }

	/// <summary>
    /// 改变精灵技能的pp次数
    /// </summary>
    /// <param name="amount">数值</param>
    public void ChangePP(int amount)
    {
        // Applies the same change to every skill; the limits are left to ChangTimes.
        if (skills == null) return;
        for (int i = 0, count = skills.Count; i < count; i++)
        {
            skills[i].ChangTimes(amount);
        }
    }
	
	/// <summary>
    /// 判断该物品是否装备
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <returns>判断</returns>
    public bool IsEquiped<T>() where T : Item
    {
        // True only when the equipped id resolves to an item of type T.
        return GetEquiped<T>() != null;
    }

	/// <summary>
    /// 获取精灵已经装备的这个类型物品是否装备，有的话返回物品对象
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <returns>物品对象</returns>
    public T GetEquiped<T>() where T : Item
    {
        // The as cast yields null when the item is of another type, which IsEquiped treats as not
        // equipped.
        return MonoSingleton<ItemMgr>.Instance.GetItem(this.itemEquipedId) as T;
    }

    /// <summary>
    /// 精灵应用中毒，烧伤状态
    /// </summary>
    /// <param name="callback">回调</param>
    public void ApplyAbnormal(AbnormalState abnormalState, System.Action callback)
    {
        // The damage depends on the current abnormal state, while the abnormalState parameter only
        // chooses which effect plays.
        bool deaded = false;
        switch (abnormal)
        {
            case AbnormalState.Poisoning:
                DmgInfo d1 = new DmgInfo();
                // Poison and burn each take 1/8 of maxHealth: 150 × 0.125 = 18.75, which rounds to
                // 19.
                d1.dmgAmount = Mathf.RoundToInt(0.125f * maxHealth);
                d1.dmgTypes.Add(DmgType.Poisoning);
                // 应用伤害
                deaded = ApplyDamage(d1);
                break;
            case AbnormalState.Burn:
                DmgInfo d2 = new DmgInfo();
                d2.dmgAmount = Mathf.RoundToInt(0.125f * maxHealth);
                d2.dmgTypes.Add(DmgType.Burn);
                deaded = ApplyDamage(d2);
                break;
            default:
                break;
        }
        // Death is resolved only after the effect and HP bar animations have finished.
        System.Action endCB = delegate()
        {
            if (deaded)
            {
                ApplyDead(callback);
            }
            else
            {
                LogicHelper.ExcuteCB(callback);
            }
        };
        PlayAbnormalAnim(endCB, abnormalState);
    }

    private void PlayAbnormalAnim(System.Action cbAbnormalAnimEnd, AbnormalState abnormalState)
    {
        // The flag is raised before loading, so the wait below cannot pass before the effect
        // exists.
        playingAbnormalFxAnim = true;
        string fxName = AbnormalStateUtils.GetFxName(abnormalState);
        BattleBuffMgr mgr = MonoSingleton<BattleBuffMgr>.Instance;
        System.Action playEnd = delegate ()
        {
            playingAbnormalFxAnim = false;
        };
        System.Action loadEnd = delegate ()
        {
            AbnormalStateFx fx = mgr.GetAbnormalStateFxAnim(fxName);
            // If the effect cannot be found, the flag is cleared right away so the wait does not
            // stall.
            if (fx == null)
            {
                playingAbnormalFxAnim = false;
            }
            else
            {
                fx.Play(controller.GetElvesBottomPos(), playEnd);
            }
        };
        mgr.Load(fxName, loadEnd);
        // Waits for both the effect and the HP bar before calling back.
        LogicHelper.WaitUntil(delegate ()
        {
            return !playingAbnormalFxAnim && !playingHPBarAnim;
        }, cbAbnormalAnimEnd);
    }

    /// <summary>
    /// 对精灵HP进行增减操作，自动完成相关的特效
    /// </summary>
    /// <param name="amount">增减值</param>
    /// <returns>是否死亡</returns>
    public bool ChangeHealth(int amount)
    {
		
        // Only acts on the field; an amount of 0 skips the HP change and resets buffhurt instead.
        if (amount != 0 && !inBag)
        {
			
            if (amount < 0)
            {
                // Losses go through the shield first, and only the rest reaches HP and buffhurt.
                int damage = HPShield(Mathf.Abs(amount));
                health = Mathf.Clamp((int)(health - damage), 0, maxHealth);
				buffhurt = buffhurt + Mathf.Clamp(damage, 0, maxHealth);


            }
            else
            {
                health = Mathf.Clamp((int)(health + amount), 0, maxHealth);
				// Healing also adds to buffhurt, capped at maxHealth per call.
				buffhurt = buffhurt + Mathf.Clamp(amount, 0, maxHealth);
            }
            // 播放特效
            if (amount > 0)
            {
                var am = ResourceMgr<AudioClip, AudioManager>.Instance;
                am.SkillEFPlay(BattleSound.Recover);
            }
            // If a bar animation is already running, this refresh gets no callback, so the first
            // animation's callback is the one that clears the flag.
            if (!playingHPBarAnim)
            {
                playingHPBarAnim = true;
                controller.Refresh(GetUIPkmNotInBag(), delegate ()
                {
                    playingHPBarAnim = false;
                });
            }
            else
            {
                controller.Refresh(GetUIPkmNotInBag());
            }
        }
        if (amount == 0)
        {
			buffhurt  = 0;
        }
        // Reports knockout when health is 0 or below, even if the call changed nothing.
        return health <= 0;
    }

    /// <summary>
    /// 对精灵HP进行增减操作，非display的逻辑，马上生效的
    /// </summary>
    /// <param name="amount">增减值</param>
    /// <returns>是否死亡</returns>
    public bool ChangeInbagHealth(int amount)
    {
        // Applies only to creatures in the bag, and plays no animation; the shield still absorbs
        // losses.
        if (amount != 0 && inBag == true)
        {
            if (amount < 0)
            {
                health = Mathf.Clamp((int)(health - HPShield(Mathf.Abs(amount))), 0, maxHealth);
            }
            else
            {
                health = Mathf.Clamp((int)(health + amount), 0, maxHealth);
            }
        }
        return health <= 0;
    }

    /// <summary>
    /// 精灵应用伤害
    /// </summary>
    /// <param name="dmgAmount">伤害信息</param>
    /// <returns>是否死亡</returns>
    public bool ApplyDamage(DmgInfo d)
    {
        // Does nothing to a creature already at 0 HP, and still reports it as knocked out.
        if (health > 0)
        {
            Panel_Fighting p = Panel_Fighting.Instance;
            bool restraint = d.dmgTypes.Contains(DmgType.Restraint);
            bool critical = d.dmgTypes.Contains(DmgType.Critical) || d.dmgTypes.Contains(DmgType.ForceCritical);
            bool attWeak = d.dmgTypes.Contains(DmgType.AttWeak);
            Vector3 pos = this.controller.GetElvesPos();
            if (restraint)
            {
                // Each damage type flag shows its own rise text: restraint passes 2, critical or
                // forced critical passes 1, weak passes 5.
                p.PlayRiseText(pos, 2);
            }
            if (critical)
            {
                p.PlayRiseText(pos, 1);
            }
            if (attWeak)
            {
                p.PlayRiseText(pos, 5);
            }
            // Every hit takes at least 1 damage before the shield; the caller's DmgInfo is changed
            // too.
            if (d.dmgAmount <= 0) d.dmgAmount = 1;
            health -= HPShield(d.dmgAmount);
            if (health < 0) health = 0;
            FightElvesControl controller = this.controller;
            // Only the first hit of a run starts the flicker; later hits during it share the same
            // flag.
            if (!playingFlickerAnim)
            {
                playingFlickerAnim = true;
                controller.Flicker(6, 0.5f, delegate ()
                {
                    playingFlickerAnim = false;
                });
            }
            if (!playingHPBarAnim)
            {
                playingHPBarAnim = true;
                controller.Refresh(GetUIPkmNotInBag(), delegate ()
                {
                    playingHPBarAnim = false;
                });
            }
        }
        return health <= 0;
    }
    public void SetSkillHurtValue(int value)
    {
        // Stored as given, with no range check.
        skillthurt = value;
    }
    /// <summary>
    /// Calls onHPBarAnimEnd with this creature once both the flicker and the bar animation have
    /// ended.
    /// </summary>
    public void ApplyDamage(DmgInfo d, System.Action<BattlePkm> onHPBarAnimEnd)
    {
        ApplyDamage(d);
        LogicHelper.WaitUntil(delegate ()
        {
            return !playingFlickerAnim && !playingHPBarAnim;
        }, delegate ()
        {
            if (onHPBarAnimEnd != null) onHPBarAnimEnd(this);
        });
    }

    /// <summary>
    /// 应用应用死亡动画
    /// </summary>
    /// <param name="onDeadAnimEnd">回调</param>
    public void ApplyDead(System.Action onDeadAnimEnd = null)
    {
        // Defeat info is only recorded while BattleMgr is in a battle.
        if (MonoSingleton<BattleMgr>.Instance.battling)
            MonoSingleton<BattleMgr>.Instance.AddDefeatInfo(this);
        playingDeadAnim = true;
        BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5112"), pkmName));
        ResourceMgr<AudioClip, AudioManager>.Instance.SkillEFPlay(BattleSound.Death);
        // Runs after the exit animation: it ends the buffs, frees the texture, leaves the field
        // slot and puts the creature in the bag before the callback.
        System.Action cbDead = delegate ()
        {
            ForceEndAllBuffs();
            // 调用TextureMgr释放TxT资源占用的内存
            if (ResourceMgr<Texture, TextureMgr>.Instance != null)
                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(image, TexGroupId);
            // 调整战斗状态 - 不再占用地图上的位置
            sceneIndex = -1;
            inBag = true;
            // 调整battled状态
            if (teamLeft && player.mode == PlayerMode.SELF)
            {
                PokemonData pkm = DataManager.I.currData.GetPokemon(inBagIndex); // 通过inbagID替代HashID 最新版后
                if (pkm != null) pkm.CalFeedExp(-20);
            }
            // 死亡特效播放完毕
            playingDeadAnim = false;

            // 把特效对象压入控制容器中
            PushController();

            // 执行缓存应知的动作
            LogicHelper.ExcuteCB(onDeadAnimEnd);
        };
        // as Image
        HideBFx();

        // HideBFx runs first so the body effect is gone before the exit animation.
        PlayExitAnim(cbDead);
    }

    /// <summary>
    /// 应用入场动画
    /// </summary>
    /// <param name="onEnterRoomAnimEnd">回调</param>
    public void ApplyEnterRoom(System.Action onEnterRoomAnimEnd, BattlePkm bp = null)//[精灵查看]
    {
        if (bp != null)
        {
            // The message names the creature being replaced when bp is given.
            BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5113"), (teamLeft ? Localization.Get("k5044") : Localization.Get("k5045")), pkmName, bp.pkmName));
        }
        else
        {
            BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5114"), (teamLeft ? Localization.Get("k5044") : Localization.Get("k5045")), pkmName));
        }

        // Entering marks the creature as battled and re-enables switching.
        if (!battled) battled = true;
        if (!switchAble) switchAble = true;

        // 播放精灵出场声音
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.ReleaseBall);


        // 从TextureMgr中获取Texture并应用
        TextureMgr tm = ResourceMgr<Texture, TextureMgr>.Instance;
        // 预加载、应用纹理
        tm.LoadUncompressed(image, TexGroupId, delegate ()
        {
            // 执行缓存应知的动作
            System.Action animEnd = delegate ()
            {
                // Chaos is cleared at the end of the entry animation.
                if (abnormal == AbnormalState.Chaos) // 如果是chaos状态，则取消状态
                {
                    abnormal = AbnormalState.None;
                    BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5115"), pkmName));
                }
                // inBag turns false only at the very end, so ChangeHealth and the waiters ignore
                // the creature during its entry.
                inBag = false;
                UpdateIconsUnderHPBar();
                LogicHelper.ExcuteCB(onEnterRoomAnimEnd);
            };

            Texture tex = tm.Get2(image, TexGroupId);
            FightScenes fs = FightScenes.Instance;

            // 2.6 增加精灵控件移动的功能
            PullController();

            //---------------as Image 入场景的Bfx Name ---------------------------//
            string bfxName = PokemonMgr.Instance.GetBFxName(hashId);
            // A non-empty body effect name, the same test superEvolved uses, makes the effect load
            // first and show after the controller is ready.
            bool isLoadBfx = !string.IsNullOrEmpty(bfxName);

            System.Action setBfxPos = delegate ()  //[as img]入场景 set Bfx
            {
                if (isLoadBfx)
                {
                    MakeBFx(bfxName);
                    ShowBFx(controller.GetElvesBottomPos());
                }
                animEnd();
            };
            System.Action loadEnd = delegate ()
            {
                // A new controller is created only when the player's cache had none.
                if (controller == null)
                    controller = fs.AddElvesControl(tex, GetUIPkmNotInBag(), sceneIndex, teamLeft, setBfxPos);
                else
                    controller.Use(tex, GetUIPkmNotInBag(), teamLeft, setBfxPos);              
            };

            if (isLoadBfx) MonoSingleton<BattleBuffMgr>.Instance.Load(bfxName, loadEnd);
            else loadEnd();
        });
    }

    /// <summary>
    /// 应用精灵退场动画
    /// </summary>
    /// <param name="callback">回调</param>
    public void ApplyExitRoom(System.Action callback)
    {
        // Runs after the exit animation: frees the texture, drops the buffs and rank changes,
        // clears Chaos or Afraid and restores actionAble.
        System.Action cbExitAnimEnd = delegate()
        {
            // 调用TextureMgr释放TxT资源占用的内存
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(image, TexGroupId);
            ForceEndAllBuffs();
            // 更改属性
            modifyRanks = new ModifyRanks();
            // 对特殊异常状态做特殊处理
            // 混乱或受惊：退场后不再保留
            if (abnormal == AbnormalState.Chaos || abnormal == AbnormalState.Afraid)
            {
                // The message is skipped for dead creatures, but the state is cleared either way.
                if(!deaded) BattleMsg.Log(teamLeft, string.Format(Localization.Get("k5116"), pkmName, abnormal == AbnormalState.Afraid ? Localization.Get("k5058"): Localization.Get("k5057")));
                abnormal = AbnormalState.None;
            }
            // 行前执行无法行动的状态解除
            if (!actionAble)
            {
                actionAble = true;
            }
            // 设置状态
            inBag = true;
            // 把精灵控件压回缓存
            PushController();

            LogicHelper.ExcuteCB(callback);
        };

        // as Image
        HideBFx();

        // 准备播放退场动画
        PlayExitAnim(cbExitAnimEnd);
    }

    private void PullController()
    {
        // With no owning player, controller keeps its current value.
        BattlePlayer bp = player;
        if (bp != null)
        {
            controller = bp.PopCachePkm();
        }
    }

    private void PushController()
    {
        // controller is always nulled, even with no player to cache it in.
        BattlePlayer bp = player;
        if (bp != null)
        {
            bp.PushCachePkm(controller);
        }
        controller = null;
    }

    private void PlayExitAnim(System.Action animEnd)
    {
        // With no controller the callback runs at once; otherwise the icons are cleared and the
        // controller plays its exit.
        FightElvesControl fem = controller;
        if (fem != null)
        {
            fem.RefreshIcons(string.Empty, new List<string>());
            fem.Nonuse(animEnd);
        }
        else
        {
            animEnd();
        }
    }

    /// <summary>
    /// 如果该精灵被捕获，则执行此方法
    /// </summary>
    /// <param name="success">是否成功</param>
    /// <param name="onCapturedAnimEnd">回调</param>
    public void ApplyCaptured(bool success, System.Action onCapturedAnimEnd)
    {
        // The capture animation always runs; only success puts the creature in the bag with 0 HP.
        FightScenes.Instance.CatchElves(controller, success, delegate ()
        {
            //捕获成功
            if (success)
            {
                inBag = true;
                health = 0;
                HideBFx();
            }
            LogicHelper.ExcuteCB(onCapturedAnimEnd);
        });
    }

    /// <summary>
    /// 选择充战斗精灵技能
    /// </summary>
    /// <returns>选择技能的数据对象</returns>
    public SkillData SelectNextSkill()
    {
        // 选择技能次数++
        selectSkillTimes++;
        // lastSkillIndex指针指向下一个
        lastSkillIndex++;
        // 合法化控制
        if (lastSkillIndex >= this.skillOrder.Count)
        {
            lastSkillIndex = 0;
        }
        if (lastSkillIndex < 0)
        {
            lastSkillIndex = 0;
        }
        int skillNums = skills.Count;
        // With no skills, a new empty SkillData is returned after a warning.
        if (skillNums == 0)
        {
            Debug.LogWarning("[Error] 該精靈沒有技能 ? pkmName = " + pkmName);
            return new SkillData();
        }
        // 获取实际的技能索引
        return this.skills[Mathf.Clamp(this.skillOrder[lastSkillIndex] - 1, 0, skillNums - 1)];
    }

    /// <summary>
    /// 已使用回血物品次数 ++
    /// </summary>
    public void AddUsedHpItemTimes()
    {
        // needUseHpItem allows at most two uses, by checking this count against 2.
        usedHpItemTimes++;
    }

    /// <summary>
    /// True only on the right side, for hashId 10089, at exactly turn 15.
    /// </summary>
    public bool needUseSkill_1160 { get { return !teamLeft && hashId == 10089 && MonoSingleton<BattleMgr>.Instance.turns == 15; } } // 终焉火拳 Boss修炼
    /// <summary>
    /// With recoverPP 3, this is true after the 3rd, 6th, 9th selection and so on; a recoverPP of 0
    /// never restores.
    /// </summary>
    public bool needRecoverPP { get { return selectSkillTimes != 0 && recoverPP != 0 && selectSkillTimes % recoverPP == 0; } }

    /// <summary>
    /// Uses the same non-empty body effect name test as ApplyEnterRoom.
    /// </summary>
    public bool superEvolved { get { return !string.IsNullOrEmpty(PokemonMgr.Instance.GetBFxName(hashId)); } }
    /// <summary>
    /// Needs every condition at once: right side, NPC mode, fewer than two item uses,
    /// doubleAttribue, lessThanHalfHp and superEvolved.
    /// </summary>
    public bool needUseHpItem { get { return !teamLeft && MonoSingleton<BattleMgr>.Instance.mode == BattleMode.NPC && usedHpItemTimes < 2 && doubleAttribue && lessThanHalfHp && superEvolved; } }
}
