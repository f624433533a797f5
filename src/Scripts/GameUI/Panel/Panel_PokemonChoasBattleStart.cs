/*
 * Runs the chaos-battle lobby in three views: a start view that checks the roster, a two-second VS
 * animation view, and a lineup view where the player can reroll their own team with gold or
 * diamonds before fighting. Team ids are drawn without repeats from fixed id ranges into
 * selfpokeid and enemypokeid. SetPokemonData resolves those ids through PokemonMgr into icons,
 * attribute sprites and image names, and BattleStartBtnClick hands them to BattleMgr. The win
 * streak lives in the PokemonChoasBattleMgr singleton, so it outlives this panel: a win raises it,
 * keeps the best count in the save data and reloads the panel straight onto the lineup view, while
 * a loss resets it. The reward record, a reward-row view and a ScriptableObject that finds a
 * reward by win count sit alongside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 宝可梦混战对战开始Panel
/// </summary>
public class Panel_PokemonChoasBattleStart : MonoBehaviour
{
    #region SerializeField

    /// <summary>
    /// 宝可梦组合对战准备Panel包含对决按钮和返回按钮
    /// </summary>
    [SerializeField]
    private GameObject UI1;

    /// <summary>
    /// 宝可梦组合对战对决动画Panel
    /// </summary>
    [SerializeField]
    private GameObject UI2;

    /// <summary>
    /// 宝可梦组合对战对决结果Panel
    /// </summary>
    [SerializeField]
    private GameObject UI3;

    /// <summary>
    /// 前往对战按钮
    /// </summary>
    [SerializeField]
    private GameObject gotoChoasbattleBtn;

    /// <summary>
    /// 返回主页按钮
    /// </summary>
    [SerializeField]
    private GameObject returnBtn;

    /// <summary>
    /// 胜利次数
    /// </summary>
    [SerializeField]
    private UILabel victoriesed;

    /// <summary>
    /// 当前胜场次数
    /// </summary>
    [SerializeField]
    private UILabel currentVictories;
    /// <summary>
    /// 敌方Icon列表
    /// </summary>
    [SerializeField]
    private List<UITexture> enemyPokeIcon;

    /// <summary>
    /// 敌方属性Icon列表
    /// </summary>
    [SerializeField]
    private List<UISprite> enemyPokeAttribute;

    /// <summary>
    /// 自身Icon列表
    /// </summary>
    [SerializeField]
    private List<UITexture> selfPokeIcon;

    /// <summary>
    /// 自身属性Icon列表
    /// </summary>
    [SerializeField]
    private List<UISprite> selfPokeAttribute;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    [SerializeField]
    private GameObject closeBtn;

    /// <summary>
    /// 金币刷新按钮
    /// </summary>
    [SerializeField]
    private GameObject goldRefreshBtn;

    /// <summary>
    /// 钻石刷新按钮
    /// </summary>
    [SerializeField]
    private GameObject diamondRefreshBtn;

    /// <summary>
    /// 开始战斗按钮
    /// </summary>
    [SerializeField]
    private GameObject battleStartBtn;

    /// <summary>
    /// VS发光特效
    /// </summary>
    [SerializeField]
    private ParticleSystem circleeffect;

    /// <summary>
    /// 刷新需要消耗的金币数量
    /// </summary>
    [SerializeField]
    private UILabel labGold;
    #endregion

    #region Priva
    /// <summary>
    /// 自方宝可梦最小编号
    /// </summary>
    private const int minNumSelf = 4001;

    /// <summary>
    /// 自方宝可梦最大编号
    /// </summary>
    private const int maxNumSelf = 4028;

    /// <summary>
    /// 自方宝可梦特殊编号
    /// </summary>
    private const int spNumSelf = 4032;

    /// <summary>
    /// 敌方宝可梦最小编号
    /// </summary>
    private const int minNumEnemy = 5001;

    /// <summary>
    /// 敌方宝可梦最大编号
    /// </summary>
    private const int maxNumEnemy = 5028;

    /// <summary>
    /// 图集ID
    /// </summary>
    private const int TexGroupId = 666;

    /// <summary>
    /// Gold cost of a gold refresh at a streak of zero; GetGoldNeed adds 50 for each current win.
    /// </summary>
    private const int baseGold = 500;

    /// <summary>
    /// 自方宝可梦pokemonId
    /// </summary>
    private List<int> selfpokeid = new List<int>();

    /// <summary>
    /// 神兽宝可梦ID列表
    /// </summary>
    private List<int> godPkmAiIds;

    /// <summary>
    /// 敌方宝可梦pokemonId
    /// </summary>
    private List<int> enemypokeid = new List<int>();

    /// <summary>
    /// 自身宝可梦属性列表
    /// </summary>
    private List<string> selfPkmImgs = new List<string>();

    /// <summary>
    /// 敌方宝可梦属性列表
    /// </summary>
    private List<string> enemyPkmImgs = new List<string>();
    #endregion

    #region Unity lifecycle

    void Awake()
    {
        // Awake fills the god list before any button can draw from it; the default list includes
        // spNumSelf, so that id can only appear through a god draw.
        godPkmAiIds = new List<int> { 4029, 4030, 4031, spNumSelf };
        if (InstanceHolder.IsVersion2())
        {
            // On version 2 the whole list is replaced, not extended.
            godPkmAiIds = new List<int> { 4033, 4034, 4035, 4036 };
        }
    }

    // Use this for initialization
    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        OnStart();
    }

    /// <summary>
    /// UI销毁时
    /// </summary>
    void OnDestroy()
    {
        selfPokeIcon.Clear();
        enemyPokeIcon.Clear();
    }

    /// <summary>
    /// Wires all six buttons and fills the labels: victoriesed shows the best count kept in the
    /// save data and currentVictories shows the live streak from the manager, so a panel reloaded
    /// after a win shows updated numbers.
    /// </summary>
    void OnStart()
    {
        //前往混战按钮事件
        UIEventListener.Get(gotoChoasbattleBtn).onClick = GotoChoasBattleBtnClick;
        UIEventListener.Get(returnBtn).onClick = ReturnBtnClick;
        UIEventListener.Get(closeBtn).onClick = CloseBtnClick;
        UIEventListener.Get(goldRefreshBtn).onClick = GoldRefreshBtnClick;
        UIEventListener.Get(diamondRefreshBtn).onClick = DiamondRefreshBtnClick;
        UIEventListener.Get(battleStartBtn).onClick = BattleStartBtnClick;
        victoriesed.text = DataManager.I.currData.PokemonChoasBattleVictoried.ToString();
        currentVictories.text = MonoSingleton<PokemonChoasBattleMgr>.Instance.victory.ToString();
        UpdateGoldLabel();
    }
    #endregion

    #region Event response
    void UpdateGoldLabel()
    {
        labGold.text = GetGoldNeed().ToString();
    }

    /// <summary>
    /// The cost follows the live streak. For example, a streak of 3 gives 500 + 50 * 3 = 650 gold.
    /// </summary>
    int GetGoldNeed()
    {
        // 每场胜利金币消耗涨价
        // 基础500，连胜后每场胜利+50块
        return baseGold + 50 * MonoSingleton<PokemonChoasBattleMgr>.Instance.victory;
    }
    /// <summary>
    /// 开始界面前往按钮事件
    /// </summary>
    void GotoChoasBattleBtnClick(GameObject go)
    {
        // The achievement call runs on every click, even when the roster check below fails.
        MonoSingleton<AchievementTool>.Instance.CatchPkmBrawl();
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // FitCondition needs at least three owned pokemon at level 60 or higher.
        if (FitCondition())
        {
            UI1.SetActive(false);
            UnifiedChange.ResetShader(circleeffect.transform);
            UI2.SetActive(true);
            // Both teams are drawn while the VS view is playing, so the lineup view already holds
            // them when ShowUI2 switches to it.
            RandomSelfPokemon();
            RandomEnemyPokemon();
            // The coroutine waits two seconds, then hides UI2 and shows UI3.
            StartCoroutine(ShowUI2());
        }
        else
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5207"), Localization.Get("k8008"), null);
        }
    }
    void ReturnBtnClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // Leaves without touching the streak, unlike the close button, which resets it.
        GameUIControl.Instance.DeletePanel(gameObject);
    }
    void CloseBtnClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // Only the confirm callback hides the money bar, sets the streak to 0 and removes the
        // panel, so closing the run forfeits the streak.
        UISingleton<UIConfirmationBox>.Instance.Show(
            Localization.Get("k5208"),
            Localization.Get("k8008"),
            Localization.Get("k8007"), delegate ()
            {
                UISingleton<Panel_Money>.Instance.Show(false);
                MonoSingleton<PokemonChoasBattleMgr>.Instance.victory = 0;
                GameUIControl.Instance.DeletePanel(gameObject);
            }
            , null);
    }

    void GoldRefreshBtnClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // GetGoldNeed is computed fresh for both the check and the charge, so the price matches
        // the current streak.
        if (DataManager.I.currData.GetGold() >= GetGoldNeed())
        {
            DataManager.I.currData.ChangeGold(-GetGoldNeed());
            // The list is emptied first so a full team is drawn. ProbabilityGetCeleMonster may
            // seed one god id, and in that case RandomNumber adds only two regular ids.
            selfpokeid.Clear();
            ProbabilityGetCeleMonster();
            RandomSelfPokemon();
        }
        else
        {
            // When gold is short, confirming opens the money bar and loads the mall, then deletes
            // this panel once the mall has loaded.
            UISingleton<UIConfirmationBox>.Instance.Show(
                Localization.Get("k5209"),
                Localization.Get("k8062"),
                Localization.Get("k8007"),
                delegate ()
                {
                    UISingleton<Panel_Money>.Instance.Show(true);
                    GameUIControl.Instance.LoadUIToPoolNP(
                        GameUIType.panel_Mall,
                        delegate (GameObject gu)
                        {
                            GameUIControl.Instance.DeletePanel(gameObject);
                            Panel_Mall.Instance.Show(Mall.GroupType.GiftPackage, true);
                        });
                },
                 null);
        }
    }

    void DiamondRefreshBtnClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // A diamond refresh costs a flat 10 diamonds, whatever the streak.
        if (DataManager.I.currData.GetDiamond() >= 10)
        {
            DataManager.I.currData.ChangeDiamond(-10);
            selfpokeid.Clear();
            // This seeds exactly one god id, so RandomNumber adds two regular ids to make a team
            // of three.
            selfpokeid.Add(RandomGodPkm());
            RandomSelfPokemon();
        }
        else
        {
            UISingleton<UIConfirmationBox>.Instance.Show(
                Localization.Get("k5210"),
                Localization.Get("k8062"),
                Localization.Get("k8007"),
                delegate ()
                {
                    UISingleton<Panel_Money>.Instance.Show(true);
                    GameUIControl.Instance.LoadUIToPoolNP(
                        GameUIType.panel_Mall,
                        delegate (GameObject gu)
                        {
                            GameUIControl.Instance.DeletePanel(gameObject);
                            Panel_Mall.Instance.Show(Mall.GroupType.GiftPackage, true);
                        });
                },
                  null);
        }
    }

    void BattleStartBtnClick(GameObject go)
    {
        UISingleton<Panel_Money>.Instance.Show(false);
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);

        // The battle setup is wrapped in an action and handed to TrySaveGameData as its callback.
        // The tips shown just before it are hidden first thing inside the action.
        System.Action mock = () =>
        {
            GameUIControl.Instance.ShowTips(false);
            // The panel's own list objects are assigned, not copied, so the manager keeps them
            // after this panel is deleted.
            MonoSingleton<PokemonChoasBattleMgr>.Instance.selfImageNames = selfPkmImgs;
            MonoSingleton<PokemonChoasBattleMgr>.Instance.enemyImageNames = enemyPkmImgs;
            GameUIControl.Instance.DeletePanel(gameObject);
            BattleMgr mgr = MonoSingleton<BattleMgr>.Instance;
            // 自方
            mgr.AddPlayer(BattlePlayer.GeneratePokemonChoasBattleSelfPlayer(selfpokeid));
            // 敌方
            mgr.AddPlayer(BattlePlayer.GenerateAIPlayer(enemypokeid, false, false));
            mgr.NotAllResetHPAndPPWhenBattleEnd();
            mgr.StartBattle(BattleMode.BigChaosFight, FightSceneType.Default, delegate (BattleResult br)
            {
                if (br.leftWinner)
                {
                    // A win raises the shared streak before the best record is compared with it.
                    MonoSingleton<PokemonChoasBattleMgr>.Instance.victory += 1;
                    // 这里存一下历史最好成绩
                    GameData data = DataManager.I.currData;
                    // Keeps the larger of the stored best and the streak. For example, a stored 5
                    // with a streak of 3 stays 5, while a streak of 6 stores 6.
                    data.PokemonChoasBattleVictoried = data.PokemonChoasBattleVictoried >= MonoSingleton<PokemonChoasBattleMgr>.Instance.victory
                        ? data.PokemonChoasBattleVictoried
                        : MonoSingleton<PokemonChoasBattleMgr>.Instance.victory;
                    // A new panel is loaded for the next round. Its callback shows the lineup view
                    // directly, skipping the start and VS views, and draws fresh teams into the
                    // new panel's empty id lists.
                    GameUIControl.Instance.LoadUINP(
                        GameUIType.Panel_PokemonChoasBattleStart,
                        delegate (GameObject go1)
                        {
                            Panel_PokemonChoasBattleStart pan = go1.GetComponent<Panel_PokemonChoasBattleStart>();
                            pan.UpdateGoldLabel();
                            pan.Show(false, false, true);
                            pan.RandomSelfPokemon();
                            pan.RandomEnemyPokemon();
                            UISingleton<Panel_Money>.Instance.Show(true);
                        });
                }
                //否则胜场次数归零
                else
                {
                    // A loss only zeroes the streak; no panel is reloaded here.
                    MonoSingleton<PokemonChoasBattleMgr>.Instance.victory = 0;
                }
            });
        };
        // Updates the label on this panel before the save and the battle begin.
        UpdateGoldLabel();
        GameUIControl.Instance.ShowTips(true, text: Localization.Get("k5016"));
        DataManager.I.TrySaveGameData(mock);
    }

    #endregion

    #region Pub
    /// <summary>
    /// UI面板切换
    /// </summary>
    /// <param name="cd1">开始比赛面板条件</param>
    /// <param name="cd2">决赛面板条件</param>
    /// <param name="cd3">结束面板条件</param>
    public void Show(bool cd1, bool cd2, bool cd3)
    {
        // Each view is toggled on its own; the win flow passes (false, false, true) to jump
        // straight to the lineup.
        UI1.SetActive(cd1);
        UI2.SetActive(cd2);
        UI3.SetActive(cd3);
    }

    /// <summary>
    /// 刷新自它宝可梦
    /// </summary>
    public void RandomSelfPokemon()
    {
        // RandomNumber only tops the list up to three ids and keeps earlier entries, such as a
        // seeded god id. A list that already holds three ids just gets redrawn on screen.
        RandomNumber(minNumSelf, maxNumSelf, selfpokeid);
        SetPokemonData(selfPokeIcon, selfPokeAttribute, selfpokeid, selfPkmImgs, true);
    }

    /// <summary>
    /// 刷新敌方宝可梦
    /// </summary>
    public void RandomEnemyPokemon()
    {
        // enemypokeid is not cleared anywhere in this class, so ids are drawn only while it holds
        // fewer than three; a reloaded panel starts empty.
        RandomNumber(minNumEnemy, maxNumEnemy, enemypokeid);
        SetPokemonData(enemyPokeIcon, enemyPokeAttribute, enemypokeid, enemyPkmImgs, false);
    }
    #endregion

    #region  helper functions
    /// <summary>
    /// 刷新宝可梦
    /// </summary>
    /// <param name="min">刷新最小编号</param>
    /// <param name="max">刷新最大编号</param>
    /// <param name="pkid">存放宝可梦ID的容器</param>
    private void RandomNumber(int min, int max, List<int> pkid)
    {
        // The candidate pool holds every id from min to max inclusive; 4001 to 4028 gives 28
        // candidates.
        List<int> listnum = new List<int>();
        for (var i = min; i <= max; i++)
        {
            listnum.Add(i);
        }
        int remainNum = listnum.Count;
        int tmp = 0;
        // The draw count is 3 minus the ids already present, so a list of three or more draws
        // nothing.
        for (int i = 0, count = (3 - pkid.Count); i < count; i++)
        {
            // This is a partial Fisher-Yates shuffle. The chosen slot is overwritten by the last
            // live candidate and the live range shrinks, so no id repeats. For example, with 28
            // live candidates, picking index 5 adds 4006, moves 4028 into slot 5 and leaves 27.
            tmp = UnityEngine.Random.Range(0, remainNum);
            pkid.Add(listnum[tmp]);
            listnum[tmp] = listnum[remainNum - 1];
            remainNum--;
        }
    }

    private int RandomGodPkm()
    {
        // Random.Range with ints excludes the upper bound, so any list entry can be picked with
        // equal chance.
        return godPkmAiIds[Random.Range(0, godPkmAiIds.Count)];
    }

    private void ProbabilityGetCeleMonster()
    {
        // Random.Range(1, 101) yields 1 to 100, so values 1 and 2 give a 2% chance of a god id.
        int rd = Random.Range(1, 101);
        if (rd <= 2)
        {
            selfpokeid.Add(RandomGodPkm());
        }
    }

    /// <summary>
    /// 设置宝可梦数据
    /// </summary>
    /// <param name="icon">头像容器</param>
    /// <param name="attribute">属性容器</param>
    /// <param name="pkid">pokemonId容器</param>
    /// <param name="imgNames">宝可梦图片名称容器</param>
    /// <param name="isself">是否为自方</param>
    private void SetPokemonData(List<UITexture> icon, List<UISprite> attribute, List<int> pkid, List<string> imgNames, bool isself)
    {
        // Two passes: the first resolves each id to its database entry and image name, looking in
        // the self settings or the AI settings depending on isself. The second assigns icon
        // textures and attribute sprites by the same index.
        PokemonMgr mgr = PokemonMgr.Instance;
        List<PokemonDataInDB> list = new List<PokemonDataInDB>();
        // Clearing keeps imgNames index-aligned with pkid for the current team.
        imgNames.Clear();
        for (int i = 0, count = pkid.Count; i < count; i++)
        {
            if (isself)
            {
                PokemonChoasBattleSelf sets = mgr.GetPokemonChoasBattleSelfSettings(pkid[i]);
                list.Add(mgr.GetPokemonDataInDB(sets.pokemonId));
            }
            else
            {
                PokemonAISettings sets = mgr.GetPokemonAISettings(pkid[i]);
                list.Add(mgr.GetPokemonDataInDB(sets.pokemonId));
            }
            imgNames.Add(list[i].image);
        }
        // icon and attribute must hold at least as many entries as pkid, which is three after a
        // draw.
        for (int i = 0, count = pkid.Count; i < count; i++)
        {
            // Copying i gives each load callback its own index; a lambda would otherwise capture
            // the single loop variable shared by all iterations.
            var idx = i;
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(list[idx].icon, TexGroupId, delegate (Texture tex)
            {
                // The texture group is unloaded after each texture is assigned.
                icon[idx].mainTexture = tex;
                // 加载完立即释放
                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
            });
            attribute[idx].spriteName = BattleAttributeUtil.GetIconName(list[idx].battleAttribute);
        }
    }
    /// <summary>
    /// 释放资源
    /// </summary>
    private void ReleaseResource()
    {
        ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
    }

    /// <summary>
    /// 2秒动画时间后显示UI3
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowUI2()
    {
        // After the two-second wait, the money bar appears together with the lineup view.
        yield return new WaitForSeconds(2.0f);
        UISingleton<Panel_Money>.Instance.Show(true);
        UI2.SetActive(false);
        UI3.SetActive(true);
    }

    private bool FitCondition()
    {
        // Counts pokemon at level 60 or above and returns true as soon as the third is found. An
        // empty roster, or one with fewer than three such pokemon, gives false.
        GameData data = DataManager.I.currData;
        int count = 0;
        for (int i = 0, c = data.pokemons.Count; i < c; i++)
        {
            if (data.pokemons[i].lv >= 60)
            {
                count++;
            }
            if (count >= 3)
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}

/// <summary>
/// The singleton holds state that must outlive the panel, which is deleted and reloaded around each
/// battle: the streak, the image names of both teams and the reward data.
/// </summary>
public class PokemonChoasBattleMgr : MonoSingleton<PokemonChoasBattleMgr>
{
    /// <summary>
    /// 胜利奖励Data数据管理器
    /// </summary>
    private PokemonChoasBattleWinRewardDataMgr rewardDataMgr;
    #region Pub

    /// <summary>
    /// 自己的宝可梦IMG名称
    /// </summary>
    public List<string> selfImageNames { get; set; }

    /// <summary>
    /// 敌人的宝可梦IMG名称
    /// </summary>
    public List<string> enemyImageNames { get; set; }

    /// <summary>
    /// 胜利计数
    /// </summary>
    public int victory { get; set; }

    /// <summary>
    /// 根据胜利奖励计数获得对应的奖励
    /// </summary>
    /// <param name="victorycount">胜利次数</param>
    /// <returns></returns>
    public PokemonChoasBattleReward GetReward(int victorycount)
    {
        // Init must run first, because rewardDataMgr is assigned only there. The result is null
        // when no entry matches the count.
        return rewardDataMgr.GetReward(victorycount);
    }


    /// <summary>
    /// Init replaces both image-name lists on each call, but loads the reward asset only once.
    /// </summary>
    public void Init()
    {
        selfImageNames = new List<string>();
        enemyImageNames = new List<string>();

        if (rewardDataMgr == null)
        {
            // Resources.Load returns null when no asset of that type exists under this name.
            rewardDataMgr = Resources.Load<PokemonChoasBattleWinRewardDataMgr>("PokemonChoasBattleWinRewardDataMgr");
        }
    }
    #endregion
}
[System.Serializable]
public class PokemonChoasBattleReward
{
    /// <summary>
    /// GetReward matches an entry by this count.
    /// </summary>
    public int victorycount;
    public List<int> id = new List<int>();
    public List<int> num = new List<int>();
}
/// <summary>
/// Fills one reward row with an icon and a description, and unloads its texture group when
/// destroyed.
/// </summary>
public class PokemonChoasBattleWinReward : MonoBehaviour
{
    #region SerializeField
    /// <summary>
    /// 奖励物品icon
    /// </summary>
    [SerializeField]
    private UITexture icon;

    /// <summary>
    /// 奖励物品描述
    /// </summary>
    [SerializeField]
    private UILabel des;

    #endregion

    #region Unity lifecycle
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// UI销毁时
    /// </summary>
    void OnDestroy()
    {
        // The texture reference is dropped before group 23333 is unloaded; SetRewardInfo loads the
        // icon into that same group.
        icon.mainTexture = null;
        ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(23333);
    }
    #endregion

    #region Pub
    /// <summary>
    /// 设置奖励信息
    /// </summary>
    /// <param name="rewardid">奖励ID</param>
    /// <param name="exp">经验奖励描述</param>
    /// <param name="num">奖励数量</param>
    public void SetRewardInfo(int rewardid, string exp, int num)
    {
        // The award is looked up twice, once for the icon and once for the title key.
        string geticon = MonoSingleton<MissionManager>.Instance.GetAward(rewardid).icon;
        string getdes = Localization.Get(MonoSingleton<MissionManager>.Instance.GetAward(rewardid).titleKey);
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(geticon, 23333, delegate (Texture tex)
        {
            icon.mainTexture = tex;
        });
        // For reward id 4002, the caller's exp text replaces the generic title, amount and suffix
        // text.
        if (rewardid == 4002)
        {
            des.text = exp;
        }
        else
        {
            // Builds the text as the localized title, then the number, then the localized suffix;
            // for example, title + 5 + suffix.
            des.text = getdes + num + Localization.Get("k5211");
        }
    }
    #endregion
}
public class PokemonChoasBattleWinRewardDataMgr : ScriptableObject
{
    [SerializeField]
    private List<PokemonChoasBattleReward> pokemonchoasbattlereward = new List<PokemonChoasBattleReward>();
    public static PokemonChoasBattleWinRewardDataMgr Instance;

    /// <summary>
    /// A linear search that returns the first entry whose victorycount equals index, so with
    /// duplicates the earliest one wins. With no match it returns null.
    /// </summary>
    public PokemonChoasBattleReward GetReward(int index)
    {
        for (int i = 0, count = pokemonchoasbattlereward.Count; i < count; i++)
        {
            if (index == pokemonchoasbattlereward[i].victorycount)
            {
                return pokemonchoasbattlereward[i];
            }
        }
        return null;
    }
}
