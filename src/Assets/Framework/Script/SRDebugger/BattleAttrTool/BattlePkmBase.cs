/*
 * Holds one battle creature's state for a battle attribute tool: health, level, elemental
 * attributes, status, skills, stat ranks and active buffs. Buff queries all scan allBuffs by
 * hashId, and the icon methods merge rank icons, buff icons and a status icon for the health-bar
 * controller. A single buff effect object is created once, then shown or hidden, and Release tears
 * down skills, controller, cached buffs, that effect and the image texture. CacheAllBuffs must run
 * before PopBuff, which drains a copy of the buff list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePkmBase
{
    /// <summary>
    /// The buff effect object; at most one exists per creature, created by MakeBFx and destroyed in
    /// Release.
    /// </summary>
    private GameObject bfx;
    protected ModifyRanks modifyRanks = new ModifyRanks();
    protected List<BattleBuff> allBuffs = new List<BattleBuff>();
    /// <summary>
    /// Snapshot of allBuffs filled by CacheAllBuffs and emptied front-first by PopBuff.
    /// </summary>
    private List<BattleBuff> cacheBuffs = new List<BattleBuff>();
    public int hashId { get; protected set; }
    public bool teamLeft { get; protected set; }
    public bool deaded { get { return health <= 0; } }
    public HideValue health { get; protected set; }
    public HideValue maxHealth { get; protected set; }
    public int hpShield;
    /// <summary>
    /// Both flags compare the current health against a share of maxHealth, e.g. 49 of 100 is below
    /// half but not below a quarter.
    /// </summary>
    public bool lessThanHalfHp { get { return health < maxHealth / 2; } }
    public bool lessThanQuarterHp { get { return health < maxHealth / 4; } }
    public AbnormalState abnormal { get; protected set; }
    public int level { get; protected set; }
    public bool inBag { get; protected set; }
    public int inBagIndex { get; protected set; }
    public int sceneIndex { get; protected set; }
    public List<SkillData> skills { get; protected set; }
    public string icon { get; protected set; }
    public string image { get; protected set; }
    public string pkmName { get; protected set; }
    /// <summary>
    /// True only when both attribute values fall in 1 to 10, e.g. attribute 3 with attribute2 0
    /// gives false.
    /// </summary>
    public bool doubleAttribue
    {
        get
        {
            return (attribute > 0 && attribute < 11 && attribute2 > 0 && attribute2 < 11);
        }
    }
    public int attribute { get; protected set; }
    public int attribute2 { get; protected set; }
    public FightElvesControl controller { get; protected set; }
    public int sleepCounter { get; set; }
    public bool actionAble { get; set; }
    public bool skillAble { get; set; }
    public bool switchAble { get; set; }
    public bool isBeAtk { get; set; }
    protected PokemonAbility ability;
    /// <summary>
    /// Does nothing if an effect already exists, so a later call with a different prefab name keeps
    /// the first effect.
    /// </summary>
    protected void MakeBFx(string bfxName)
    {
        if (bfx != null)
        {
            return;
        }
        bfx = GameObject.Instantiate<GameObject>(BattleBuffMgr.Instance.GetPrefab(bfxName));
        var trans = bfx.transform;
        // Every direct child of the new instance is switched on, whatever its state in the prefab.
        for (int i = 0, imax = trans.childCount; i < imax; i++)
        { trans.GetChild(i).gameObject.SetActive(true); }
    }
    /// <summary>
    /// Moves the effect to the given world position, turns it on and resets its shaders; it does
    /// nothing before MakeBFx has run.
    /// </summary>
    protected void ShowBFx(Vector3 worldPos)
    {
        if (bfx == null)
        {
            return;
        }
        bfx.transform.position = worldPos;
        bfx.SetActive(true);
        UnifiedChange.ResetShader(bfx.transform);
    }
    protected void HideBFx()
    {
        if (bfx == null)
        {
            return;
        }
        bfx.SetActive(false);
    }
    public const int TexGroupId = 15999;
    protected virtual void ForceEndAllBuffs() { }

    /// <summary>
    /// 释放资源
    /// </summary>
    public virtual void Release()
    {
        if (skills != null)
        {
            skills.Clear();
            skills = null;
        }
        if (controller != null)
        {
            controller = null;
        }
        ReleaseCacheBuffs();
        ReleaseBFx();
        // ForceEndAllBuffs is an empty hook here, so subclasses decide what ending the buffs
        // means.
        ForceEndAllBuffs();

        // The texture manager instance is checked first, and image is unloaded from the TexGroupId
        // group.
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(image, TexGroupId);
    }

    private void ReleaseBFx()
    {
        if (bfx != null)
        {
            GameObject.Destroy(bfx);
            bfx = null;
        }
    }

    private void ReleaseCacheBuffs()
    {
        cacheBuffs.Clear();
    }

    /// <summary>
    /// Merges two icon lists with x before y, dropping null or empty names and duplicates, e.g. x =
    /// [a, ""] and y = [a, b] gives [a, b]; neither list may be null.
    /// </summary>
    protected List<string> CombineIconNameList(List<string> x, List<string> y)
    {
        List<string> newList = new List<string>();
        for (int i = 0, imax = x.Count; i < imax; i++)
        {

            string s = x[i];
            if (!string.IsNullOrEmpty(s))
            {
                if (!newList.Contains(s))
                {
                    newList.Add(s);
                }
            }
        }
        for (int i = 0, imax = y.Count; i < imax; i++)
        {
            string s = y[i];
            if (!string.IsNullOrEmpty(s))
            {
                if (!newList.Contains(s))
                {
                    newList.Add(s);
                }
            }
        }
        return newList;
    }

    public void ForceDead()
    {
        health = 0;
    }
    /// <summary>
    /// Gathers every buff's iconNames into one list in buff order, skipping empty names and any
    /// name already added.
    /// </summary>
    private List<string> GetBuffIcons()
    {
        var newList = new List<string>();
        for (int i = 0, imax = allBuffs.Count; i < imax; i++)
        {
            BattleBuff b = allBuffs[i];
            List<string> icons = b.iconNames;
            for (int j = 0, jmax = icons.Count; j < jmax; j++)
            {
                string s = icons[j];
                if (!string.IsNullOrEmpty(s))
                {
                    if (!newList.Contains(s))
                    {
                        newList.Add(s);
                    }
                }
            }
        }
        return newList;
    }
    /// <summary>
    /// Skips the refresh when there is no controller, the creature is in the bag or it is dead;
    /// otherwise sends the status icon plus rank icons followed by buff icons.
    /// </summary>
    public void UpdateIconsUnderHPBar()
    {
        FightElvesControl c = controller;
        if (c == null || inBag || deaded)
        {
            return;
        }
        c.RefreshIcons(GetAbnIcon(), CombineIconNameList(modifyRanks.GetIcons(), GetBuffIcons()));
    }
    public ModifyRanks GetModifyRanks()
    {
        return modifyRanks;
    }
    public PokemonAbility GetPkmAbilty()
    {
        return ability;
    }

    /// <summary>
    /// Each IsInBuffs overload builds a fresh list by matching hashId, so the out list is empty but
    /// not null when nothing matches.
    /// </summary>
    protected bool IsInBuffs(int buffId, out List<BattleBuff> list)
    {
        list = GetBuffs(buffId);
        return list.Count > 0;
    }
    protected bool IsInBuffs(List<int> buffIds)
    {
        return GetBuffs(buffIds).Count > 0;
    }
    protected bool IsInBuffs(List<int> buffIds, out List<BattleBuff> list)
    {
        list = GetBuffs(buffIds);
        return list.Count > 0;
    }
    public bool IsInBuffs(int buffId)
    {
        return GetBuffs(buffId).Count > 0;
    }
    /// <summary>
    /// Sums GetPower over all active buffs; with no buffs the result is 0.
    /// </summary>
    public int GetSkillPowerUpFromBuff()
    {
        int dummy = 0;
        for (int i = 0, imax = allBuffs.Count; i < imax; i++)
        {
            dummy += allBuffs[i].GetPower();
        }
        return dummy;
    }
    private List<BattleBuff> GetBuffs(int buffId)
    {
        List<BattleBuff> list = new List<BattleBuff>();
        for (int i = 0, imax = allBuffs.Count; i < imax; i++)
        {
            BattleBuff b = allBuffs[i];
            if (b.hashId == buffId)
            {
                list.Add(b);
            }
        }
        return list;
    }
    private List<BattleBuff> GetBuffs(List<int> buffIds)
    {
        List<BattleBuff> list = new List<BattleBuff>();
        for (int i = 0, imax = allBuffs.Count; i < imax; i++)
        {
            BattleBuff b = allBuffs[i];
            if (buffIds.Contains(b.hashId))
            {
                list.Add(b);
            }
        }
        return list;
    }

    /// <summary>
    /// Maps the five listed abnormal states to icon names; any other state returns an empty string.
    /// </summary>
    private string GetAbnIcon()
    {
        switch (abnormal)
        {
            case AbnormalState.Palsy:
                return "1 mabi";
            case AbnormalState.Poisoning:
                return "1 zhongdu";
            case AbnormalState.Sleep:
                return "1 shuimian";
            case AbnormalState.Frozen:
                return "1 bingdong";
            case AbnormalState.Burn:
                return "1 shaoshang";
            default:
                break;
        }
        return string.Empty;
    }
    /// <summary>
    /// The 1f factor keeps the quotient fractional, e.g. 30 health of 120 gives 0.25.
    /// </summary>
    public float GetHealthRate()
    {
        return 1f * health / maxHealth;
    }

    protected void CacheAllBuffs()
    {
        cacheBuffs.Clear();
        cacheBuffs.AddRange(allBuffs);
    }
    /// <summary>
    /// Takes buffs from the front of the snapshot, so they come out in the order allBuffs held
    /// them; returns false once the snapshot is empty.
    /// </summary>
    protected bool PopBuff(out BattleBuff buff)
    {
        buff = null;

        bool ret = cacheBuffs.Count > 0;
        if (ret)
        {
            buff = cacheBuffs[0];
            cacheBuffs.RemoveAt(0);
        }
        return ret;
    }
    /// <summary>
    /// Twelve multipliers, all starting at 1f.
    /// </summary>
    public float[] appendNum = { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };

    public Dictionary<int, BattleProp> changgeSkillAttr = new Dictionary<int, BattleProp>();

    public List<Dictionary<int, BattleProp>> changeSkillAttrBuffList = new List<Dictionary<int, BattleProp>>();
    public UIPkmNotInBag GetUIPkmNotInBag()
    {
        UIPkmNotInBag pkm = new UIPkmNotInBag();
        pkm.level = level;
        pkm.attribute = attribute;
        pkm.attribute2 = attribute2;
        pkm.hp = (int)health;
        pkm.hp = (int)health;
        pkm.maxHp = (int)maxHealth;
        pkm.pkmIcon = icon;
        pkm.pkmName = pkmName;
        pkm.teamLeft = teamLeft;
        return pkm;
    }
    public UIPkmInBag GetUIPkmInBag()
    {
        UIPkmInBag pkm = new UIPkmInBag();
        pkm.inBagIndex = inBagIndex;
        pkm.level = level;
        pkm.attribute = attribute;
        pkm.attribute2 = attribute2;
        // A health of 0 yields a rate of 0 without any division.
        pkm.hpRate = health == 0 ? 0 : 1f * health / maxHealth;
        pkm.pkmIcon = icon;
        pkm.pkmName = pkmName;
        pkm.teamLeft = teamLeft;
        return pkm;
    }
}
