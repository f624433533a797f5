/*
 * Shows a details page for one creature in the player's current party and lets the player page
 * left and right through that party using the static currPage. ChangeShow redraws every part of
 * the page from currDatas[currPage]: stats, bars, skill slots, equipment icons, image, rarity and
 * an optional effect prefab built by SetUpUFx. A sub-panel lets the player move experience from
 * the shared pool exp2 onto the shown creature, using press-and-hold coroutines or typed input.
 * HandleApplyBtnClick then applies that experience and, on a level gain, chains the level-up and
 * new-skill panels; GetLevelUpPokeData and LevelUp cover the case where two evolution steps happen
 * at once. All textures are loaded under one groupId and released together by Clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BattleCommand;
using System;

/// <summary>
/// Awake publishes the component through Instance and OnDestroy clears it again; currPage is
/// static, so its value outlives any one instance and picks the creature that OnEnable shows.
/// </summary>
public class Panel_Details : MonoBehaviour
{
    [SerializeField]
    private GameObject closeBtn;
    [SerializeField]
    private GameObject leftBtn;
    [SerializeField]
    private GameObject rightBtn;
    [SerializeField]
    private GameObject abilityBtn;
    [SerializeField]
    private GameObject skillBtn;
    [SerializeField]
    private GameObject putToStoreBtn;
    [SerializeField]
    private UISprite attIcon;
    [SerializeField]
    private UISprite attIcon2;
    [SerializeField]
    private UILabel elvesName;
    [SerializeField]
    private UILabel levelVal;
    [SerializeField]
    private UISprite levelImg;
    [SerializeField]
    private GameObject levelAdd;
    [SerializeField]
    private UITexture elvesImg;
    [SerializeField]
    private UILabel HP;
    [SerializeField]
    private UILabel ATK;
    [SerializeField]
    private UILabel DEF;
    [SerializeField]
    private UILabel SPE;
    [SerializeField]
    private UILabel SATK;
    [SerializeField]
    private UILabel SDEF;
    [SerializeField]
    private Transform skill;
    [SerializeField]
    private List<ElvesSkillNode> skillList;
    [SerializeField]
    private GameObject expAllotPanel;
    [SerializeField]
    private GameObject expCloseBtn;
    [SerializeField]
    private UISprite expAttIcon;
    [SerializeField]
    private UITexture elvesIcon;
    [SerializeField]
    private UILabel elvesNameE;
    [SerializeField]
    private UILabel levelValE;
    [SerializeField]
    private UILabel haveExp;
    [SerializeField]
    private UIInput allotExp;
    [SerializeField]
    private GameObject addBtn;
    [SerializeField]
    private GameObject cutBtn;
    [SerializeField]
    private GameObject maxBtn;
    [SerializeField]
    private GameObject applyBtn;
    [SerializeField]
    private GameObject evolveLevePanel;
    [SerializeField]
    private GameObject currPal;
    [SerializeField]
    private GameObject desPal;
    [SerializeField]
    private GameObject evolvePal;
    [SerializeField]
    private UISprite currIcon;
    [SerializeField]
    private UILabel currName;
    [SerializeField]
    private UITexture currImg;
    [SerializeField]
    private UILabel desLabel;
    [SerializeField]
    private UISprite evolveIcon;
    [SerializeField]
    private UILabel evolveName;
    [SerializeField]
    private UITexture evolveImg;
    [SerializeField]
    private UILabel evoHint;
    [SerializeField]
    private GameObject evoCloseBtn;
    [SerializeField]
    private UILabel labCurHp;
    [SerializeField]
    private UISprite spHpBar;
    [SerializeField]
    private UILabel labCurHp2;
    [SerializeField]
    private UISprite spHpBar2;

    [SerializeField]
    private UISprite Rare;
    [SerializeField]
    private UISprite elvesState;
    [SerializeField]
    private UISprite natureBGColor;
    [SerializeField]
    private UILabel natureBGVal;
    [SerializeField]
    private GameObject feedBtn;
    [SerializeField]
    private GameObject zhuzhanBtn;

    /// <summary>
    /// Party list read afresh on every OnEnable and indexed by currPage; maxPage is its last valid
    /// index.
    /// </summary>
    private List<PokemonData> currDatas;
    /// <summary>
    /// Amount of experience staged for the shown creature; it is read as an int, cleared to 0 after
    /// an apply and on opening the sub-panel, and capped by GetMaxExpCanUse.
    /// </summary>
    private HideValue allotExpVal = 0;
    private int maxPage;
    /// <summary>
    /// Tag shared by every texture load on this page, so that one UnLoad(groupId) releases all of
    /// them.
    /// </summary>
    private int groupId = 200;
    private AudioManager audioMgr;
    /// <summary>
    /// Snapshots taken just before and just after ApplyExpUp; GetLevelUpPokeData compares them to
    /// detect a double evolution.
    /// </summary>
    private PokemonData logOldPokeData;
    private PokemonData logNewPokeData;

    /// <summary>
    /// Either empty, or two steps (old to middle form, then middle to new form) filled by
    /// GetLevelUpPokeData.
    /// </summary>
    private List<LvUpInfo> levelUpInfo = new List<LvUpInfo>();

    public static int currPage;

    /// <summary>
    /// One-shot callback: whichever of the max, apply or level-add handlers runs first invokes it
    /// and then sets it to null.
    /// </summary>
    private System.Action tutorialEvent;

    public static Panel_Details Instance { get; private set; }

    /// <summary>
    /// Single effect instance that is reused across page changes while the effect name stays the
    /// same.
    /// </summary>
    private GameObject ufx;
    /// <summary>
    /// Destroys the effect instance and asks BattleBuffMgr to unload its cached prefabs; the close
    /// button calls this before leaving.
    /// </summary>
    void DeleteUFx()
    {
        if (ufx != null)
        {
            Destroy(ufx);
            ufx = null;
        }

        if (BattleBuffMgr.Instance != null)
            BattleBuffMgr.Instance.UnLoadPrefabs();
    }
    /// <summary>
    /// Shows the effect named for pkmId under parent. If no name exists, any current instance is
    /// hidden. An instance of the same effect is reactivated. A different one is destroyed and
    /// rebuilt from the prefab, which is loaded first when it is not cached.
    /// </summary>
    void SetUpUFx(Transform parent, int pkmId, GameUIType uiType)
    {
        string fxName = PokemonMgr.Instance.GetUFxName(pkmId);
        if (string.IsNullOrEmpty(fxName))
        {
            if (ufx != null)
                ufx.SetActive(false);

            return;
        }

        // Unity names instances "<prefab>(Clone)", so a Contains test recognises an instance of
        // the same prefab.
        if (ufx != null && !ufx.name.Contains(fxName))
        {
            Destroy(ufx);
            ufx = null;
        }

        if (ufx != null)
        {
            ufx.SetActive(true);
            return;
        }

        var prefab = BattleBuffMgr.Instance.GetPrefab(fxName);
        // The prefab is fetched again inside the action because, on the async path, the outer
        // prefab was null when the action was created.
        System.Action action = delegate ()
            {
                prefab = BattleBuffMgr.Instance.GetPrefab(fxName);
                if (prefab == null) return;
                ufx = GameObject.Instantiate(prefab);
                ufx.transform.parent = parent;
                var t = ufx.transform;
                // Children may be saved inactive in the prefab, so each one is switched on before
                // the shader reset.
                for (int i = 0, imax = t.childCount; i < imax; ++i)
                    t.GetChild(i).gameObject.SetActive(true);

                UnifiedChange.ResetShader(t);
                // Each known effect has a hand-placed offset for each host screen; any other name
                // stays instantiated but hidden. An unlisted uiType keeps the default position.
                switch (fxName)
                {
                    case "ufx_putong":
                        switch (uiType)
                        {
                            case GameUIType.Panel_Details:
                                ufx.transform.localPosition = new Vector3(-30, 24, 0);
                                break;
                            case GameUIType.pnl_store:
                                ufx.transform.localPosition = new Vector3(34, -89, 0);
                                break;
                            case GameUIType.Panel_HBMsg:
                                ufx.transform.localPosition = new Vector3(-299, -89, 0);
                                break;
                        }
                        break;
                    case "ufx_shenshou":
                        switch (uiType)
                        {
                            case GameUIType.Panel_Details:
                                ufx.transform.localPosition = new Vector3(-30, 24, 0);
                                break;
                            case GameUIType.pnl_store:
                                ufx.transform.localPosition = new Vector3(20, -109, 0);
                                break;
                            case GameUIType.Panel_HBMsg:
                                ufx.transform.localPosition = new Vector3(-299, -23, 0);
                                break;
                        }
                        break;
                    default:
                        ufx.SetActive(false);
                        break;
                }

                ufx.transform.localScale = Vector3.one * 350;
            };

        // A missing prefab is loaded first and the action runs as its callback; a cached one is
        // built at once.
        if (prefab == null)
            BattleBuffMgr.Instance.Load(fxName, action);
        else
            action();
    }

    public void SetTutorialEvent(System.Action callback)
    {
        tutorialEvent = callback;
    }

    public UIWidget GetAllotExpBtn()
    {
        return levelAdd.GetComponent<UIWidget>();
    }
    public UIWidget GetAllotMaxExpBtn()
    {
        return maxBtn.GetComponent<UIWidget>();
    }
    public UIWidget GetAcceptAllotExpBtn()
    {
        return applyBtn.GetComponent<UIWidget>();
    }

    void Awake()
    {
        Instance = this;
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        allotExp.defaultText = "0";
    }

    void OnDestroy()
    {
        Clear();
        tutorialEvent = null;
        Instance = null;
    }

    /// <summary>
    /// Wires every button once; the handlers read currPage and currDatas when they fire, so they
    /// follow later page changes.
    /// </summary>
    void Start()
    {
        expAllotPanel.SetActive(false);
        evolveLevePanel.SetActive(false);

        //close button
        UIEventListener.Get(closeBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_elves, (gu) =>
                {
                    DeleteUFx();
                    UISingleton<UIPokemonMenu>.Instance.OpenMenu();
                    GameUIControl.Instance.DeletePanel(gameObject);
                });
        };

        //left button
        UIEventListener.Get(leftBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // Paging stops at both ends rather than wrapping; the right button stops at maxPage.
            if (currPage > 0)
            {
                currPage--;
                ChangeShow();
            }
        };

        //right button
        UIEventListener.Get(rightBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            if (currPage < maxPage)
            {
                currPage++;
                ChangeShow();
            }
        };

        //ability button
        UIEventListener.Get(abilityBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // The selected creature is handed over before the ability screen loads, so that
            // UpdatePanel can read it.
            UIAbilityMenu.SetCurrent(currDatas[currPage]);
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_ability, (gu) =>
                {
                    UISingleton<UIAbilityMenu>.Instance.UpdatePanel();
                    GameUIControl.Instance.DeletePanel(gameObject);
                });
        };

        UIEventListener.Get(putToStoreBtn).onClick = HandlePutToStore;
        //evoBtn
        UIEventListener.Get(evoCloseBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            evolveLevePanel.SetActive(false);
            currImg.mainTexture = null;
            evolveImg.mainTexture = null;
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
        };

        //level add button
        UIEventListener.Get(levelAdd).onClick = LevelAddBtnClick;
        UIEventListener.Get(expCloseBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            expAllotPanel.SetActive(false);
        };

        // Pressing starts a repeating coroutine from the typed value, and releasing stops it.
        // StopAllCoroutines also stops any other coroutine on this component.
        UIEventListener.Get(addBtn).onPress = (go, state) =>
        {
            if (state)
            {
                allotExpVal = Convert.ToInt32(allotExp.value);
                StartCoroutine(HandleAddExp());
                audioMgr.ClickPlay(SoundType.Click);
            }
            else
            {
                StopAllCoroutines();
            }
        };

        UIEventListener.Get(cutBtn).onPress = (go, state) =>
        {
            if (state)
            {
                allotExpVal = Convert.ToInt32(allotExp.value);
                StartCoroutine(HandleCutExp());
                audioMgr.ClickPlay(SoundType.Click);
            }
            else
            {
                StopAllCoroutines();
            }
        };

        UIEventListener.Get(maxBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // Fills in the largest amount the shown creature can take, as reported by
            // GetMaxExpCanUse.
            allotExpVal = currDatas[currPage].GetMaxExpCanUse();
            allotExp.value = allotExpVal.ToString();
            if (tutorialEvent != null)
            {
                tutorialEvent();
                tutorialEvent = null;
            }
        };

        UIEventListener.Get(applyBtn).onClick = HandleApplyBtnClick;
    }

    /// <summary>
    /// The party is re-read on each enable, so changes made on other screens appear here. If the
    /// party is empty, maxPage becomes -1 and ChangeShow would have no entry to read.
    /// </summary>
    void OnEnable()
    {
        elvesImg.mainTexture = null;
        currDatas = DataManager.I.currData.GetPokemons();
        maxPage = currDatas.Count - 1;
        ChangeShow();
    }

    void OnDisable()
    {
        Clear();
    }

    void Clear()
    {
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
    }

    /// <summary>
    /// Handler for input changes. Empty text or any minus sign resets the field to 0, and values
    /// above the cap are clamped. For example, typing 5000 with a cap of 3200 leaves 3200 in the
    /// field.
    /// </summary>
    public void OnInputChange()
    {
        if (allotExp.value == string.Empty || allotExp.value.Contains("-"))
            allotExp.value = "0";
        allotExpVal = Convert.ToInt32(allotExp.value);

        int currMaxAllotExp = currDatas[currPage].GetMaxExpCanUse();
        if (allotExpVal > currMaxAllotExp)
        {
            allotExpVal = currMaxAllotExp;
        }

        allotExp.value = allotExpVal.ToString();
    }

    /// <summary>
    /// Adds 100 at once on press, then 110, 120 and so on after each wait. The waits run 0.5, 0.4,
    /// 0.3, 0.2 and 0.1 seconds, then stay at 0.05. After five steps 600 has been added. The cap is
    /// read once at start.
    /// </summary>
    private IEnumerator HandleAddExp()
    {
        int addVal = 100;
        int acc = 10;//acceleration
        int maxExp = currDatas[currPage].GetMaxExpCanUse();
        float wtime = 0.5f;//wait time
        while (allotExpVal < maxExp)
        {
            allotExpVal += addVal;
            if (allotExpVal > maxExp)
                allotExpVal = maxExp;
            allotExp.value = allotExpVal.ToString();
            
            addVal += acc;
            // The wait comes after the field update, so the first step shows immediately on press.
            yield return new WaitForSeconds(wtime);
            if (wtime > 0.05f)
            {
                wtime -= 0.1f;
                if (wtime < 0.05f)
                    wtime = 0.05f;
            }
        }
    }

    /// <summary>
    /// Mirrors HandleAddExp but counts down and floors at 0. For example, from 250 the steps give
    /// 150, then 40, then 0.
    /// </summary>
    private IEnumerator HandleCutExp()
    {
        int cutVal = 100;
        int acc = 10;
        float wtime = 0.5f;

        while (allotExpVal > 0)
        {
            allotExpVal -= cutVal;
            if (allotExpVal < 0)
                allotExpVal = 0;
            allotExp.value = allotExpVal.ToString();

            cutVal += acc;
            yield return new WaitForSeconds(wtime);
            if (wtime > 0.05f)
            {
                wtime -= 0.1f;
                if (wtime < 0.05f)
                    wtime = 0.05f;
            }
        }
    }

    /// <summary>
    /// Three checks run in order before the confirmation box: the player must not be in the state
    /// reported by IsInTS, the party must hold more than one creature, and a creature that can
    /// still fight must not be the only one left. Each refusal plays the refusal sound and shows
    /// its own message.
    /// </summary>
    private void HandlePutToStore(GameObject go)
    {
        if (TimeSpaceMgr.Instance.IsInTS())
        {
            audioMgr.ClickPlay(SoundType.UnClick);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5020"), null);

            return;
        }

        if (DataManager.I.currData.GetPokemonSize() <= 1)
        {
            //无法放生最后那一只精灵
            audioMgr.ClickPlay(SoundType.UnClick);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5021"), null);
            return;
        }

        // The health test reads the creature through DataManager at currPage rather than through
        // currDatas.
        if (DataManager.I.currData.GetPokemon(currPage).hp > 0 && DataManager.I.currData.GetPokemonNotDeadedSize() <= 1)
        {
            //无法放生最后那只能战斗的精灵
            audioMgr.ClickPlay(SoundType.UnClick);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5022"), null);
            return;
        }

        System.Action<GameObject> back = (go2) =>
        {
            UISingleton<UIPokemonMenu>.Instance.OpenMenu();
            GameUIControl.Instance.DeletePanel(gameObject);
        };

        // Moves the creature to storage only after the player confirms, then opens the party list
        // screen; its callback reopens the menu and deletes this panel.
        System.Action accept = () =>
        {
            DataManager.I.currData.PutPokemonInStore(currPage);
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_elves, back);
        };

        System.Action cfmPrompt = () =>
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6160"), accept, null);
        };
        audioMgr.ClickPlay(SoundType.Click);
        cfmPrompt();
    }

    /// <summary>
    /// The tutorial callback fires even when nothing is staged. Otherwise the creature is
    /// snapshotted, the experience is applied and deducted from exp2, any level-up panels are
    /// chained, and the page is redrawn with the staging reset.
    /// </summary>
    private void HandleApplyBtnClick(GameObject go)
    {
        if (tutorialEvent != null)
        {
            tutorialEvent();
            tutorialEvent = null;
        }

        if (allotExpVal <= 0) return;

        audioMgr.ClickPlay(SoundType.Click);

        PokemonData p = currDatas[currPage];
        logOldPokeData = p.Clone();
        var oldLv = p.lv;

        // A second clone is kept so that the single-step level-up panel receives the state from
        // before the experience was applied.
        PokemonData oldPokeData = p.Clone();
        int currentExp = (int)allotExpVal;
        p.ApplyExpUp(allotExpVal);
        logNewPokeData = p.Clone();
        GetLevelUpPokeData(logOldPokeData, logNewPokeData);
        DataManager.I.currData.exp2 -= allotExpVal;

        expAllotPanel.SetActive(false);
        // With no evolution chain, one level-up panel is shown and, when it finishes, a new-skill
        // panel if any skills were learned. With a two-step chain, LevelUp handles the sequence.
        if (p.lv > oldLv)                                     //升级的时候
        {
            if (levelUpInfo.Count == 0)
            {
                // Skills are learned now, from the post-experience data, so newSkills is fixed
                // before the panels load.
                List<SkillData> newSkills = p.TryLearnNewSkill();
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_LevelUp, (go1) =>
                    {
                        go1.GetComponent<Panel_LevelUp>().ShowPanel(oldPokeData, p, oldLv, (int)currentExp,
                        () =>
                        {
                            if (newSkills.Count > 0)
                            {
                                GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, (ui1) =>
                                {
                                    var uiInfo = new GetNewSkillUIInfo();
                                    uiInfo.target = p;
                                    uiInfo.skillLearned.AddRange(newSkills);
                                    List<GetNewSkillUIInfo> uiInfoList = new List<GetNewSkillUIInfo>();
                                    uiInfoList.Add(uiInfo);
                                    Panel_GetNewSkill.Instance.Show(uiInfoList, null);
                                });
                            }
                        }
                        );
                    });
            }
            else
            {
                int num = 0;
                LevelUp(num, logOldPokeData, p, currentExp);
            }
        }

        allotExpVal = 0;
        ChangeShow();
    }

    /// <summary>
    /// Fills levelUpInfo only when the old species evolves at all and its evolveId is below the new
    /// species' hashId. For example, evolveId 5 and new hashId 6 give two steps, while new hashId 5
    /// or an unchanged form gives none.
    /// </summary>
    void GetLevelUpPokeData(PokemonData oldpoke, PokemonData newpoke)
    {
        levelUpInfo.Clear();
        int newpokeCurrId = newpoke.GetDatabase().hashId;
        int oldpokeNextEvoId = oldpoke.GetDatabase().evolveId;

        if (oldpokeNextEvoId == 0)
            return;

        if (oldpokeNextEvoId < newpokeCurrId)
        {
            LvUpInfo x = new LvUpInfo();
            x.oldPkm = oldpoke.Clone();
            int evoLv = oldpoke.GetDatabase().evolveLevel;
            PokemonData mid = new PokemonData();
            PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(oldpokeNextEvoId);
            // The middle form is generated by RandomPokemon at the old species' evolveLevel, so
            // its stats come from that call rather than from the player's data.
            mid = db.RandomPokemon(evoLv);
            x.newPkm = mid;
            levelUpInfo.Add(x);

            LvUpInfo y = new LvUpInfo();
            y.oldPkm = mid;
            y.newPkm = newpoke;
            levelUpInfo.Add(y);
        }
    }

    /// <summary>
    /// Shows the first evolution step through NewShowPanel. When that finishes, the callback shows
    /// the next step with ShowPanel and then the new-skill panel. Skills are learned once, from the
    /// final data.
    /// </summary>
    void LevelUp(int index, PokemonData oldpoke, PokemonData newpoke, int expup)
    {
        List<SkillData> newSkills = newpoke.TryLearnNewSkill();
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_LevelUp, (go1) =>
        {
            PokemonData tPoke1 = levelUpInfo[index].oldPkm;
            // The level shown in both steps is the first step's starting level, captured once
            // here.
            int level = tPoke1.lv;
            PokemonData tPoke2 = levelUpInfo[index].newPkm;

            System.Action GetNewSkill = () =>
            {
                if (newSkills.Count > 0)
                {
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, (ui1) =>
                    {
                        var uiInfo = new GetNewSkillUIInfo();
                        uiInfo.target = newpoke;
                        uiInfo.skillLearned.AddRange(newSkills);
                        List<GetNewSkillUIInfo> uiInfoList = new List<GetNewSkillUIInfo>();
                        uiInfoList.Add(uiInfo);
                        Panel_GetNewSkill.Instance.Show(uiInfoList, null);
                    });
                }
            };

            System.Action callback = () =>
            {
                index++;
                // With two steps the index moves from 0 to 1 and is clamped there, so extra
                // callbacks replay the last step.
                if (index >= levelUpInfo.Count)
                    index = levelUpInfo.Count - 1;
                go1.GetComponent<Panel_LevelUp>().ShowPanel(levelUpInfo[index].oldPkm, levelUpInfo[index].newPkm, level, expup, GetNewSkill);
            };
            go1.GetComponent<Panel_LevelUp>().NewShowPanel(oldpoke, newpoke, tPoke2, level, expup, () => { }, callback);


        });

    }

    /// <summary>
    /// Redraws the whole page from currDatas[currPage]; paging, OnEnable and applying experience
    /// all call it.
    /// </summary>
    public void ChangeShow()
    {
        PokemonData p = currDatas[currPage];

        elvesName.text = p.GetDatabase().GetName();
        levelVal.text = p.lv.ToString();
        levelImg.fillAmount = p.GetExpRate();
        attIcon.spriteName = BattleAttributeUtil.GetIconName(p.GetDatabase().battleAttribute);
        attIcon2.spriteName = BattleAttributeUtil.GetIconName(p.battleAttribute2);
        natureBGColor.color = NGUIText.ParseColor24("27cbb5", 0);
        natureBGVal.text = p.GetTemperName();

        PokemonAbility ab = p.GetAbility();
        HP.text = ab.health.ToString();
        ATK.text = ab.attack.ToString();
        DEF.text = ab.defence.ToString();
        SPE.text = ab.speed.ToString();
        SATK.text = ab.specificAttack.ToString();
        SDEF.text = ab.specificDefence.ToString();
        spHpBar.fillAmount = p.GetHealthRate();
        labCurHp.text = p.GetHealthBarString();

        spHpBar2.fillAmount = p.GetExpRate();
        labCurHp2.text = p.GetExp() + "/" + p.GetExpNeed();
        SetUpUFx(elvesImg.transform.parent, p.hashId, GameUIType.Panel_Details);

        var skills = p.skillEquiped;
        {
            ElvesSkillNode node;
            SkillData skc;
            // Always walks four slots. Slots beyond the creature's skill count are hidden, and any
            // skills past the fourth are not shown.
            for (int i = 0; i < 4; i++)
            {
                node = skillList[i];
                if (i < skills.Count)
                {
                    skc = skills[i];
                    var skillDB = skc.GetDatabase();
                    node.Show(skillDB.attribute, skillDB.nameKey, skillDB.power, skc.times, skillDB.times, null, skillDB.damageType);
                }
                else
                {
                    node.Hide();
                }
            }
        }
        {
            // Needs a Panel_Equip on the same GameObject; equipment icons load under the same
            // groupId.
            var equipPanel = this.GetComponent<Panel_Equip>();
            equipPanel.ShowEquipIcon(p, groupId);
        }
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(p.GetDatabase().image, groupId, (tex) =>
        {
            elvesImg.mainTexture = tex;
            elvesImg.MakePixelPerfect();
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
        });

        GetRare((int)p.GetDatabase().rare);

        // The feed button is hidden for creatures that report IsSuperEvolved.
        feedBtn.SetActive(!p.IsSuperEvolved());
    }

    /// <summary>
    /// Fills the sub-panel from the shown creature. A fainted state takes precedence over an
    /// abnormal status, and no badge is shown when neither applies.
    /// </summary>
    private void LevelAddBtnClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);


        PokemonData p = currDatas[currPage];
        elvesIcon.mainTexture = null;
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(p.GetDatabase().icon, groupId, (tex) =>
        {
            elvesIcon.mainTexture = tex;
        });

        if (p.hp <= 0)
        {
            elvesState.GetComponent<UILocalize>().key = "1 binsi";
            elvesState.spriteName = Localization.Get("1 binsi");
            elvesState.gameObject.SetActive(true);
        }
        else if ((int)p.abnormal > 0)
        {
            // Indexed by the numeric abnormal value; only values 1 to 5 are reached, because 0 is
            // filtered out above.
            string[] strName = new string[] { string.Empty, "1 zhongdu", "1 shaoshang", "1 mabi", "1 shuimian", "1 bingdong" };
            string text = strName[(int)p.abnormal];
            elvesState.GetComponent<UILocalize>().key = text;
            elvesState.spriteName = Localization.Get(text);
            elvesState.gameObject.SetActive(true);
        }
        else
        {
            elvesState.gameObject.SetActive(false);
        }
        // Copies the name from the main page, so it depends on ChangeShow having run for the same
        // page.
        elvesNameE.text = elvesName.text;
        expAttIcon.spriteName = BattleAttributeUtil.GetIconName(p.GetDatabase().battleAttribute);
        levelValE.text = p.lv.ToString();
        // Shows the shared experience pool that HandleApplyBtnClick deducts from.
        haveExp.text = DataManager.I.currData.exp2.ToString();
        allotExpVal = 0;
        allotExp.value = "0";
        expAllotPanel.SetActive(true);
        if (tutorialEvent != null)
        {
            tutorialEvent();
            tutorialEvent = null;
        }
    }

    /// <summary>
    /// Editor helper. It keeps the first child of skill as a template, deletes the other children,
    /// clones three copies named 1 to 3, and rebuilds skillList with four nodes before
    /// repositioning the table.
    /// </summary>
    [ContextMenu("GetSkills")]
    public void GetSkills()
    {
        int count = skill.childCount;
        List<Transform> go = new List<Transform>();
        for (int i = 1; i < count; i++)
        {
            go.Add(skill.GetChild(i));
        }
        foreach (Transform x in go)
        {
            DestroyImmediate(x.gameObject);
        }
        skillList = new List<ElvesSkillNode>();
        ElvesSkillNode loadSkill;
        Transform s1 = skill.GetChild(0);
        s1.name = 0.ToString();
        skillList.Add(s1.GetComponent<ElvesSkillNode>());

        for (int i = 1; i < 4; i++)
        {
            Transform newSkill = Instantiate(s1);
            newSkill.parent = skill;
            newSkill.name = i.ToString();
            newSkill.localScale = Vector3.one;
            loadSkill = newSkill.GetComponent<ElvesSkillNode>();
            skillList.Add(loadSkill);
        }
        skill.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Rarity values 1 to 4 each set a localization key and a sprite; any other value leaves the
    /// badge unchanged.
    /// </summary>
    private void GetRare(int pokerare)
    {
        switch (pokerare)
        {
            case 1:
                Rare.GetComponent<UILocalize>().key = "Ordinary";
                Rare.spriteName = Localization.Get("Ordinary");
                break;
            case 2:
                Rare.GetComponent<UILocalize>().key = "Elite";
                Rare.spriteName = Localization.Get("Elite");
                break;
            case 3:
                Rare.GetComponent<UILocalize>().key = "Rare";
                Rare.spriteName = Localization.Get("Rare");
                break;
            case 4:
                Rare.GetComponent<UILocalize>().key = "Celestial";
                Rare.spriteName = Localization.Get("Celestial");
                break;
        }
    }

    public int ReturnCurrPage()
    {
        return currPage;
    }


    public Texture GetCurrentPokemonTexture()
    {
        return elvesImg.mainTexture;
    }

    /// <summary>
    /// Swaps the feed button for the zhuzhan button. Clicking it opens the rent panel and deletes
    /// this panel; the handler is replaced on each call rather than added again.
    /// </summary>
    public void ShowZhuZhanBtn()
    {
        zhuzhanBtn.SetActive(true);
        feedBtn.SetActive(false);
        UIEventListener.Get(zhuzhanBtn).onClick = (go) =>
        {
            Debug.Log("点击了助战按钮");
            Panel_PokemonRent.Instance.ShowUI(true);
            GameUIControl.Instance.DeletePanel(gameObject);
        };

    }

}
