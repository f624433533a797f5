/*
 * Shows, one after another, each skill that a list of pokemon has just learned, and lets the
 * player replace an equipped skill when the pokemon has no free slot. Show stores the list and a
 * completion callback. ShowInfo fills the panel for the current pokemon, and ShowInfo2 and
 * LoadEquipSkill fill the new-skill row and one row per equipped skill. Confirm swaps the selected
 * equipped skill for the new one, while Cancel and OK keep the current skills; all three end in
 * Judge, which advances currentSkillIndex and then currentPokeIndex and redraws after a short
 * delay. When both lists run out, ClosePanel resets the shared skill-book state, runs the callback
 * and removes the panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 显示获得的新技能
/// </summary>
public class Panel_GetNewSkill : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no panel is alive.
    /// </summary>
    public static Panel_GetNewSkill Instance
    {
        get; private set;
    }

    public GameObject root;

    public GameObject btn_Confirm;

    public UILabel lab_btnConfirm;

    public GameObject btn_Cancel;

    public UILabel lab_Name;

    public UILabel lab_tipsContent;

    public UILabel lab_tipsContent2;

    public GameObject prefab;

    public UILabel lab_skillDes;

    public MyUITable item_table;

    public GameObject btn_OK;

    /// <summary>
    /// Row showing the skill being learned; ShowInfo2 assigns its skill, and ClickConfirm reads its
    /// hashId as the skill to swap in.
    /// </summary>
    public ItemSkillInDB newSkillData;

    PokemonData pokemon_data;

    /// <summary>
    /// Position in skillListInfo. Show does not reset it, so a fresh instance starts at zero.
    /// </summary>
    int currentPokeIndex;

    /// <summary>
    /// Position in the current pokemon's skillDataList; Judge sets it back to zero when moving to
    /// the next pokemon.
    /// </summary>
    int currentSkillIndex;

    /// <summary>
    /// Number of equipped-skill rows LoadEquipSkill filled. A value of 4 or more enables the
    /// replace choice.
    /// </summary>
    int currentPokeEquipCount;

    [SerializeField]
    UILabel lab_tips;

    bool isTipShow;

    List<ItemSkillInDB> itemSkillList;

    /// <summary>
    /// Equipped-skill row whose skill ClickConfirm swaps out; ShowInfo preselects the first row and
    /// ClickItem changes it.
    /// </summary>
    GameObject currentSeletSkill;

    public TweenScale ts;

    public TweenScale ts_Starty1_left;
    public TweenRotation tr_Starty1_left;
    public TweenScale ts_Startg2_left;
    public TweenRotation tr_Startg2_left;

    public TweenScale ts_Starty1_right;
    public TweenRotation tr_Starty1_right;
    public TweenScale ts_Startg2_right;
    public TweenRotation tr_Startg2_right;

    /// <summary>
    /// Written on every pass of LoadEquipSkill's row loop, so it keeps only the result for the last
    /// listed skill: true when that skill differs from the one being learned.
    /// </summary>
    bool isFullEquipSkill;

    List<SkillData> skillDataList;

    List<GetNewSkillUIInfo> skillListInfo;

    Action callBack;

    AudioManager am;

    /// <summary>
    /// Equipped skills of the current pokemon that are not in its learned list. It is built lazily
    /// once per pokemon and set back to null when Judge moves on.
    /// </summary>
    List<SkillData> oldSkillList;


    /// <summary>
    /// The root stays hidden until ShowInfo activates it.
    /// </summary>
    void Awake() {
        Instance = this;
        am = ResourceMgr<AudioClip, AudioManager>.Instance;
        root.SetActive(false);
        itemSkillList = null;
    }

    void Start() {
        UIEventListener.Get(btn_Confirm).onClick = ClickConfirm;
        UIEventListener.Get(btn_Cancel).onClick = ClickCancel;
        UIEventListener.Get(btn_OK).onClick = ClickOK;
    }
	/// <summary>
	/// Keeps the current skills. It hides the backpack selection panel when the skill book flag
	/// asks for it, then advances.
	/// </summary>
	void ClickOK(GameObject go){

		am.ClickPlay (SoundType.Click);

        if(ElvesSkillBook.NotFoundObj) {
            GameObject b = GameObject.Find("Backpack_SelectPanel");
            b.SetActive(false);
            ElvesSkillBook.NotFoundObj = false;
        }

        Judge();

    }

	/// <summary>
	/// Steps to the next skill, or to the next pokemon once all its skills are shown, or closes.
	/// Example: two pokemon with 1 and 2 skills go through (0,0), (1,0), (1,1) and then close.
	/// </summary>
	void Judge(){
		ResetItemSelect ();	

		currentSkillIndex++;

        if(currentSkillIndex >= skillDataList.Count) {	
            currentPokeIndex++;
            if(currentPokeIndex < skillListInfo.Count) {
                oldSkillList = null;
                currentSkillIndex = 0;
                StartCoroutine(AgainShow2());
            }
            else {
                ClosePanel();
            }
        }
        else {
            StartCoroutine(AgainShow2());
        }
	}

	/// <summary>
	/// A skill book is used up only on confirm, and only when an ID is set. Cancel and OK leave the
	/// item count unchanged.
	/// </summary>
	void ClickConfirm(GameObject go){

        //减少技能书
        if(ElvesSkillBook.SkillBookID != 0) {
            DataManager.I.currData.UpdateItemAmount(ElvesSkillBook.SkillBookID,-1);
            Panel_Backpack.Instance.Refresh(0);
        }

		am.ClickPlay (SoundType.Click);

		// Replaces the selected equipped skill with the new one, matching both by hashId.
		pokemon_data.SwapSkill(currentSeletSkill.GetComponent<ItemSkillInDB>().GetSkill.hashId,newSkillData.GetSkill.hashId);

		if(ElvesSkillBook.NotFoundObj){
			GameObject go_backpackSelectPanel  = GameObject.Find ("Backpack_SelectPanel");
			go_backpackSelectPanel.SetActive (false);
			ElvesSkillBook.NotFoundObj = false;
		}
		Judge ();
	}

	/// <summary>
	/// Counts the skill just shown as equipped, so the next skill for the same pokemon sees one
	/// fewer free slot. Example: an old list of [A,B,C] grows to [A,B,C,X]; at 4 the next skill
	/// falls back to the full equipped list and offers replacement.
	/// </summary>
	IEnumerator AgainShow2(){

        if(oldSkillList != null && oldSkillList.Count < 4) {
            oldSkillList.Add(newSkillData.GetSkill);
        }

		root.SetActive (false);

		ResetItem ();
		// Hides the panel briefly before redrawing; the row skills were already cleared by
		// ResetItem.
		yield return new WaitForSeconds (0.2f);
		ShowInfo (skillListInfo[currentPokeIndex]);
	    yield return null;
	}

	/// <summary>
	/// Redraws at once and hides the whole object rather than root.
	/// </summary>
	void AgainShow(){
		gameObject.SetActive (false);
		ResetItem ();
		ShowInfo (skillListInfo [currentPokeIndex]);
	}
		

	/// <summary>
	/// Restores the unselected sprite and hides the selection marker on every row.
	/// </summary>
	void ResetItemSelect(){
		for(int i=0;i<itemSkillList.Count;i++){
			itemSkillList [i].item_Panel.GetComponent<UISprite> ().spriteName = "g5";
			itemSkillList [i].item_Panel.GetComponent<UISprite> ().GetComponent<ItemSkillInDB>().selectSprite.gameObject.SetActive (false);
		}
	}
	void ClickCancel(GameObject go){
		am.ClickPlay (SoundType.Click);

		if(ElvesSkillBook.NotFoundObj){
			GameObject go_backpackSelectPanel  = GameObject.Find ("Backpack_SelectPanel");
			go_backpackSelectPanel.SetActive (false);
			ElvesSkillBook.NotFoundObj = false;
		}

		Judge();
	}

	/// <summary>
	/// Runs the callback once and then drops it. SkillBookID is reset before the callback runs.
	/// </summary>
	void ClosePanel(){

        ElvesSkillBook.SkillBookID = 0;

        itemSkillList.Clear();

		gameObject.SetActive (false);

		if(callBack != null) {
			callBack ();
		}

        callBack = null;

		// 删除队列中的该Panel;
		GameUIControl.Instance.DeletePanel (gameObject);
	}

	/// <summary>
	/// Rows are only wired for clicks once they hold a skill, so go is a filled row.
	/// </summary>
	void ClickItem(GameObject go){
		
		am.ClickPlay (SoundType.Click);

		if(itemSkillList.Count == 0) {
			return;
		}

		ResetItemSelect ();

		currentSeletSkill = go;
		go.GetComponent<UISprite> ().spriteName = "g2";
		go.GetComponent<ItemSkillInDB> ().selectSprite.gameObject.SetActive (true);
		SkillDataInDB data = go.GetComponent<ItemSkillInDB> ().GetSkill.GetDatabase ();
		lab_tips.gameObject.SetActive (true);
		// Places the description tip 230 units above the clicked row's local y.
		lab_tips.transform.localPosition = new Vector3(lab_tips.transform.localPosition.x,230 + go.transform.localPosition.y, lab_tips.transform.localPosition.z);
		lab_tips.text = string.Format(Localization.Get("k6003"),data.GetDesc());
	}

	/// <summary>
	/// The list must hold at least currentPokeIndex+1 entries, and each entry needs at least one
	/// learned skill, or indexing fails.
	/// </summary>
	public void Show(List<GetNewSkillUIInfo> dataSkill,Action callBack){

        skillListInfo = dataSkill;

        this.callBack = callBack;

        ShowInfo (skillListInfo[currentPokeIndex]);
	}

	/// <summary>
	/// Rewinds every tween before playing it forward, so each redraw replays the full intro
	/// animation.
	/// </summary>
	void ShowInfo(GetNewSkillUIInfo data){

        ts.ResetToBeginning();
        ts_Startg2_left.ResetToBeginning();
        ts_Startg2_right.ResetToBeginning();
        ts_Starty1_left.ResetToBeginning();
        ts_Starty1_right.ResetToBeginning();
        tr_Startg2_left.ResetToBeginning();
        tr_Startg2_right.ResetToBeginning();
        tr_Starty1_left.ResetToBeginning();
        tr_Starty1_right.ResetToBeginning();

        pokemon_data 			= data.target;
		skillDataList 			= data.skillLearned;
        am.PlaySound(SoundType.GetNewSkills);
        root.SetActive (true);
        ts_Startg2_left.PlayForward();
        ts_Startg2_right.PlayForward();
        ts_Starty1_left.PlayForward();
        ts_Starty1_right.PlayForward();
        tr_Startg2_left.PlayForward();
        tr_Startg2_right.PlayForward();
        tr_Starty1_left.PlayForward();
        tr_Starty1_right.PlayForward();
        ts.PlayForward();

        ShowInfo2(skillDataList [currentSkillIndex]);
		lab_Name.text    	= pokemon_data.GetDatabase ().GetName ();

		// Replacement is offered only when 4 or more equipped rows are shown and the last listed
		// skill differs from the new one; otherwise only OK is shown.
		if(currentPokeEquipCount >= 4 && isFullEquipSkill){

          
            currentSeletSkill = itemSkillList[0].gameObject;
            currentSeletSkill.GetComponent<UISprite>().spriteName = "g2";
            currentSeletSkill.GetComponent<ItemSkillInDB>().selectSprite.gameObject.SetActive(true);
            SkillDataInDB skillInfo = currentSeletSkill.GetComponent<ItemSkillInDB>().GetSkill.GetDatabase();
            lab_tips.gameObject.SetActive(true);
            // Fixed y=175 for the preselected first row, unlike ClickItem's offset from the row
            // position.
            lab_tips.transform.localPosition = new Vector3(lab_tips.transform.localPosition.x, 175, lab_tips.transform.localPosition.z);
            lab_tips.text = string.Format(Localization.Get("k6003"), skillInfo.GetDesc());

            btn_Confirm.SetActive(true);
            btn_Cancel.SetActive(true);
            btn_OK.SetActive(false);
            lab_tipsContent2.gameObject.SetActive(false);
            lab_tipsContent.gameObject.SetActive(true);

        }
		else{
            btn_Confirm.SetActive(false);
            btn_Cancel.SetActive(false);
            btn_OK.SetActive(true);
            lab_tipsContent.gameObject.SetActive(false);
            lab_tipsContent2.gameObject.SetActive(true);
        }
	}

	/// <summary>
	/// Updates the new-skill row and description, then rebuilds the equipped rows for this skill.
	/// </summary>
	void ShowInfo2(SkillData sData){
        am.PlaySound(SoundType.GetNewSkills);
        SkillDataInDB data = sData.GetDatabase ();
		lab_skillDes.text		= Localization.Get ("k8227") + data.GetDesc();
		newSkillData.GetSkill = sData;
		newSkillData.SetSkill ();
		LoadEquipSkill (sData);
	}

	/// <summary>
	/// True when hashId is among the pokemon's equipped skills, checked on a cloned list.
	/// </summary>
	bool IsSaveSkill(int hashId){
		List<SkillData> list_sData = pokemon_data.CloneSkillEquiped ();
		for(int i=0;i<list_sData.Count;i++){
			if(list_sData[i].hashId == hashId){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Hides rows that got no skill in this pass; ResetItem empties them before each redraw.
	/// </summary>
	void RemoveItem(){
		for(int i=0;i<itemSkillList.Count;i++){
			if(itemSkillList[i].GetSkill == null){
				itemSkillList [i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Clears every row's skill so that RemoveItem hides the rows left unused.
	/// </summary>
	void ResetItem(){
		for(int i=0;i<itemSkillList.Count;i++){
			itemSkillList [i].GetSkill = null;
		}
	}

	/// <summary>
	/// Notifies Panel_Details, if present, that this panel is gone, and clears the static Instance.
	/// </summary>
	void OnDestroy(){
		if(Panel_Details.Instance != null){
			Panel_Details.Instance.ChangeShow ();
		}
        am = null;
        Instance = null;
        pokemon_data = null;
        callBack = null;
	}

    /// <summary>
    /// 除了宝石对话框的技能之外的所有技能
    /// </summary>
    bool SelectOldSkill(int hashId) {
        // Returns true when hashId is not among the skills being learned.
        for(int i=0;i<skillDataList.Count;i++) {
            if(skillDataList[i].hashId == hashId) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Equipped skills minus the learned ones. Example: equipped [A,B,X] with learned [X] gives
    /// [A,B].
    /// </summary>
    List<SkillData> GetOldSkillList() {
        List<SkillData> list = new List<SkillData>();
        List<SkillData> list_sData = pokemon_data.CloneSkillEquiped();

        for(int i=0;i< list_sData.Count;i++) {
            if(SelectOldSkill(list_sData[i].hashId)) {
                list.Add(list_sData[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Builds oldSkillList lazily, as the start of LoadEquipSkill does.
    /// </summary>
    void ShowSkill() {
        if(oldSkillList == null) {
            oldSkillList = GetOldSkillList();
        }
    }

	/// <summary>
	/// Builds one row per skill to display, reusing row objects already under item_table and adding
	/// only the missing ones.
	/// </summary>
	void LoadEquipSkill(SkillData sSData){

        if(oldSkillList == null) {
            oldSkillList = GetOldSkillList();
        }

        List<SkillData> list_sData;

        list_sData = pokemon_data.CloneSkillEquiped();

        // With fewer than 4 old skills there is a free slot, so only those are listed. Otherwise
        // the full equipped list is shown for replacement. Example: equipped [A,B,C,D] with
        // learned X gives old=[A,B,C,D], so all four rows are shown.
        if(oldSkillList.Count < 4) {
            list_sData = oldSkillList;
        }

        currentPokeEquipCount = list_sData.Count;
        int skill_num = item_table.GetComponentsInChildren<ItemSkillInDB> ().Length;

        // With no rows yet, a new list is created; otherwise the existing list is extended by the
        // shortfall.
        if(skill_num == 0) {
            itemSkillList = new List<ItemSkillInDB>();
            for(int i=0;i< list_sData.Count;i++) {
                itemSkillList.Add(NGUITools.AddChild(item_table.gameObject, prefab).GetComponent<ItemSkillInDB>());
            }
        }
        else if((skill_num < currentPokeEquipCount)) {
            int num = list_sData.Count - skill_num;
            for(int i=0;i< num;i++) {
                itemSkillList.Add(NGUITools.AddChild(item_table.gameObject, prefab).GetComponent<ItemSkillInDB>());
            }
        }

        for(int i=0;i< list_sData.Count;i++) {
            // A listed skill equal to the new one gets no row setup; its row stays empty and
            // RemoveItem hides it.
            if(sSData.hashId != list_sData[i].hashId) {
                itemSkillList[i].gameObject.SetActive(true);
                itemSkillList[i].GetSkill = list_sData[i];
                itemSkillList[i].SetSkill();
                UIEventListener.Get(itemSkillList[i].item_Panel).onClick = ClickItem;
                isFullEquipSkill = true;
            }
            else {
                isFullEquipSkill = false;
            }
        }
        item_table.repositionNow = true;
        // Runs after the table is flagged for reposition, so rows left without a skill end up
        // inactive.
        RemoveItem();
    }

}
