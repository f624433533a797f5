/*
 * Drives a pokemon compositing panel: choosing a main and a paired pokemon, showing gold,
 * compositing-stone and luck-stone counts, and letting the player add luck stones up to a
 * per-level cap. loopscript reads level-banded tables from pokemonCompositionDatamgr and picks a
 * band by the paired pokemon's level. It publishes that band's weighting factor, probability, gold
 * cost and luck-stone cap through static fields, then has pokemonUImgr enable the probability
 * display. Panel_pokemonCompositing finds its widgets by child path, wires their buttons and keeps
 * the luck-stone count in the static LuckStoneAddNum, checked against loopscript's static cap.
 * Each item count adds together two item ids, the base stone and its exchanged form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Its results live in static fields, so every component reads the values from the latest loopBiao
/// call.
/// </summary>
public class loopscript : MonoBehaviour
{
    /// <summary>
    /// 概率计算系数
    /// </summary>
    public static float LvWeightedFactor;
    /// <summary>
    /// 点击合成所需金币
    /// </summary>
    public static int GoldConsume;
    /// <summary>
    /// 合成消耗幸运石最大值
    /// </summary>
    public static int UpupComStoneCount;
    /// <summary>
    /// 概率获取系数
    /// </summary>
    public static int UpComGaiLv = 5;
    /// <summary>
    /// 混编数据
    /// </summary>
    pokemonCompositionDatamgr dataMgr;
    /// <summary>
    /// pokemonUIManager
    /// </summary>
    pokemonUImgr compo_uimgr2;

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // Both components are read from this GameObject; loopBiao depends on Start having run
        // first.
        compo_uimgr2 = GetComponent<pokemonUImgr>();
        dataMgr = transform.GetComponent<pokemonCompositionDatamgr>();
    }
    /// <summary>
    /// 概率计算
    /// </summary>
    public void loopBiao()
    {
        // Band i applies when the level lies strictly between Lv1[i] and Lv2[i], or equals either
        // bound. The loop does not stop on a match, so a later band overwrites an earlier one. For
        // example, with Lv1 {1, 20} and Lv2 {20, 40}, level 20 matches band 0 and then band 1, and
        // ends with band 1.
        for (int i = 0; i < dataMgr.GetPokemonComLv2().Length - 1; i++)
        {
            if (dataMgr.GetPokemonComLv1()[i] < pokemonUImgr.pairPoke.lv && pokemonUImgr.pairPoke.lv < dataMgr.GetPokemonComLv2()[i])
            {
                LvWeightedFactor = dataMgr.GetLvWeightedFactor()[i];
                UpComGaiLv = dataMgr.GetUpComProbability()[i];
                GoldConsume = dataMgr.GetGoldConsume()[i];
                UpupComStoneCount = dataMgr.GetUpComStoneMax()[i];
            }
            else
            {
                // Level 100 is tested only when band i's strict range misses. It takes the last
                // table entry and ends the loop.
                if (pokemonUImgr.pairPoke.lv == 100)
                {
                    LvWeightedFactor = dataMgr.GetLvWeightedFactor()[dataMgr.GetPokemonComLv2().Length - 1];
                    UpComGaiLv = dataMgr.GetUpComProbability()[dataMgr.GetPokemonComLv2().Length - 1];
                    GoldConsume = dataMgr.GetGoldConsume()[dataMgr.GetPokemonComLv2().Length - 1];
                    UpupComStoneCount = dataMgr.GetUpComStoneMax()[dataMgr.GetPokemonComLv2().Length - 1];
                    break;
                }
                else if (pokemonUImgr.pairPoke.lv == dataMgr.GetPokemonComLv1()[i] || pokemonUImgr.pairPoke.lv == dataMgr.GetPokemonComLv2()[i])
                {
                    LvWeightedFactor = dataMgr.GetLvWeightedFactor()[i];
                    UpComGaiLv = dataMgr.GetUpComProbability()[i];
                    GoldConsume = dataMgr.GetGoldConsume()[i];
                    UpupComStoneCount = dataMgr.GetUpComStoneMax()[i];
                }
            }
        }
        // The probability display is enabled only after all four statics have been set.
        compo_uimgr2.EnableProbabilty();
    }
}
/// <summary>
/// Holds the compositing panel's widgets, button handlers and item-count labels.
/// </summary>
public class Panel_pokemonCompositing : MonoBehaviour
{
    /// <summary>
    /// 关闭面板按钮
    /// </summary>
    private GameObject exit;
    /// <summary>
    /// 说明按钮
    /// </summary>
    private GameObject help;
    /// <summary>
    /// 说明文本
    /// </summary>
    private GameObject comPositingHelp;
    /// <summary>
    /// 混合精灵按钮
    /// </summary>
    private GameObject addevles;
    /// <summary>
    /// 被混合精灵按钮
    /// </summary>
    private GameObject addevlesPair;
    /// <summary>
    /// 当前金币数量
    /// </summary>
    private GameObject GoldNum;
    /// <summary>
    /// 合成消耗的金币数量
    /// </summary>
    private GameObject DynamicGoldNum;
    /// <summary>
    /// 精灵选择界面
    /// </summary>
    private Action<List<PokemonData>> ActionPokemon;
    /// <summary>
    /// 精灵类型
    /// </summary>
    public static int Elves;
    /// <summary>
    /// 存档数据
    /// </summary>
    private GameData curData;
    /// <summary>
    /// + 幸运石按钮
    /// </summary>
    private GameObject jia;
    /// <summary>
    /// - 幸运石按钮
    /// </summary>
    private GameObject jian;
    /// <summary>
    /// 主精灵+号按钮
    /// </summary>
    private GameObject AddmainPokemonSprite;
    /// <summary>
    /// 副精灵+号按钮
    /// </summary>
    private GameObject AddPairPokemonSprite;
    /// <summary>
    /// 幸运石数量文本
    /// </summary>
    private UILabel UpComStoneLb;
    /// <summary>
    /// 幸运石添加数量
    /// </summary>
    public static int LuckStoneAddNum;
    /// <summary>
    /// 面板呼出开关
    /// </summary>
    public static bool ComPositonPanelBtn;
    /// <summary>
    /// 面板ui管理器
    /// </summary>
    pokemonUImgr compo_uimgr;
    /// <summary>
    /// 合成石ID
    /// </summary>
    int CompoStoneID = 3109;
    /// <summary>
    /// 合成石兑换后ID
    /// </summary>
    int CompoStoneID2 = 3113;
    /// <summary>
    /// 幸运石ID
    /// </summary>
    int LuckStoneID = 3108;
    /// <summary>
    /// 幸运石兑换后ID
    /// </summary>
    int LuckStoneID2 = 3112;

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // Each open resets the luck-stone count to 0. Every path below must exist in the prefab,
        // because a missing child makes Find return null and the .gameObject access throws.
        compo_uimgr = GetComponent<pokemonUImgr>();
        ComPositonPanelBtn = true;
        LuckStoneAddNum = 0;
        ActionPokemon = GetPokemon;
        exit = transform.Find("root/exitBtn").gameObject;
        help = transform.Find("root/helpBtn").gameObject;
        comPositingHelp = transform.Find("root/CompositingHelp").gameObject;
        addevles = transform.Find("root/Round floor/round1/Pokmon").gameObject;
        addevlesPair = transform.Find("root/Round floor/round2/Pokmon").gameObject;
        GoldNum = transform.Find("root/btmUI/LbBg2/Lb").gameObject;

        UpComStoneLb = transform.Find("root/Round floor/round5/btnUI/Lb").GetComponent<UILabel>();
        // The [b] tags are NGUI bold markup; the label starts at a count of zero.
        UpComStoneLb.text = "[b]" + Localization.Get("k70106") + " X0[/b]";
        jia = transform.Find("root/Round floor/round5/jia").gameObject;
        jian = transform.Find("root/Round floor/round5/jian").gameObject;
        AddmainPokemonSprite = transform.Find("root/Round floor/round1/AddElves").gameObject;
        AddPairPokemonSprite = transform.Find("root/Round floor/round2/AddElves").gameObject;
        DynamicGoldNum = transform.Find("root/Round floor/round4/btnUI/Lb").gameObject;

        // curData is cached for the stone counts, while the gold methods read DataManager again on
        // each call.
        curData = DataManager.I.currData;

        UIEventListener.Get(exit).onClick = exitPanel;
        UIEventListener.Get(help).onClick = helpBtn;
        UIEventListener.Get(addevles).onClick = EvlesAdd;
        UIEventListener.Get(addevlesPair).onClick = PairEvlesAdd;
        UIEventListener.Get(jia).onClick = AddUpComStone;
        UIEventListener.Get(jian).onClick = minusUpComStone;
        UIEventListener.Get(AddmainPokemonSprite).onClick = EvlesAdd;
        UIEventListener.Get(AddPairPokemonSprite).onClick = PairEvlesAdd;
        FirstShowGold();
        GetComStone();
        GetUpComStone();
    }
    /// <summary>
    /// 退出面板按钮
    /// </summary>
    /// <param name="go">退出面板按钮</param>
    public void exitPanel(GameObject go)
    {
        // Destroy takes effect at the end of the frame, so the lines after it still run. They
        // clear the static selections on pokemonUImgr and give control back.
        Destroy(gameObject);
        pokemonUImgr.mainPoke = null;
        pokemonUImgr.pairPoke = null;
        GameUIControl.Instance.AllowControl();
        ComPositonPanelBtn = false;
    }
    /// <summary>
    /// 说明按钮
    /// </summary>
    /// <param name="go">说明按钮</param>
    public void helpBtn(GameObject go)
    {
        comPositingHelp.SetActive(true);
    }
    /// <summary>
    /// 混合精灵添加列表按钮
    /// </summary>
    /// <param name="go">添加列表按钮</param>
    public void EvlesAdd(GameObject go)
    {
        // Elves records which slot the selection panel is filling, 1 for main and 2 for paired.
        // The chosen pokemon are delivered through ActionPokemon, which points to GetPokemon.
        Elves = 1;
        GameUIControl.Instance.LoadUINP(GameUIType.Backpack_SelectPanel, ca => ca.GetComponent<Panel_Backpack_SelectPanel>().ShowSelectPokemonPanel(ActionPokemon));
    }
    /// <summary>
    /// 被混合神灵添加列表
    /// </summary>
    /// <param name="go">添加按钮</param>
    public void PairEvlesAdd(GameObject go)
    {
        Elves = 2;
        GameUIControl.Instance.LoadUINP(GameUIType.Backpack_SelectPanel, ca => ca.GetComponent<Panel_Backpack_SelectPanel>().ShowSelectPokemonPanel(ActionPokemon));
    }
    /// <summary>
    /// 接收精灵
    /// </summary>
    /// <param name="go">精灵</param>
    public void GetPokemon(List<PokemonData> go)
    {
    }
    /// <summary>
    /// 显示存档金币
    /// </summary>
    void FirstShowGold()
    {
        GameData Data = DataManager.I.currData;
        UILabel GoldNumLab = GoldNum.GetComponent<UILabel>();
        GoldNumLab.text = Convert.ToString(Data.GetGold());
    }
    /// <summary>
    /// 动态显示金币
    /// </summary>
    public void GetMyGold()
    {
        GameData Data = DataManager.I.currData;
        UILabel GoldNumLab = GoldNum.GetComponent<UILabel>();
        GoldNumLab.text = Convert.ToString(Data.GetGold());
        UILabel DynamicGoldNumLab = DynamicGoldNum.GetComponent<UILabel>();
        // Unity Color takes components from 0 to 1, so each 0–255 value is divided by 255;
        // GetComStone uses the same color for a stone shortfall.
        DynamicGoldNumLab.color = new Color(244.0f / 255, 151.0f / 255, 11.0f / 255, 1);
    }
    /// <summary>
    /// 获取幸运石数量
    /// </summary>
    public void GetUpComStone()
    {
        UILabel UpStone = transform.Find("root/btmUI/LbBg1/Lb").GetComponent<UILabel>();
        // Luck stones are counted as the base id plus the exchanged id.
        UpStone.text = Convert.ToString(curData.GetItemAmount(LuckStoneID, false) + curData.GetItemAmount(LuckStoneID2, false));
    }
    /// <summary>
    /// 获取合成石数量
    /// </summary>
    public void GetComStone()
    {
        UILabel ComStone = transform.Find("root/btmUI/LbBg3/Lb").GetComponent<UILabel>();
        ComStone.text = Convert.ToString(curData.GetItemAmount(CompoStoneID, false) + curData.GetItemAmount(CompoStoneID2, false));
        // Below 10 compositing stones, the label shows the count over 10 in the highlight color.
        // For example, 7 stones gives "[b]7[/b][b]/10[/b]". At 10 or more it shows the localized
        // text with X10.
        if (curData.GetItemAmount(CompoStoneID, false) + curData.GetItemAmount(CompoStoneID2, false) < 10)
        {
            UILabel ableToCompoStone = transform.Find("root/Round floor/round3/btnUI/Lb").GetComponent<UILabel>();
            ableToCompoStone.text = "[b]" + Convert.ToString(curData.GetItemAmount(CompoStoneID, false) + curData.GetItemAmount(CompoStoneID2, false) + "[/b]" + "[b]/10[/b]");
            ableToCompoStone.color = new Color(244.0f / 255, 151.0f / 255, 11.0f / 255, 1);
        }
        else
        {
           UILabel ableToCompoStone = transform.Find("root/Round floor/round3/btnUI/Lb").GetComponent<UILabel>();
            ableToCompoStone.text = "[b]" + Localization.Get("k70107") + "[/b]" + " X10";
        }
    }
    /// <summary>
    /// 概率添加幸运石一
    /// </summary>
    /// <param name="go">概率添加幸运石一</param>
    public void AddUpComStone(GameObject go)
    {
        List<ItemData> LuckStoneData = curData.GetItems(LuckStoneID);
        List<ItemData> LuckStoneData2 = curData.GetItems(LuckStoneID2);
        // The add goes ahead when either id has an item list, and then only if the summed amount
        // is positive.
        if (LuckStoneData != null || LuckStoneData2!= null)
        {
            int LuckStoneAmount = curData.GetItemAmount(LuckStoneID, false) + curData.GetItemAmount(LuckStoneID2, false);
            if (LuckStoneAmount > 0)
            {
                // Above the cap the press is ignored without a message, and exactly at the cap
                // neither branch below runs. For example, with a cap of 3 and 5 stones, presses go
                // 1, 2, 3 and then do nothing; with a cap of 3 and 2 stones, the third press shows
                // the shortage box.
                if (LuckStoneAddNum > loopscript.UpupComStoneCount)
                {
                    return;
                }
                if (LuckStoneAddNum < loopscript.UpupComStoneCount && LuckStoneAddNum < LuckStoneAmount )
                {
                    LuckStoneAddNum += 1;
                    UpComStoneLb.text = "[b]" + Localization.Get("k70106") + " X" + Convert.ToString(LuckStoneAddNum) +"[/b]";
                    // The probability display is refreshed with the new stone count.
                    compo_uimgr.ShowProbabilty(LuckStoneAddNum);
                }
                else if (LuckStoneAddNum < loopscript.UpupComStoneCount && LuckStoneAmount - LuckStoneAddNum <= 0)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051009"));
                }
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051009"));
            }
        }
        else
        {
            Debug.Log("没有增强石");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051009"));
        }
    }
    /// <summary>
    /// 概率减幸运石一
    /// </summary>
    /// <param name="go">概率减幸运石一</param>
    public void minusUpComStone(GameObject go)
    {
        // The count never goes below zero; at zero the press only logs.
        if (LuckStoneAddNum > 0)
        {
            LuckStoneAddNum -= 1;
            UpComStoneLb.text = "[b]" + Localization.Get("k70106") + " X" + Convert.ToString(LuckStoneAddNum)  + "[/b]";
            compo_uimgr.ShowProbabilty(LuckStoneAddNum);
        }
        else
        {
            Debug.Log("没有添加增强石");
        }
    }
    /// <summary>
    /// 幸运石减加按钮禁止事件
    /// </summary>
    public void BanUpStone()
    {
        // Disabling the colliders stops the plus and minus buttons from receiving clicks until
        // ReUpStone turns them back on.
        jia.GetComponent<Collider>().enabled = false;
        jian.GetComponent<Collider>().enabled = false;
    }
    /// <summary>
    /// 幸运石减加按钮开启
    /// </summary>
    public void ReUpStone()
    {
        jia.GetComponent<Collider>().enabled = true;
        jian.GetComponent<Collider>().enabled = true;
    }
}
