/*
 * Collects the outcome of one battle: the winning side, captured pokemon, gathered npc keys,
 * rewards as id and amount lists, and per-pokemon level, experience, skill and level-up records.
 * CaculateExpInfos turns each UIInfo's before and after values into a run of ExpInfo bars for the
 * level-up animation. The query methods test the capture and skill lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用来存放战斗结果信息的基础类
/// </summary>
public class BattleResult
{
    // 左边是否赢了
    public bool leftWinner = false;
    //pkm信息
    public List<PokemonData> newPokemons = new List<PokemonData>();
    //采集npckey
    public List<string> npcKeys = new List<string>();

    //奖励列表
    public List<int> awardIds = new List<int>();
    public List<int> awardAmounts = new List<int>();

    //宠物等级和经验的变化情况(要播放升级动画的根据此类中的内容进行)
    public List<UIInfo> baseInfo = new List<UIInfo>();

    //获得了何种技能(目标pkm上的新技能list)
    public List<GetNewSkillUIInfo> newSkInfo = new List<GetNewSkillUIInfo>();

    // 普通宠物升级信息  直接影响结算界面
    public List<LvUpInfo> lvUpInfo = new List<LvUpInfo>();


    //计算经验的变化情况
    public void CaculateExpInfos()
    {
        // Appends to each uiInfo.expInfos without clearing it, so every call adds another full set
        // of bars.
        for (int i = 0, c = baseInfo.Count; i < c; i++)
        {
            var uiInfo = baseInfo[i];
            // For a level-up from 5 to 8 this adds four bars: level 5 from oldExp of expMaxOld,
            // levels 6 and 7 as full bars, then level 8 at curExp of expMax.
            if (uiInfo.LevelUped())
            {
                var info = new ExpInfo();
                info.curLv = uiInfo.oldLevel;
                info.curExp = uiInfo.oldExp;
                info.maxExp = uiInfo.expMaxOld;
                uiInfo.expInfos.Add(info);

                var mgr = PokemonMgr.Instance;
                for (int lv = uiInfo.oldLevel + 1, m = uiInfo.newLevel; lv < m; lv++)
                {
                    // If the pokemon id is missing from the table, the in-between levels are
                    // skipped, leaving only the first and last bars.
                    var data = mgr.GetPokemonDataInDB(uiInfo.pkmId);
                    if (data != null)
                    {
                        int exp = mgr.GetExp(data.expRare, lv, lv + 1);
                        info = new ExpInfo();
                        info.curLv = lv;
                        info.curExp = exp;
                        info.maxExp = exp;
                        uiInfo.expInfos.Add(info);
                    }
                }

                info = new ExpInfo();
                info.curLv = uiInfo.newLevel;
                info.curExp = uiInfo.curExp;
                info.maxExp = uiInfo.expMax;
                uiInfo.expInfos.Add(info);
            }
            else
            {
                // Without a level-up a single bar is added at oldLevel, showing the new curExp
                // against expMax.
                var info = new ExpInfo();
                info.curLv = uiInfo.oldLevel;
                info.curExp = uiInfo.curExp;
                info.maxExp = uiInfo.expMax;
                uiInfo.expInfos.Add(info);
            }
        }
    }

    /// <summary>
    /// 捕获成功的包装
    /// </summary>
    /// <returns>被捕获的精灵的数据</returns>
    public PokemonData CapturedPokemon()
    {
        // Throws on an empty list, so check IsCapturePokemon first; with several captures only the
        // first is returned.
        return newPokemons[0];
    }

    /// <summary>
    /// 抓到的数量大于1
    /// </summary>
    /// <returns></returns>
    public bool IsCaptureTooMore()
    {
        return newPokemons.Count > 1;
    }

    /// <summary>
    /// 判断是否捕获了精灵
    /// </summary>
    /// <returns></returns>
    public bool IsCapturePokemon()
    {
        return newPokemons.Count > 0;
    }

    /// <summary>
    /// 是否有新的招式
    /// </summary>
    /// <returns></returns>
    public bool IsGetNewSkill()
    {
        return newSkInfo.Count > 0;
    }
}
