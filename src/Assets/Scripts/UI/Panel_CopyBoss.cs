/*
 * Drives the boss copy stage screen: it pages through the stages listed in kaiqiSuoyinList, shows
 * the current stage's boss picture, award icons and stars, and lets the player enter a battle or
 * clean a cleared stage. UpdatePanel selects a stage and hands its CopyBossData to
 * UpdateBossInfoPanel, which redraws the view and rebinds the enter and clean buttons to closures
 * over that stage. Both actions spend DataManager.I.currData.ruchangCount, which the labels show
 * out of 10. Entering saves the game, then starts a BattleMgr battle and reopens the panel when it
 * ends, recording a first win through IsTheFirstPassToBattle. Cleaning uses up one of item 3168
 * and rolls the awards in GetAward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Panel_CopyBoss : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no panel is alive.
    /// </summary>
    public static Panel_CopyBoss Instance { get; private set; }
    /// <summary>
    /// Passed as the group argument to each texture load in SetPokemonTexture.
    /// </summary>
    int group = 10086;
    /// <summary>
    /// 1-based position of the shown stage in kaiqiSuoyinList; UpdatePanel sets it, and the left
    /// and right buttons keep it between 1 and the list's count.
    /// </summary>
    int PP = 1;
    [SerializeField] GameObject root;
    [SerializeField] UIScrollView sv;
    [SerializeField] UITable tb;
    [SerializeField] UILabel lab_pokemonName;
    [SerializeField] UISprite spr_property;
    [SerializeField] UITexture tex_pokemon;
    public UILabel lab_ruchang;
    [SerializeField] UILabel lab_saodang;
    [SerializeField] UILabel lab_page;
    [SerializeField] UILabel lab_grade;
    [SerializeField] GameObject returnBtn;
    [SerializeField] GameObject enterBtn;
    [SerializeField] GameObject cleanBtn;
    [SerializeField] GameObject leftBtn;
    [SerializeField] GameObject rightBtn;
    [SerializeField] GameObject lab_tips;
    [SerializeField] GameObject starParent;
    [SerializeField] List<UISprite> stars;
    [SerializeField] UISprite spr_award;
    [SerializeField] UILabel lab_awardCount;
	[SerializeField] UILabel lab_ruchang_pt;
    [SerializeField] UILabel lab_ruchang_sd;

    CopyBossDataMgr cbdm;
    List<string> bossName;
    List<string> bossImage;

    AudioManager audioMgr;

    void Awake()
    {
        Instance = this;

        cbdm = CopyBossDataMgr.Instance;
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
    }

    void Start()
    {
        // The entry count is shown out of a fixed 10, the same cap the refill in
        // UpdateBossInfoPanel restores.
        lab_ruchang.text = DataManager.I.currData.ruchangCount + "/10";
        lab_saodang.text = DataManager.I.currData.GetItemAmount(3168).ToString();

        UIEventListener.Get(returnBtn).onClick = ClickReturnBtn;
        UIEventListener.Get(leftBtn).onClick = ClickLeftBtn;
        UIEventListener.Get(rightBtn).onClick = ClickRightBtn;
    }

    /// <summary>
    /// Each frame, any open Panel_UseItems is deleted, so that panel cannot stay up while this one
    /// exists.
    /// </summary>
    private void Update()
    {
        if (Panel_UseItems.Instance != null){
            GameUIControl.Instance.DeletePanel(Panel_UseItems.Instance.gameObject);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Closing hides the money bar, gives control back and deletes this panel before the
    /// first-entry tutorial or the main UI switch runs.
    /// </summary>
    void ClickReturnBtn(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);

        UISingleton<Panel_Money>.Instance.Show(false, 0f);
        GameUIControl.Instance.AllowControl();
        GameUIControl.Instance.DeletePanel(gameObject);

        // Only on the first visit: the mask on Panel_Main.verList[7] is hidden and the flag is
        // cleared before the tutorial panel loads, so the tutorial plays just once.
        if (DataManager.I.currData.isTheFirstEnterFuben){
            Panel_Main.Instance.verList[7].transform.Find("mask").gameObject.SetActive(false);
            DataManager.I.currData.isTheFirstEnterFuben = false;
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_tutorial_CopyBoss, (gg) =>{
                gg.GetComponent<Panel_tutorial_Copyboss>().PlayTutorial(null);
            });
        }

        if (DataManager.I.currData.isEnterInBtn){
            Panel_Main.Instance.ShowUI(true);
            Panel_Control.Instance.ShowUI(false);
        }
    }

    /// <summary>
    /// Shows the k1818 box 0.1 seconds after it is started, as a coroutine started from the refill
    /// confirmation callback.
    /// </summary>
    IEnumerator BugRuChangQuan()
    {
        yield return new WaitForSeconds(.1f);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1818"), () =>
        {
            audioMgr.ClickPlay(SoundType.Click);
        });
    }

    /// <summary>
    /// page indexes GetAwardDataMgr() directly; the self player and an AI player built from that
    /// stage's battlePkmIdList are added before the scaling pass.
    /// </summary>
    void BattleStart(int page)
    {
        BattleMgr mgr = MonoSingleton<BattleMgr>.Instance;
        mgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
        mgr.AddPlayer(BattlePlayer.GenerateAIPlayer(CopyBossDataMgr.Instance.GetAwardDataMgr()[page].battlePkmIdList, false, false));

        List<BattlePkm> allPkm = BattlePkm.GetAllPkms(false);
        for (int i = 0; i < allPkm.Count; i++) {
            // Entries from battlePkmIdList.Count minus bossIdList.Count onward get boss scaling;
            // with 5 battle ids and 1 boss id, minPkmNum is 4, so index 4 and later get true and
            // indices 0 to 3 get false.
            var minPkmNum = CopyBossDataMgr.Instance.GetAwardDataMgr()[page].battlePkmIdList.Count - CopyBossDataMgr.Instance.GetAwardDataMgr()[page].bossIdList.Count;
            if (i >= minPkmNum) {
                allPkm[i].ApplyCopyBossBattleScale(CopyBossDataMgr.Instance.GetAwardDataMgr()[page], true);
            }
            else {
                allPkm[i].ApplyCopyBossBattleScale(CopyBossDataMgr.Instance.GetAwardDataMgr()[page], false);
            }
        }
        
        FightSceneType fst = FightSceneType.Default;
        // The battle starts only inside the save callback; on a left-side win the stage is
        // recorded as passed, and the panel is shown again either way.
        var startBattleAction = new System.Action(()=>{
            GameUIControl.Instance.ShowTips(false, string.Empty);
            mgr.StartBattle(BattleMode.CopyBoss, fst, r => { if (r.leftWinner) IsTheFirstPassToBattle(page); Show(true); });
        });
        // guanqia is set and the k5016 tip is shown before saving, and the callback hides the tip
        // again.
        DataManager.I.currData.guanqia = page;
        GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
        DataManager.I.TrySaveGameData( startBattleAction);
    }

    public void SetPokemonTexture(string strName = "", string strImage = "", string strProperty = "")
    {
        lab_pokemonName.text = strName;
        spr_property.spriteName = strProperty;
        TextureMgr tm = ResourceMgr<Texture, TextureMgr>.Instance;
        // The texture arrives in a callback, so the name and property sprite update at once while
        // the picture may appear later.
        tm.LoadUncompressed(strImage, group, (Texture tex)=>{
            tex_pokemon.mainTexture = tex;
            tex_pokemon.MakePixelPerfect();
        });
    }

    /// <summary>
    /// page is 1-based: GetKaiqiList(page - 1) gives the stage's 0-based position, which becomes PP
    /// after adding 1, and the kaiqiSuoyinList entry at that position indexes the award data.
    /// </summary>
    public void UpdatePanel(int page, int index)
    {
        Show(true);
        PP = DataManager.I.currData.GetKaiqiList(page - 1) + 1;
        lab_page.text = PP + "/" + DataManager.I.currData.kaiqiSuoyinList.Count;
        DataManager.I.currData.CopyBossIndex = page;
        int i = DataManager.I.currData.kaiqiSuoyinList[DataManager.I.currData.GetKaiqiList(page - 1)];//解锁的关卡信息
        UpdateBossInfoPanel(cbdm.GetAwardDataMgr()[i], i);
    }

    /// <summary>
    /// A null stage only clears the name, picture and property sprite and returns, leaving the
    /// award icons, stars and button handlers as they were.
    /// </summary>
    void UpdateBossInfoPanel(CopyBossData dataMgr, int curPage)
    {
        if (dataMgr == null)
        {
            SetPokemonTexture();
            return;
        }else{
            // The last entry of each boss list is taken as the boss shown.
            SetPokemonTexture(dataMgr.bossNameList[dataMgr.bossNameList.Count - 1], dataMgr.bossImageList[dataMgr.bossImageList.Count - 1], dataMgr.bossPropertyList[dataMgr.bossPropertyList.Count - 1]);
            DeleteAwardIcon();
            SetAwardIcon(dataMgr.awardIconList, dataMgr.awardCountList);
            ShowPassStar(curPage);
        }
                
        lab_ruchang_pt.text = "X " + dataMgr.ruchangCount;
        lab_ruchang_sd.text = "X " + dataMgr.ruchangCount;
        // Assigning onClick replaces the handler from the previous stage, so each press uses the
        // CopyBossData and curPage of the stage shown last.
        UIEventListener.Get(enterBtn).onClick = (GameObject go) =>{
            audioMgr.ClickPlay(SoundType.Click);
            // A press at exactly 10 entries sets isTheFirstUseRuchang and starts the CopyBossTime
            // countdown, before any entries are deducted.
            if (DataManager.I.currData.ruchangCount == 10)
            {
                DataManager.I.currData.isTheFirstUseRuchang = true;
                CopyBossTime.Instance.CDTime();
            }
            // With 10 entries and a cost of 3, the count drops to 7 and the battle starts; with
            // fewer entries than the cost, nothing is deducted and the refill offer opens.
            if (DataManager.I.currData.ruchangCount >= dataMgr.ruchangCount)
            {
                DataManager.I.currData.ruchangCount -= dataMgr.ruchangCount;
                lab_ruchang.text = DataManager.I.currData.ruchangCount + "/10";
                BattleStart(curPage);
                UISingleton<Panel_Money>.Instance.Show(false, 0f);
                Show(false);
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1817"), Localization.Get("k8008"), Localization.Get("k8007"), ()=>{
                    audioMgr.ClickPlay(SoundType.Click);
                    // Confirming the refill costs 5 diamonds and sets the count back to 10,
                    // whatever it was before; without 5 diamonds the k1818 box follows through
                    // BugRuChangQuan.
                    if (DataManager.I.currData.GetDiamond() >= 5) {
                        DataManager.I.currData.ChangeDiamond(-5);
                        DataManager.I.currData.ruchangCount = 10;
                        lab_ruchang.text = DataManager.I.currData.ruchangCount + "/10";
                        UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    }else{
                        StartCoroutine(BugRuChangQuan());
                    }
                }, null);                
            }
        };
        
        UIEventListener.Get(cleanBtn).onClick = (GameObject go) =>{
            audioMgr.ClickPlay(SoundType.Click);
            if (DataManager.I.currData.ruchangCount == 10)
            {
                DataManager.I.currData.isTheFirstUseRuchang = true;
                CopyBossTime.Instance.CDTime();
            }
            // Cleaning requires the stage to be in the passed list and to have a star level of 0;
            // otherwise the k1819 box is shown.
            if (IsPassToBattle(curPage) && DataManager.I.currData.GetStarLevel(curPage) == 0)
            {
                // It needs both enough entries for the stage cost and at least one of item 3168;
                // each clean deducts the cost and one item, then rolls the awards.
                if (DataManager.I.currData.ruchangCount >= dataMgr.ruchangCount && DataManager.I.currData.GetItemAmount(3168) > 0)
                {
                    DataManager.I.currData.ruchangCount -= dataMgr.ruchangCount;
                    lab_ruchang.text = DataManager.I.currData.ruchangCount + "/10";
                    DataManager.I.currData.UpdateItemAmount(3168, -1);
                    lab_saodang.text = DataManager.I.currData.GetItemAmount(3168).ToString();
                    GetAward(curPage);
                }
                else {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1820"), () =>
                    {
                        audioMgr.ClickPlay(SoundType.Click);
                    });
                }
            }
            else {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1819"), ()=>{
                    audioMgr.ClickPlay(SoundType.Click);
                });
            }
        };
    }

    public void Show(bool isShow)
    {
        root.SetActive(isShow);
    }

    void ClickLeftBtn(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        if (PP <= 1)
            return;
        PP--;
        UpdatePanel(DataManager.I.currData.kaiqiSuoyinList[PP - 1] + 1, PP);
    }

    void ClickRightBtn(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        if (PP >= DataManager.I.currData.kaiqiSuoyinList.Count)
            return;
        PP++;
        UpdatePanel(DataManager.I.currData.kaiqiSuoyinList[PP - 1] + 1, PP);
    }

    /// <summary>
    /// spr_award works as a template: its sprite and count label are set, then it is copied under
    /// tb, so the template keeps the last award's values. The count list must be at least as long
    /// as the icon list.
    /// </summary>
    void SetAwardIcon(List<string> icon, List<int> count)
    {
        for (int i = 0; i < icon.Count; i++)
        {
            spr_award.spriteName = icon[i];
            lab_awardCount.text = count[i].ToString();
            NGUITools.AddChild(tb.gameObject, spr_award.gameObject);
        }
        sv.ResetPosition();
        tb.Reposition();
    }

    void DeleteAwardIcon()
    {
        // Destroy runs at the end of the frame, so childCount stays the same during this loop and
        // every old icon is queued for removal.
        for (int i = 0; i < tb.transform.childCount; i++)
        {
            GameObject go = tb.transform.GetChild(i).gameObject;
            Destroy(go);
        }
        sv.ResetPosition();
        tb.Reposition();        
    }

    void ShowPassStar(int curPage)
    {
        if (IsPassToBattle(curPage)){
            lab_tips.SetActive(false);
            starParent.SetActive(true);
            ShowStarLevel(DataManager.I.currData.GetStarLevel(curPage));
        }else{
            lab_tips.SetActive(true);
            starParent.SetActive(false);
        }
    }

    /// <summary>
    /// Linear search of the passed stage ids.
    /// </summary>
    public bool IsPassToBattle(int id)
    {
        for (int i = 0; i < DataManager.I.currData.isPassToBattleInBossCopyList.Count; i++)
        {
            if (DataManager.I.currData.isPassToBattleInBossCopyList[i].Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false with no side effect if the id is already recorded. Otherwise it records the
    /// id, rolls one pokemon from the stage's awardPkmId and captures it, then opens the capture
    /// tip. It returns true even when no pokemon is rolled.
    /// </summary>
    public bool IsTheFirstPassToBattle(int id)
    {
        for (int i = 0; i < DataManager.I.currData.isPassToBattleInBossCopyList.Count; i++)
        {
            if (DataManager.I.currData.isPassToBattleInBossCopyList[i].Equals(id))
            {
                return false;
            }
        }
        DataManager.I.currData.isPassToBattleInBossCopyList.Add(id);
        PokemonDataInDB dbPkm = PokemonMgr.Instance.GetPokemonDataInDB(cbdm.GetAwardDataMgr()[id].awardPkmId);
        var pokemonData = dbPkm.RandomPokemon(1);
        if (pokemonData != null)
        {
            DataManager.I.currData.CapturePokemon(pokemonData);
            if (pokemonData != null)
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, go =>
                {
                    go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pokemonData, null, true);
                });
            }
        }
        return true;
    }

    /// <summary>
    /// 0 keeps all three stars on the "cb- 10" sprite, 1 switches only the third star, and any
    /// other value switches the second and third.
    /// </summary>
    public void ShowStarLevel(int num)
    {
        if (num == 0)
        {
            stars[0].spriteName = "cb- 10";
            stars[1].spriteName = "cb- 10";
            stars[2].spriteName = "cb- 10";
        }
        else if (num == 1)
        {
            stars[0].spriteName = "cb- 10";
            stars[1].spriteName = "cb- 10";
            stars[2].spriteName = "cb- 11";
        }
        else
        {
            stars[0].spriteName = "cb- 10";
            stars[1].spriteName = "cb- 11";
            stars[2].spriteName = "cb- 11";
        }
    }

    /// <summary>
    /// Each award rolls separately. Random.Range with int arguments gives 0 to 99, so with
    /// awardGailvList 30 the rolls 0 to 29 win, a 30 percent chance.
    /// </summary>
    void GetAward(int curPage)
    {
        GameData data = DataManager.I.currData;
        CopyBossDataMgr bm = CopyBossDataMgr.Instance;
        List<int> addAwardId = bm.GetAwardDataMgr()[curPage].awardIdList;
        for (int i = 0; i < addAwardId.Count; i++)
        {
            float randomNum = UnityEngine.Random.Range(0, 100);
            if (randomNum < bm.GetAwardDataMgr()[curPage].awardGailvList[i]){
                int count = bm.GetAwardDataMgr()[curPage].awardCountList[i];
                string icon = bm.GetAwardDataMgr()[curPage].awardIconList[i];
                string name = bm.GetAwardDataMgr()[curPage].awardNameList[i];
                Panel_GetAwards.Instance.Show(bm.GetAwardDataMgr()[curPage].awardCountList[i], icon, name, null);
                
                // Id 4001 goes to ChangeGold and 4002 to exp2; any other id is added as an item,
                // and the item 3168 label is refreshed in case that item was awarded.
                if (bm.GetAwardDataMgr()[curPage].addAwardIdList[i] == 4001)
                {
                    data.ChangeGold(count);
                }
                else if (bm.GetAwardDataMgr()[curPage].addAwardIdList[i] == 4002)
                {
                    data.exp2 += count;
                }
                else
                {
                    data.UpdateItemAmount(bm.GetAwardDataMgr()[curPage].addAwardIdList[i], count);
                    lab_saodang.text = DataManager.I.currData.GetItemAmount(3168).ToString();
                }
            }
        }
    }
}
