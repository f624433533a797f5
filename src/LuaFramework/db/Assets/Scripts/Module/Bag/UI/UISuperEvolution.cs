/*
 * Lists the player's super-evolvable PokemonData, previews the first one's evolution, and performs
 * it on click. Start fills pmList, then SetSEIList fills the slots and, for slot 0, stores the
 * current creature, its SuperEvolution record and target ID through SetEvoBtn before drawing the
 * preview. ClickEvo checks the requirement, deducts the items and plays the particle effect. When
 * the effect ends, AddNewPM replaces the creature with an evolved copy, and GetNewSkill teaches
 * the evolution skill and rebuilds the list. curPMData, se and curAfterPMID carry state across
 * these steps.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISuperEvolution : UISingleton<UISuperEvolution>
{
    [SerializeField]
    List<SuperEvolutionItem> seiList;
    [SerializeField]
    List<SuperEvolutionProper> sepList;

    [SerializeField]
    UISprite PMPropertiesIcon;
    [SerializeField]
    UISprite PMPropertiesIcon2;
    [SerializeField]
    UILabel PMName;
    [SerializeField]
    UITexture PMImage;
    [SerializeField]
    UIButton EvoBtn;
    [SerializeField]
    UILabel skillContent;
    [SerializeField]
    UILabel PMCount;
    [SerializeField]
    ParticleSystem evoPS;
    [SerializeField]
    GameObject evoBack;
    [SerializeField]
    GameObject close;
    [SerializeField]
    UISECompose uiSEConpose;

    /// <summary>
    /// Slot i shows pmList[i], and index 0 is the entry that gets previewed and evolved.
    /// </summary>
    List<PokemonData> pmList;
    GameData curData;

    /// <summary>
    /// Set only by SetEvoBtn for slot 0, and cleared to null after the new skill panel opens.
    /// </summary>
    PokemonData curPMData;
    PokemonData evoPMData;

    SuperEvolution se;
    int curAfterPMID;

    void Start()
    {
        // Shows the main view and hides the compose panel, unless the backpack flag forces the
        // compose panel open.
        ShowUISECompose(false);
        UISingleton<Panel_Money>.Instance.Show(true);
        curData = DataManager.I.currData;
        InitPM();
        SetSEIList();
        UIEventListener.Get(EvoBtn.gameObject).onClick = ClickEvo;
        UIEventListener.Get(close.gameObject).onClick = ClickClose;
    }

    void InitPM()
    {
        pmList = SuperEvolutionDataManager.GetSuperEvolvablePkms();
        PMCount.text = string.Format(Localization.Get("k5235"), pmList.Count.ToString());
    }

    void ClickClose(GameObject go)
    {
        // Hides the money panel that Start showed.
        UISingleton<Panel_Money>.Instance.Show(false, 0);
        GameUIControl.Instance.AllowControl();
        Destroy(gameObject);
    }

    void ClickEvo(GameObject go)
    {
        // With no evolvable entry selected, or with the requirement unmet, only a tip is shown and
        // nothing changes.
        if (curPMData != null && se != null)
        {
            if (SuperEvolutionItem.JudgeCanEvo(curPMData , se))
            {
                // The items are deducted here, before the effect plays and before the creature is
                // replaced.
                DataManager.I.currData.UpdateItemAmount(se.evoItemID, -se.itemNum);
            }
            else
            {
                MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k900038"));
                return;
            }
            
        }
        else
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k900038"));
            return;
        }
        evoBack.gameObject.SetActive(true);
        evoPS.gameObject.SetActive(true);
        StartCoroutine(PlayEvoPS());
    }

    IEnumerator PlayEvoPS()
    {
        UnifiedChange.ResetShader(evoPS.transform);
        evoPS.Play();
        // Waits one frame at a time until the particle system stops playing.
        while (evoPS.isPlaying)
        {
            yield return 1;
        }

        // Undoes the black tint set in RefreshEvoPMInfo, revealing the evolved image.
        PMImage.color = Color.white;
        evoPS.gameObject.SetActive(false);
        AddNewPM();
        yield return new WaitForSeconds(0.5f);
        evoBack.gameObject.SetActive(false);
    }

    void AddNewPM()
    {
        PokemonMgr mgr = PokemonMgr.Instance;

        PokemonDataInDB orginPokemonData = curPMData.GetDatabase();
        // Experience is the amount GetExp gives from level 1 to the current level, plus the stored
        // exp, so the level-1 copy can be raised by ApplyExpUp.
        int exp = mgr.GetExp(orginPokemonData.expRare, 1, curPMData.lv);

        exp += (int)curPMData.exp;

        PokemonDataInDB evoInDB = mgr.GetPokemonDataInDB(curAfterPMID);

        // Creates a fresh level-1 instance of the target and then copies over skills, second
        // attribute, temper, struggling and individual values.
        evoPMData = evoInDB.RandomPokemon(1);

        evoPMData.ApplyExpUp(exp);
        evoPMData.skillEquiped = curPMData.skillEquiped;
        evoPMData.skillLearned = curPMData.skillLearned;
        evoPMData.battleAttribute2 = curPMData.battleAttribute2;
        evoPMData.temper = curPMData.temper;
        evoPMData.struggling = curPMData.struggling;
        evoPMData.individual = curPMData.individual;

        // The original is removed from both the bag and the store before the evolved copy is
        // captured.
        curData.BagRemovePokemon(curPMData);
        curData.DeletePokemonInStore(curPMData);
        curData.CapturePokemon(evoPMData);

        // GetNewSkill is handed to the captured tip as its callback.
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, delegate (GameObject go1) {
            go1.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, evoPMData, GetNewSkill);
        });
    }

    void GetNewSkill()
    {
        // se must still be set here, because it is cleared only inside the panel callback below.
        SkillData newSkills; evoPMData.TryLearnSkill(se.evoSkillID, out newSkills);

        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, delegate (GameObject ui) {
            GetNewSkillUIInfo info = new GetNewSkillUIInfo();
            info.target = evoPMData;
            info.skillLearned.Add(newSkills);

            List<GetNewSkillUIInfo> skillList = new List<GetNewSkillUIInfo>();
            skillList.Add(info);

            Panel_GetNewSkill.Instance.Show(skillList, null);

            // The evolved creature has replaced the original, so the list is rebuilt from fresh
            // data and the selection reset.
            curPMData = null;
            se = null;
            InitPM();
            SetSEIList();
        });
    }

    public void SetSEIList()
    {
        // Extra slots are hidden; for example, 5 slots and 3 entries leave slots 3 and 4 inactive.
        for (int i = 0; i < seiList.Count; i++)
        {
            if (pmList.Count > i)
            {
                seiList[i].gameObject.SetActive(true);
                PokemonData pm = pmList[i];
                string icon = string.Empty;
                string pmIcon = string.Empty;
                SuperEvolution svp = null;
                if (pm != null)
                {
                    pmIcon = pm.GetDatabase().icon;
                    svp = MonoSingleton<SuperEvolutionDataManager>.Instance.GetSuperEvolution(pm.hashId);
                    if (svp != null)
                    {
                        Item item = MonoSingleton<ItemMgr>.Instance.GetItem(svp.evoItemID);
                        if (item != null)
                        {
                            icon = item.database.icon;
                        }
                        // Only slot 0 sets the button state and preview, and SetEvoBtn runs first
                        // so that RefreshEvoPMInfo sees the new se.
                        if (i == 0)
                        {
                            bool isShow = seiList[i].JudgeCanEvo(svp, pm);
                            SetEvoBtn(isShow, pm, svp.pmAfterID, svp);
                            RefreshEvoPMInfo(svp.pmOrginID, svp.pmAfterID);
                        }
                    }
                }
                // Called even when pm or svp is null, in which case the icon strings stay empty.
                seiList[i].SetData(pmIcon, icon, pm, svp);
            }
            else
            {
                seiList[i].gameObject.SetActive(false);
            }
        }
    }

    public void ShowUISECompose(bool isShow)
    {
        // When the backpack flag is set, the compose panel is shown whatever isShow says.
        if (Panel_Backpack.OpenBPrec)
        {
            root.gameObject.SetActive(false);
            uiSEConpose.gameObject.SetActive(true);
        }
        else
        {
            root.gameObject.SetActive(!isShow);
            uiSEConpose.gameObject.SetActive(isShow);
        }
        
    }

    public void SetEvoBtn(bool isShow, PokemonData orginPM, int afterPMID ,SuperEvolution _se)
    {
        // Stores the state that ClickEvo and AddNewPM later read.
        curPMData = orginPM;
        se = _se;
        curAfterPMID = afterPMID;
    }

    public void RefreshEvoPMInfo(int orginPMID, int evoPMID)
    {
        //clear
        PMImage.color = Color.black;
        // An ID of 0 leaves the image black and skips the rest of the refresh.
        if (evoPMID == 0) { return; }

        int groupId = 7474;

        PokemonDataInDB evoPM = PokemonMgr.Instance.GetPokemonDataInDB(evoPMID);
        // Loads the texture under a group ID and unloads that group after assigning it.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(evoPM.image, groupId, delegate (Texture tex)
        {
            PMImage.mainTexture = tex;
            PMImage.MakePixelPerfect();
            ResourceMgr<Texture , TextureMgr>.Instance.UnLoad(groupId);
        });

        // Drops the first two characters of the localized name.
        PMName.text = evoPM.GetName().Substring(2);
        PokemonDataInDB orginPM = PokemonMgr.Instance.GetPokemonDataInDB(orginPMID);
        RefreshSuperEvolutionProper(orginPM.racialAbility, evoPM.racialAbility);

        if(se != null)
        {
            string strKey = SkillDataMgr.Instance.GetData(se.evoSkillID).descKey;
            skillContent.text = Localization.Get(strKey);
        }


        PMPropertiesIcon.spriteName = orginPM.GetBattleAttributeIconName();
        // The second attribute comes from the owned creature, not the database entry, and 0 clears
        // the icon.
        if (curPMData != null && curPMData.battleAttribute2 != 0)
        {
            PMPropertiesIcon2.spriteName = BattleAttributeUtil.GetIconName(curPMData.battleAttribute2);
        }
        else
        {
            PMPropertiesIcon2.spriteName = string.Empty;
        }
    }

    void RefreshSuperEvolutionProper(PokemonAbility orginPM, PokemonAbility afterPM)
    {
        // sepList needs at least six entries, in the order attack, defence, health, special
        // attack, special defence, speed.
        SuperEvolutionProper sep = sepList[0];
        sep.SetData(orginPM.attack, afterPM.attack , Localization.Get("k8037"));

        sep = sepList[1];
        sep.SetData(orginPM.defence, afterPM.defence , Localization.Get("k8038"));

        sep = sepList[2];
        sep.SetData(orginPM.health, afterPM.health , Localization.Get("k8036"));

        sep = sepList[3];
        sep.SetData(orginPM.specificAttack, afterPM.specificAttack, Localization.Get("k8039"));

        sep = sepList[4];
        sep.SetData(orginPM.specificDefence, afterPM.specificDefence, Localization.Get("k8040"));

        sep = sepList[5];
        sep.SetData(orginPM.speed, afterPM.speed, Localization.Get("k8041"));      
    }

    void OnDestroy()
    {
        // Releases the list, cached data and selection references when the panel is destroyed.
        for (int i = 0; i < sepList.Count; i++)
        {
            sepList[i] = null;
        }
        sepList = null;

        for (int i = 0; i < pmList.Count; i++)
        {
            pmList[i] = null;
        }
        pmList = null;

        curData = null;
        curPMData = null;
        evoPMData = null;
        se = null;
    }
}
