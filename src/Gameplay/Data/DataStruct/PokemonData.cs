/*
 * Holds one creature's saved state and the rules that change it: level and experience, feed level,
 * health, status, skills and one equipped item. At runtime, level, health, experience and feed
 * values live in HideValue fields. OnSave copies them into plain int fields, and OnLoad copies
 * them back and resets those ints, so OnLoad must run after deserializing and OnSave before
 * serializing. Static data is looked up by hashId through PokemonMgr, SkillDataMgr and ItemMgr, so
 * changing hashId on evolution changes every derived value. Skills sit in an equipped list, which
 * the methods here keep at four or fewer, and a learned list that takes the overflow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宠物数据类，为存档时使用。此类中的部分方法和变量，根据实际业务逻辑，可努力将它们移动到<see cref="Pokemon"/>对象内，
/// 从而达到类似光标的效果，节省内存且省却了很多栈内存硬拷贝过程。
/// </summary>
[Serializable]
public class PokemonData
{
    /// <summary>
    /// 装备技能数量上限
    /// </summary>
    public const int MAX_SKILL_SIZE = 4;

    /// <summary>
    /// 最大等级
    /// </summary>
    public const int MAX_LEVEL = 100;

    /// <summary>
    /// Set to true only by GetPokemonSuper when it is given an id in its range; nothing here clears
    /// it, and Clone copies it.
    /// </summary>
    public bool SuperPokemon = false;

    /// <summary>
    /// 精灵标识ID，与精灵库中的HashId一致
    /// </summary>
    public int hashId;

    /// <summary>
    /// 精灵性格
    /// </summary>
    public int temper;

    /// <summary>
    /// Working level used by all level math here; OnLoad fills it from level and OnSave writes it
    /// back.
    /// </summary>
    public HideValue lv = 0;

    /// <summary>
    /// 等级备份字段，存档时使用
    /// </summary>
    public int level = 1;

    /// <summary>
    /// 体力
    /// </summary>
    public HideValue hp = 0;

    /// <summary>
    /// 体力备份字段，存档加密后访问
    /// </summary>
    public int health;

    /// <summary>
    /// 经验，程序中访问经验时请调用<see cref="GetExp"/>
    /// </summary>
    public HideValue exp = 0;

    /// <summary>
    /// 经验备份字段，存档加密后访问
    /// </summary>
    public int experience;

    /// <summary>
    /// 休眠计数器
    /// </summary>
    public int sleepCounter;

    /// <summary>
    /// 异常状态
    /// </summary>
    public AbnormalState abnormal;

    /// <summary>
    /// 努力值
    /// </summary>
    public PokemonAbility struggling = new PokemonAbility();

    /// <summary>
    /// 个体能力值（天赋）
    /// 初始值[0 - 31]
    /// </summary>
    public PokemonAbility individual = new PokemonAbility();

    /// <summary>
    /// 已学会但未装备的技能
    /// </summary>
    public List<SkillData> skillLearned = new List<SkillData>();

    /// <summary>
    /// 攻击容器，可自定义. 上限4个
    /// </summary>
    public List<SkillData> skillEquiped = new List<SkillData>();

    /// <summary>
    /// 装备的物品编号，与物品库中的HashId一致
    /// </summary>
    public int itemId;

    /// <summary>
    /// 战斗属性2
    /// </summary>
    public int battleAttribute2 = 0;

    /// <summary>
    /// 饲养级别
    /// </summary>
    public int feedLevel = 1;

    /// <summary>
    /// 饲养级别
    /// </summary>
    public HideValue fLv = 0;

    /// <summary>
    /// 饲养等级经验
    /// </summary>
    public HideValue fExp = 0;

    /// <summary>
    /// 饲养等级经验备份
    /// </summary>
    public int feedExp;

    /// <summary>
    /// 获取喂食指定提示
    /// </summary>
    public string GetFeedFruitTips()
    {
        // Returns an empty string instead of failing when hashId has no database entry.
        PokemonDataInDB dataIn = GetDatabase();
        if (dataIn == null)
        {
            return string.Empty;
        }
        return dataIn.GetFeedFruitTips();
    }

    #region 物品类
    /// <summary>
    /// 装备物品数据
    /// </summary>
    private ItemData itemData;

    /// <summary>
    /// 此精灵是否装备有物品
    /// </summary>
    public bool HasEquipItem()
    {
        // True only when itemId resolves through ItemMgr, so a stale itemId counts as no item even
        // if a cached ItemData exists.
        return GetEquipItem() != null;
    }

    /// <summary>
    /// 获取装备物品数据副本
    /// </summary>
    public ItemData GetEquipItemData()
    {
        // Lazy cache keyed on itemId. With no cache, a fresh one-unit ItemData is built from the
        // resolved Item. With a cache, it is dropped when itemId no longer resolves, so no data is
        // returned for a missing item; otherwise the cache is returned unchecked.
        if (itemData == null)
        {
            Item item = GetEquipItem();
            if (item != null)
            {
                itemData = item.NewItemData(1);
            }
            return itemData;
        }
        else
        {
            Item item = GetEquipItem();
            // 缓存出错
            if (item == null)
            {
                itemData = null;
                return null;
            }
        }
        return itemData;
    }

    /// <summary>
    /// 获取装备物品类
    /// </summary>
    public Item GetEquipItem()
    {
        return MonoSingleton<ItemMgr>.Instance.GetItem(itemId);
    }

    /// <summary>
    /// Overload that logs the failure reason as a warning and returns only the success flag.
    /// </summary>
    public bool EquipItem(ItemData itemData)
    {
        string error;
        var result = EquipItem(itemData, out error);
        if (!result)
        {
            Debug.LogWarning(error);
        }
        return result;
    }

    /// <summary>
    /// 装备物品
    /// </summary>
    public bool EquipItem(ItemData _itemData, out string error)
    {
        // Checks run in this order and the first failure wins; nothing changes unless all pass.
        // Calling GetEquipItemData here also clears a stale cache before the occupied-slot test.
        if (GetEquipItemData() != null)
        {
            error = string.Format("[Error] 该精灵已装备了其他物品, equipItemId = {0}", itemId);
            return false;
        }
        if (_itemData == null)
        {
            error = "[Error] 参数为空引用";
            return false;
        }
        if (_itemData.amount != 1)
        {
            error = string.Format("[Error] 装备物品数目必须为1, itemData.amount = {0}", _itemData.amount);
            return false;
        }
        if (_itemData.GetEquipTarget() != null)
        {
            error = string.Format("[Error] 该物品已经被其他精灵装备");
            return false;
        }

        Item item = _itemData.Get();
        if (item == null)
        {
            error = string.Format("[Error] 找不到物品, itemData.hashId = {0}", _itemData.hashId);
            return false;
        }
        if (item.database.itemType != ItemType.Equipment)
        {
            error = string.Format("[Error] 该物品不可被装备, item.itemType = {0}", item.database.itemType);
            return false;
        }

        error = string.Empty;
        // Stores the caller's own ItemData instance as the cache, not a copy, so later changes to
        // it show through GetEquipItemData.
        itemId = _itemData.hashId;
        itemData = _itemData;
        return true;
    }

    /// <summary>
    /// 脱下物品
    /// </summary>
    public ItemData UnEquipItem()
    {
        // Returns the cache as it stands, without rebuilding it, so the result is null when
        // nothing was cached even if itemId named an item; itemId becomes -1 either way.
        ItemData items = itemData;
        itemData = null;
        itemId = -1;
        return items;
    }
    #endregion

    #region 攻击类
    /// <summary>
    /// 自动选择进入equiped列表或者learned列表
    /// </summary>
    /// <param name="skillId"></param>
    public bool TryLearnSkill(int skillId)
    {
        // Returns false both for an unknown id and for a skill already known, with no way to tell
        // the two apart from this overload.
        SkillDataInDB skillInDB = SkillDataMgr.Instance.GetData(skillId);
        return skillInDB == null ? false : TryLearnSkill(skillInDB.GetSkillData());
    }

    /// <summary>
    /// 自动选择进入equiped列表或者learned列表
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="skd">如果学习成功，参数会被赋值，反之为null</param>
    /// <returns>是否成功，也有可能失败是因为已经学习到了。可使用<see cref="HasSkill(int)"/>来区分失败原因。</returns>
    public bool TryLearnSkill(int skillId, out SkillData skd)
    {
        // skd is assigned even when the skill is already known and false is returned, so a
        // non-null skd alone does not mean success.
        SkillDataInDB skillInDB = SkillDataMgr.Instance.GetData(skillId);
        if (skillInDB == null)
        {
            skd = null;
            return false;
        }
        skd = skillInDB.GetSkillData();
        return TryLearnSkill(skd);
    }

    private bool TryLearnSkill(SkillData data)
    {
        // A skill counts as known when its hashId is in either list. A new skill takes an equipped
        // slot while fewer than four are equipped; otherwise it goes to learned.
        if (!HasSkill(data))
        {
            if (skillEquiped.Count < MAX_SKILL_SIZE)
            {
                skillEquiped.Add(data);
            }
            else
            {
                skillLearned.Add(data);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects every table skill whose levelNeed is at or below the current level and that is not
    /// yet known, appends them all to learned, then moves entries from the front of learned into
    /// equipped until four are equipped or learned is empty. Older learned skills sit at the front,
    /// so the promoted skills are not necessarily the new ones. Returns only the newly added
    /// skills.
    /// </summary>
    public List<SkillData> TryLearnNewSkill()
    {
        List<SkillData> newSkills = new List<SkillData>();
        PokemonDataInDB database = GetDatabase();
        List<ActiveLearnSkill> skills = database.GetActiveLearnSkills();
        // 等级从小到大排序，但是需要倒序查找。
        SkillDataMgr mgr = SkillDataMgr.Instance;
        for (int i = skills.Count - 1; i >= 0; i--)
        {
            ActiveLearnSkill skill = skills[i];
            // Example: at lv 12 with entries needing 5, 10 and 15, the 10 entry and then the 5
            // entry are taken if not already known.
            if (lv >= skill.levelNeed && !HasSkill(skill.skillId))
            {
                SkillDataInDB skillInDB = mgr.GetData(skill.skillId);
                // Table entries whose skill id has no SkillDataMgr record are skipped silently.
                if (skillInDB != null)
                {
                    newSkills.Add(skillInDB.GetSkillData());
                }
            }
        }
        if (newSkills.Count > 0)
        {
            skillLearned.AddRange(newSkills);
            while (true)
            {
                if (skillLearned.Count > 0)
                {
                    if (skillEquiped.Count < MAX_SKILL_SIZE)
                    {
                        skillEquiped.Add(skillLearned[0]);
                        skillLearned.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        return newSkills;
    }

    public bool HasSkill(SkillData skill)
    {
        return HasSkill(skill.hashId);
    }

    /// <summary>
    /// Searches equipped, then learned, by hashId; a match in either list counts.
    /// </summary>
    public bool HasSkill(int skillId)
    {
        return FindSkillDataById(skillEquiped, skillId) != null ||
            FindSkillDataById(skillLearned, skillId) != null;
    }

    public SkillData GetSkillEquipedById(int skillId)
    {
        return FindSkillDataById(skillEquiped, skillId);
    }

    public SkillData GetSkillLearnedById(int skillId)
    {
        return FindSkillDataById(skillLearned, skillId);
    }

    /// <summary>
    /// Searches learned before equipped, the reverse of HasSkill, so if one id sat in both lists
    /// the learned entry is returned.
    /// </summary>
    public SkillData GetSkillById(int skillId)
    {
        var result = FindSkillDataById(skillLearned, skillId);
        if (result == null)
        {
            return FindSkillDataById(skillEquiped, skillId);
        }
        return result;
    }

    /// <summary>
    /// Linear scan returning the first entry with a matching hashId, or null.
    /// </summary>
    private SkillData FindSkillDataById(List<SkillData> list, int skillId)
    {
        for(int i = 0, Count = list.Count; i < Count; i++)
        {
            SkillData skill = list[i];
            if (skill.hashId == skillId)
                return skill;
        }
        return null;
    }

    /// <summary>
    /// Applies the entries in order and stops at the first id that is not equipped; earlier entries
    /// stay applied, so false can mean a partial update.
    /// </summary>
    public bool SetSkillEquipedPP(List<SkillData> others)
    {
        for(int i = 0, count = others.Count; i < count; i++)
        {
            if (!SetSkillEquipedPP(others[i]))
                return false;
        }
        return true;
    }

    public bool SetSkillEquipedPP(SkillData other)
    {
        return SetSkillEquipedPP(other.hashId, other.times);
    }

    /// <summary>
    /// Only equipped skills are updated; an id found only in learned returns false.
    /// </summary>
    public bool SetSkillEquipedPP(int skillId, int pp)
    {
        var target = FindSkillDataById(skillEquiped, skillId);
        if (target != null)
        {
            target.SetTimes(pp);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deep-copies each equipped SkillData, so changes to the result, such as spent PP, do not
    /// touch this creature.
    /// </summary>
    public List<SkillData> CloneSkillEquiped()
    {
        List<SkillData> list = new List<SkillData>();
        for(int i = 0, count = skillEquiped.Count; i < count; i++)
        {
            list.Add(skillEquiped[i].Clone());
        }
        return list;
    }
    /// <summary>
    /// 刷新可以装备的技能，方法是将已装备的技能与未装备的技能按照攻击由高到低来装备，直到装备栏装满4个技能
    /// </summary>
    /// <param name="adjustSize">
    /// 是否调整自身的size，若为false则仅仅是按从大到小重新排序否则equip和learned的size会平衡
    /// </param>
    public void RefreshSkillEquiped(bool adjustSize = true)
    {
        // Filling runs only when equipped has free slots and learned is not empty; with adjustSize
        // false, only the sort and trim below apply.
        if (adjustSize)
        {
            int equipSize = skillEquiped.Count;
            int learnedSize = skillLearned.Count;
            if (equipSize < 4 && learnedSize > 0)
            {
                // When everything fits, all learned skills move across in their current order
                // without sorting.
                if (equipSize + learnedSize <= 4)
                {
                    skillEquiped.AddRange(skillLearned);
                    skillLearned.Clear();
                }
                else
                {
                    // Otherwise learned is sorted first, so its leading entries by
                    // Comparisons.SortSkillData fill the free slots. The loop cannot empty
                    // learned, because the total exceeds four.
                    RefreshSkillLearned();
                    while (skillEquiped.Count < 4)
                    {
                        skillEquiped.Add(skillLearned[0]);
                        skillLearned.RemoveAt(0);
                    }
                }
            }
        }

        if (skillEquiped.Count > 1)
        {
            skillEquiped.Sort(Comparisons.SortSkillData);
        }

        // Entries past index 3 move to learned, from the end backwards. Example: with six equipped
        // after sorting, indices 5 and 4 move, then learned is re-sorted because count was 6.
        int count = skillEquiped.Count;
        for (int i = count - 1; i >= 4; i--)
        {
            SkillData d = skillEquiped[i];
            skillLearned.Add(d);
            skillEquiped.RemoveAt(i);
        }
        if (count > 4)
        {
            RefreshSkillLearned();
        }
    }

    /// <summary>
    /// 刷新学习的技能，以攻击从大到小排序
    /// </summary>
    public void RefreshSkillLearned()
    {
        if (skillLearned.Count > 1)
        {
            skillLearned.Sort(Comparisons.SortSkillData);
        }
    }

    /// <summary>
    /// 装备栏是否已装满4个技能
    /// </summary>
    public bool IsFullEquipSkill()
    {
        // Uses the literal 4, the same value as MAX_SKILL_SIZE.
        return skillEquiped.Count >= 4;
    }

    /// <summary>
    /// 交换已装备技能与已学会技能的位置
    /// </summary>
    /// <param name="equiped"></param>
    /// <param name="learned"></param>
    public bool SwapSkill(SkillData equiped, SkillData learned)
    {
        return SwapSkill(equiped.hashId, learned.hashId);
    }

    /// <summary>
    /// Both ids must be found in their own lists, or nothing changes. Each moved skill is appended,
    /// so the incoming skill ends up last in equipped rather than in the outgoing skill's slot.
    /// </summary>
    public bool SwapSkill(int skillEquipedId, int skillLearnedId)
    {
        SkillData equiped = FindSkillDataById(skillEquiped, skillEquipedId);
        if (equiped == null)
        {
            Debug.LogWarning("[Error] 233");
            return false;
        }

        SkillData learned = FindSkillDataById(skillLearned, skillLearnedId);
        if (learned == null)
        {
            Debug.LogWarning("[Error] 233");
            return false;
        }
        skillEquiped.Remove(equiped);
        skillLearned.Remove(learned);
        skillEquiped.Add(learned);
        skillLearned.Add(equiped);
        return true;
    }

    public bool MoveSkillToLearned(SkillData equiped)
    {
        return MoveSkillToLearned(equiped.hashId);
    }

    /// <summary>
    /// Refuses when one or fewer skills are equipped, so this never leaves equipped empty.
    /// </summary>
    public bool MoveSkillToLearned(int skillId)
    {
        if (skillEquiped.Count <= 1)
        {
            return false;
        }
        SkillData equiped = FindSkillDataById(skillEquiped, skillId);
        if (equiped == null)
        {
            return false;
        }
        // The Contains check compares references, keeping the same object from being added to
        // learned twice.
        if (!skillLearned.Contains(equiped))
        {
            skillLearned.Add(equiped);
        }
        skillEquiped.Remove(equiped);
        return true;
    }

    public bool MoveSkillToEquiped(SkillData learned)
    {
        return MoveSkillToEquiped(learned.hashId);
    }

    public bool MoveSkillToEquiped(int skillId)
    {
        // Refuses when four skills are already equipped.
        if (skillEquiped.Count >= 4)
        {
            return false;
        }
        SkillData learned = FindSkillDataById(skillLearned, skillId);
        if (learned == null)
        {
            return false;
        }
        if (!skillEquiped.Contains(learned))
        {
            skillEquiped.Add(learned);
        }
        skillLearned.Remove(learned);
        return true;
    }
    #endregion

    /// <summary>
    /// 应用经验提升
    /// </summary>
    /// <param name="amount">经验增量</param>
    public void ApplyExpUp(int amount)
    {
        // At or above MAX_LEVEL, experience is pinned to 1 and the amount is discarded.
        if (lv >= MAX_LEVEL)
        {
            exp = 1;
            return;
        }

        PokemonMgr mgr = PokemonMgr.Instance;
        if (mgr != null)
        {
            // Without a manager or a database entry for hashId, nothing happens and the amount is
            // not added.
            PokemonDataInDB database = mgr.GetPokemonDataInDB(hashId);
            if (database != null)
            {
                exp += amount;
                // max is the experience for the step from lv to lv + 1; a non-positive max blocks
                // levelling, and the amount just accumulates.
                int max = mgr.GetExp(database.expRare, lv, lv + 1);
                if (exp >= max && max > 0)
                {
                    // Only one level is gained per pass, and the remainder carries over. Example:
                    // need 100, exp 30 and amount 250 give 280, then 180 after this level, and the
                    // recursive call tests 180 against the next level's need.
                    exp -= max;
                    ++lv;

                    //升级后加喂食经验值
                    CalFeedExp(50);

                    //升级检测
                    MonoSingleton<AchievementTool>.Instance.UpLevelPM(this);

                    // 进化
                    if (lv >= database.evolveLevel)
                    {
                        // The group lists forms in order, and the creature moves to the entry
                        // after its current one unless it is already last.
                        List<PokemonDataInDB> inGroup = mgr.GetPokemonDataInDBsByGroupId(database.evolveGroupId);
                        int index = inGroup.IndexOf(database);
                        // When the current entry is missing from its own group, this returns
                        // before HP and PP are restored and before leftover experience is
                        // processed.
                        if (index < 0)
                        {
                            Debug.LogError("[Error] out of range ?");
                            return;
                        }
                        if (index < inGroup.Count - 1)
                        {
                            index += 1;
                            // Changing hashId switches every later lookup, including the recursive
                            // call below, to the evolved form.
                            this.hashId = inGroup[index].hashId;
                            DataManager.I.currData.MeetPokemon(this.hashId);
                        }
                        //进化检测
                        MonoSingleton<AchievementTool>.Instance.EvolutionPM(this);
                    }
                    // Each level-up restores HP and PP and clears status; this runs after any
                    // evolution, so the new form's max health is used.
                    ResetHpAndPP();
                    if (exp > 0)
                    {
                        // Recursing with zero adds nothing and only tests the leftover against the
                        // next level, so several levels can be gained from one award.
                        ApplyExpUp(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取当前精灵的数据库
    /// </summary>
    public PokemonDataInDB GetDatabase()
    {
        // GetFeedFruitTips treats this result as possibly null for an unknown hashId.
        return PokemonMgr.Instance.GetPokemonDataInDB(hashId);
    }

    /// <summary>
    /// 获取性格名
    /// </summary>
    public string GetTemperName()
    {
        return PokemonMgr.Instance.GetTemperName(temper);
    }

    /// <summary>
    /// 获取性格描述
    /// </summary>
    public string GetTemperDesc()
    {
        return PokemonMgr.Instance.GetTemperDesc(temper);
    }

    /// <summary>
    /// 获取性格及推荐性格
    /// </summary>
    public string GetTemper()
    {
        // Fills the localized template with the current and recommended temper names; the
        // recommended name is empty when it cannot be resolved.
        return string.Format(Localization.Get("k5189"), this.GetTemperName(), this.GetRecommendTemperName());
    }

    /// <summary>
    /// 获取推荐性格名
    /// </summary>
    public string GetRecommendTemperName()
    {
        var db = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
        if (db == null)
        {
            return string.Empty;
        }
        var recommendTemper = PokemonMgr.Instance.GetTemper(db.recommendTemper);
        if (recommendTemper != null)
        {
            return recommendTemper.GetName();
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取推荐性格描述
    /// </summary>
    public string GetRecommendTemperDesc()
    {
        var db = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
        if (db == null)
        {
            return string.Empty;
        }
        var recommendTemper = PokemonMgr.Instance.GetTemper(db.recommendTemper);
        if (recommendTemper != null)
        {
            return recommendTemper.GetDesc();
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取健康条表现字符串
    /// </summary>
    public string GetHealthBarString()
    {
        return string.Format("{0}/{1}", hp, GetMaxHealth());
    }

    /// <summary>
    /// 获取经验表现字符串
    /// </summary>
    public string GetExpBarString()
    {
        return string.Format("{0}/{1}", GetExp(), GetExpNeed());
    }

    /// <summary>
    /// 显示精灵体力比例
    /// </summary>
    public float GetHealthRate()
    {
        // Max health is recomputed through GetAbility on each call.
        return 1f * hp / GetMaxHealth();
    }

    /// <summary>
    /// 获取最大体力
    /// </summary>
    public int GetMaxHealth()
    {
        // Derived on each call, so changes to level, temper, hashId, stats or the equipped stone
        // take effect at once.
        return GetAbility().health;
    }

    /// <summary>
    /// 显示精灵经验比例
    /// </summary>
    public float GetExpRate()
    {
        return 1f * GetExp() / GetExpNeed();
    }

    /// <summary>
    /// 获取精灵当前经验值
    /// </summary>
    public int GetExp()
    {
        // Reading experience at max level also rewrites it to 1, matching ApplyExpUp.
        if (lv >= MAX_LEVEL && exp != 1)
        {
            exp = 1;
        }
        return exp;
    }

    /// <summary>
    /// 获取下一级所需的经验总值
    /// </summary>
    public int GetExpNeed()
    {
        // At max level this returns exp, which GetExp keeps at 1, so GetExpRate reads 1/1 and the
        // bar shows full.
        if (lv >= MAX_LEVEL)
        {
            return exp;
        }
        return PokemonMgr.Instance.GetExp(GetDatabase().expRare, lv, lv + 1);
    }

    /// <summary>
    /// 返回宠物最高能到的经验值
    /// </summary>
    /// <returns>Int.</returns>
    public int GetMaxExpCanUse()
    {
        if (lv >= MAX_LEVEL)
        {
            return 0;
        }
        // Experience needed from the current level to MAX_LEVEL, capped by the save's exp2.
        // Example: 5000 needed with exp2 at 1200 returns 1200; exp2 is cast to int only when it is
        // the smaller value.
        var exp = PokemonMgr.Instance.GetExp(GetDatabase().expRare, lv, MAX_LEVEL);
        var exp2 = DataManager.I.currData.exp2;
        return exp >= exp2 ? (int)exp2 : exp;
    }

    /// <summary>
    /// 体力是否在满值状态
    /// </summary>
    public bool IsFullHealth()
    {
        // Exact equality, so hp above max after a drop in max health does not count as full.
        return hp == GetMaxHealth();
    }

    /// <summary>
    /// 是否在满PP状态
    /// </summary>
    public bool IsFullPP()
    {
        // True for an empty equipped list; learned skills are not checked.
        for (int i = 0, count = skillEquiped.Count; i < count; i++)
        {
            if (!skillEquiped[i].IsMaxTimes())
                return false;
        }
        return true;
    }

    /// <summary>
    /// 体力和PP是否回复至满值状态
    /// </summary>
    public bool IsFullHpAndPP()
    {
        return IsFullHealth() && IsFullPP();
    }

    /// <summary>
    /// 回满体力
    /// </summary>
    public void ResetHealth()
    {
        hp = GetMaxHealth(); 
    }

    /// <summary>
    /// 回满PP
    /// </summary>
    public void ResetPP()
    {
        // Only equipped skills are refilled.
        for (int i = 0, count = skillEquiped.Count; i < count; i++)
        {
            skillEquiped[i].ResetTimes();
        }
    }

    /// <summary>
    /// 回满PP和体力，同时状态解除
    /// </summary>
    public void ResetHpAndPP()
    {
        ResetHealth();
        ResetPP();
        // The sleep counter is cleared along with the status.
        abnormal = AbnormalState.None;
        sleepCounter = 0;
    }

    /// <summary>
    /// 改变体力
    /// </summary>
    /// <param name="amount"></param>
    public void ChangeHP(int amount)
    {
        // Clamps to 0 through max health. Example: hp 10, max 50 and amount -30 give 0; amount +60
        // gives 50.
        hp = Mathf.Clamp(hp + amount, 0, GetMaxHealth());
    }

    /// <summary>
    /// 改变PP
    /// </summary>
    /// <param name="amount"></param>
    public void ChangePP(int amount)
    {
        for (int i = 0, count = skillEquiped.Count; i < count; i++)
        {
            skillEquiped[i].ChangTimes(amount);
        }
    }

    /// <summary>
    /// 精灵是否已经获取并存储到存档中
    /// </summary>
    public bool IsInBag()
    {
        // This class has no Equals override, so Contains compares references, and a Clone is never
        // found in the bag.
        return DataManager.I.currData.pokemons.Contains(this);
    }

    /// <summary>
    /// 获取当前精灵的能力值
    /// </summary>
    public PokemonAbility GetAbility()
    {
        // Stats come fresh from CaculateAbility on each call. The EffectStone bonus is added only
        // while the application is playing, so edit-mode reads leave it out.
        var ability = CaculateAbility.Get(hashId, temper, lv, individual, struggling);
        if (Application.isPlaying)
        {
            var equipItem = this.GetEquipItem();
            if (equipItem != null)
            {
                var stone = equipItem as EffectStone;
                if (stone != null)
                {
                    stone.ApplyModifyAbility(ability);
                }
            }
        }
        return ability;
    }

    /// <summary>
    /// 返回pkmNode
    /// </summary>
    public PkmNode GetPkmNode()
    {
        // Snapshot of id, level and health at call time; later changes are not reflected.
        return new PkmNode()
        {
            id = hashId,
            curLv = lv,
            curHp = hp,
            maxHp = GetMaxHealth()
        };
    }

    /// <summary>
    /// 当精灵从存档中载入时调用此函数
    /// </summary>
    public void OnLoad()
    {
        //属性
        hp = health;
        // The plain fields are reset after copying, so the values live only in the HideValue
        // fields until OnSave. Calling OnLoad twice without OnSave loads the reset defaults.
        exp = experience;
        lv = level;
        fLv = feedLevel;
        fExp = feedExp;

        //加密
        health = 0;
        experience = 0;
        level = 1;
        feedLevel = 1;
        feedExp = 0;
    }

    /// <summary>
    /// 当精灵要存档时调用此函数
    /// </summary>
    public void OnSave()
    {
        //属性
        health = hp;
        // Copies runtime values into the plain fields that get serialized and leaves the HideValue
        // side untouched, so runtime state is unaffected.
        experience = exp;
        level = lv;
        feedLevel = fLv;
        feedExp = fExp;
    }

    public PokemonData Clone()
    {
        // Copies scalar and backup fields, deep-copies the ability and skill objects, and leaves
        // the private item cache null, so the clone rebuilds its ItemData from itemId on demand.
        PokemonData other = new PokemonData();
        other.hashId = this.hashId;
        other.temper = this.temper;
        other.lv = this.lv;
        other.level = this.level;
        other.health = this.health;
        other.hp = this.hp;
        other.experience = this.experience;
        other.exp = this.exp;
        other.sleepCounter = this.sleepCounter;
        other.abnormal = this.abnormal;
        other.struggling = this.struggling.Clone();
        other.individual = this.individual.Clone();
        other.battleAttribute2 = this.battleAttribute2;
        other.itemId = this.itemId;
        other.feedLevel = this.feedLevel;
        other.fLv = this.fLv;
        other.fExp = this.fExp;
        other.feedExp = this.feedExp;
        other.SuperPokemon = this.SuperPokemon;

        for(int i = 0, count = skillLearned.Count; i < count; i++)
        {
            other.skillLearned.Add(skillLearned[i].Clone());
        }

        for (int i = 0, count = skillEquiped.Count; i < count; i++)
        {
            other.skillEquiped.Add(skillEquiped[i].Clone());
        }
        return other;
    }

    public bool IsSuperEvolved()
    {
        return MonoSingleton<SuperEvolutionDataManager>.Instance.IsSuperEvolved(hashId);
    }

    /// <summary>
    /// 是否已经达成最高饲养级别
    /// </summary>
    public bool IsMaxFeedLevel()
    {
        // The maximum is detected only by fExp exactly equalling the level 10 threshold, the value
        // that CalFeedExp and CalExpUp pin it to on reaching level 10.
        if (fExp == PokemonFeedMgr.GetExp(9))
        {
            return true;
        }
        return false;
    }

    public int GetCurrentFeedLevel()
    {
        return fLv;
    }

    public int GetCurrentFeedExp()
    {
        return fExp;
    }

    /// <summary>
    /// 当前饲养级别的经验比例
    /// </summary>
    public float GetFeedRatio()
    {
        // The threshold for feed level fLv is PokemonFeedMgr.GetExp(fLv - 1), the same indexing
        // that CalFeedExp uses.
        return 1f * fExp / PokemonFeedMgr.GetExp(fLv - 1);
    }

    public string GetFeedRatioString()
    {
        return string.Format("{0}/{1}", fExp, PokemonFeedMgr.GetExp(fLv - 1));
    }
    
    //整理饲养等级
    public void CalFeedExp(int addexp)
    {
        // Once the feed level is maxed, further gains and losses are ignored.
        if (IsMaxFeedLevel() == true) return;
        fExp += addexp;
        // A negative total is clamped to 0 at level 1; at higher levels it steps down through
        // CalExpDown.
        if (fExp < 0)
        {
            if(fLv == 1)
            {
                fExp = 0;
                return;
            }
            else if(fLv > 1)
            {
                CalExpDown();
            }
        }
        // The comparison is strictly greater, so exp equal to the threshold stays at the current
        // level. At level 10 the value is pinned to the cap, which makes IsMaxFeedLevel true.
        if (fExp > PokemonFeedMgr.GetExp(fLv - 1))
        {
            if (fLv == 10)
            {
                fExp = PokemonFeedMgr.GetExp(fLv - 1);
                return;
            }
            else if (fLv < 10)
            {
                CalExpUp();
            }            
        }
    }
    private void CalExpUp()
    {
        int temp = 0;
        // Example: with threshold 100 at level 1, fExp 130 becomes 30 at level 2, and the loop
        // goes on only while the remainder exceeds level 2's threshold.
        while (fExp > PokemonFeedMgr.GetExp(fLv - 1))
        {
            temp = fExp;
            fExp -= PokemonFeedMgr.GetExp(fLv - 1);
            fLv++;
            if (fLv >= 10)
            {
                fExp = PokemonFeedMgr.GetExp(9);
                break;
            }
            // A negative remainder restores the value from before the subtraction and stops the
            // loop.
            if (fExp < 0)
            {
                fExp = temp;
                break;
            }
        }
    }
    private void CalExpDown()
    {
        int temp = 0;
        // Each pass drops one level and adds that level's threshold to the negative amount;
        // reaching level 1 zeroes it. Example: level 3, fExp -20 and a level 2 threshold of 200
        // give level 2 with 180.
        while(fExp < PokemonFeedMgr.GetExp(fLv - 1))
        {
            fLv--;
            temp = fExp;
            fExp += PokemonFeedMgr.GetExp(fLv - 1);
            if(fLv <= 1)
            {
                fExp = 0;
                break;
            }
            if(fExp > 0)
            {
                fExp = PokemonFeedMgr.GetExp(fLv - 1) - Mathf.Abs(temp);
                break;
            }
        }
    }

    /// <summary>
    /// 获取战斗属性2图标名称
    /// </summary>
    public string GetBattleAttriuIconName()
    {
        return BattleAttributeUtil.GetIconName(battleAttribute2);
    }

    public bool GetPokemonSuper(int PokemonID)
    {
        if (PokemonID >= 11001)      // 11001 為超進化編號起始位置
        {
            // Returns true and sets SuperPokemon only for ids 11001 through 11033; other ids
            // return false and leave SuperPokemon unchanged.
            for (int i = 11001; i < 11034; i++)
            {
                if (PokemonID == i)
                {
                    SuperPokemon = true;
                    return SuperPokemon;
                }
            }
            return false;
        }

        return false;
    }
}
