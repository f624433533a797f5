/*
 * Runs the battle screen's command UI. A top-level menu (catch, switch, fight, recover, run away)
 * switches between second-level panels whose nodes are filled by the Update* methods from data
 * lists and asynchronously loaded textures. Every click is turned into a list index parsed from
 * the clicked node's GameObject name, matched against the stored data list and forwarded to a
 * controller through the public delegate fields. The panel also runs a two-digit countdown, a
 * scrolling message log and the win and lose panels. Start must run before any click, and the
 * matching Update* method must have filled a data list before its nodes are clicked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Acts as a scene singleton through the static Instance property, which is set in Awake and
/// cleared in OnDestroy.
/// </summary>
public class Panel_Fighting : MonoBehaviour{

	/// <summary>
	/// Null before Awake runs and again once this panel is destroyed.
	/// </summary>
	public static Panel_Fighting Instance{
		get;set;
	}
	
	public UIScrollView mbScrollView;
	public UILabel mbMsg;
	public GameObject selectPanel;
	public List<UIScrollView> selectPanels;
	public List<FightSelectNode> selNodes;

	public Transform msgPanel;
	public List<FightElvesMsg> feMsgNodes;

	public Transform skillPanel;
	public List<ElvesSkillNode> skillList;

	public Transform recoverPanel;
	public List<FightItemNode> recoverList;

	public Transform catchPanel;
	public List<FightItemNode> catchList;

	public Transform elvesPanel;
	public List<FightElvesNode> elvesList;
	[SerializeField] GameObject dieingMessage;
	//关闭UI时释放用
#pragma warning disable 0414
	int groupId = 206;
#pragma warning restore 0414
#pragma warning disable 0414
	/// <summary>
	/// The second-level panel now shown; HandleSelBtnChange hides it before swapping in another,
	/// and Start points it at selectPanels[2], the one panel left active there.
	/// </summary>
	UIScrollView currSelectPanel;
#pragma warning restore 0414
	/// <summary>
	/// Each data list is index-aligned with its node list (skillList, recoverList, catchList,
	/// elvesList), so node i shows entry i and click handlers read entry i.
	/// </summary>
	List<SkillData> skillDataList;
	List<ItemData> recoverDataList;
	List<ItemData> cathDataList;
	List<UIPkmInBag> pkmDataList;

	//MsgboxPanel
	public GameObject msgBoxPanel;
	RiseTextMar riseTextMar;

	//CD时间
	public GameObject cdTimePanel;
	public List<UISprite> cdTimeList;
	
	//WinPanel
	public GameObject winPanel;
	public GameObject btnWin;
	public Transform winNodePanel;
	public List<FightWinNode> winNodeList;

	//LosePanel
	public GameObject losePanel;
	public GameObject btnLose;
	public GameObject btnToEP;
	/// <summary>
	/// Filled from the backpack selection panel on confirm, before HandleRecoverClick runs, so
	/// recoverClick handlers can read the chosen index here.
	/// </summary>
	public static int PkmIndex = 0;
	public UILabel btnToEPName;

	public ParticleSystem ps;

	public UISprite selectBox;
	public List<FightElvesNode> selElvesNodes;
	public FightElvesMsg elvesMsgNodePre;
	//用于记录MessageBox消息
	System.Text.StringBuilder msgRecord;
	SkillData currSkill;
	List<FightElvesControl> currFECNodes;
	/// <summary>
	/// True when the chosen skill targets our own side (SelectTargetInfo.selectLeft);
	/// HandleElvesSelect sends it as skillClick's second argument.
	/// </summary>
	bool isAtkOur;
	FightSelectNode currSelNode;
	#region 控制器暴露接口
	/// <summary>
	/// skillClick gets the skill hashId, a side or member flag and a target index; without target
	/// selection the flag is damageTarget == Member and the index is 0.
	/// </summary>
	public Action<int,bool,int>skillClick;
	public Action<int>elvesClick;
	/// <summary>
	/// recoverClick returns -1 to reject the item, which leaves the menu and countdown running.
	/// </summary>
	public Func<int,int>recoverClick;
	public Action<int>catchClick;
	public Action runawayClick;
	public Action finishOrderTime;
	public Action finishShowResult;
	public Action<int> selectMenuClick;
	#endregion

	public Texture currEBallTex
	{
		get; private set;
	}
	///吃道具时是否正在加载材质
	bool isLoadRecoverTex = false;
	/// <summary>
	/// While a texture load is pending, further calls to the matching Update* method are dropped,
	/// not queued.
	/// </summary>
	bool isLoadElvesTex = false;
	bool isLoadCatchTex = false;
	Coroutine orderTimeRoutine;
	void Awake(){
		Instance = this;
		// GetComponentInParent checks the object itself first, so this passes the particle
		// system's own Transform; the effect is stopped until ShowWinPanel simulates it.
		UnifiedChange.ResetShader(ps.gameObject.GetComponentInParent<Transform>());
		ps.Stop();
		riseTextMar = this.GetComponent<RiseTextMar>();
	}
	
	void OnDestroy(){
		// These singletons can already be gone while the scene unloads, so each is null-checked;
		// UnLoad(groupId) frees every texture this panel loaded under that group.
		if(CustomMotion.Instance != null)
			CustomMotion.Instance.StopAll();
		if(ResourceMgr<Texture, TextureMgr>.Instance != null)
			ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
		Instance = null;
	}
	
	void Start () {
		winPanel.SetActive(false);
		losePanel.SetActive(false);
		ShowSelectPanel(false);
		ShowMsgBoxPanel(false);

		UIEventListener.Get(btnWin).onClick = HandleWinBtnClick;
		UIEventListener.Get(btnLose).onClick = HandleLoseBtnClick;

		// Button order is fixed: 0 catch, 1 switch, 2 fight, 3 recover, 4 run away; indices 0 to 3
		// also pick selectPanels in HandleSelBtnChange.
		UIEventListener.Get(selNodes[0].gameObject).onClick = HandleCatchBtn;
		UIEventListener.Get(selNodes[1].gameObject).onClick = HandleElvesBtn;
		UIEventListener.Get(selNodes[2].gameObject).onClick = HandleFightBtn;
		UIEventListener.Get(selNodes[3].gameObject).onClick = HandleRecoverBtn;
		UIEventListener.Get(selNodes[4].gameObject).onClick = HandleRunawayBtn;

		selectPanels[0].gameObject.SetActive(false);
		selectPanels[1].gameObject.SetActive(false);
		selectPanels[3].gameObject.SetActive(false);

		// Recover items open the backpack to pick a target first; HandleRecoverClick runs only
		// after that choice is confirmed.
		foreach (var item in recoverList) 
		{
			UIEventListener.Get(item.gameObject).onClick = OpenBackPack_Pkmon;
		}
		foreach(var item in skillList)
			UIEventListener.Get(item.gameObject).onClick = HandleSkillClick;
		foreach(var item in elvesList)
			UIEventListener.Get(item.gameObject).onClick = HandleElvesClick;
		foreach(var item in catchList)
            UIEventListener.Get(item.gameObject).onClick = HandleCatchClick;
		// Only the first target node is wired here; HandleSkillClick wires the extra nodes it
		// clones.
		UIEventListener.Get(selElvesNodes[0].gameObject).onClick = HandleElvesSelect;

		currSelectPanel = selectPanels[2];
		msgRecord = new System.Text.StringBuilder();
	}
	#region 胜利界面与失败界面
	/// <summary>
	/// Hides every node first so results from an earlier battle do not linger, then fills one node
	/// per info.
	/// </summary>
	public void ShowWinPanel(List<UIInfo> infos){
		foreach(var item in winNodeList){
			item.Hide();
		}
		foreach(var item in infos){
			var win = GetWinNode();
			win.Show(item);
		}
		UnifiedChange.ResetShader(ps.gameObject.GetComponentInParent<Transform>());
		// Advancing the effect by 3 seconds makes it appear already in progress when the panel
		// opens.
		ps.Simulate(3);
		winPanel.SetActive(true);
	}
	
	/// <summary>
	/// Reuses the first node whose bUse is false; otherwise clones winNodeList[0], named by the
	/// current count (with 3 nodes the clone is "3").
	/// </summary>
	FightWinNode GetWinNode(){
		foreach(var item in winNodeList){
			if(!item.bUse){
				return item;
			}
		}
		var node = CreateNode<FightWinNode>(winNodeList.Count, winNodePanel, winNodeList[0]);
		winNodeList.Add(node);
		return node;
	}
	
	void HandleWinBtnClick(GameObject go){
		if(finishShowResult != null)
			finishShowResult();
		winPanel.SetActive(false);
	}
#region Lose
	/// <summary>
	/// When allowReset is true the button is enabled; if resetting is already allowed only the
	/// label changes, otherwise a click asks for confirmation and then tries to unlock it.
	/// </summary>
	public void ShowLosePanel(bool allowReset){
		var gd = DataManager.I.currData;
		var box = UIConfirmationBox.Instance;
		if(allowReset){
			btnToEP.GetComponent<UIWidget>().color = Color.white;
			btnToEP.GetComponent<Collider>().enabled = true;
			if(gd.IsAllowToResetAllHpAndPPInPokemonMenu()){
				btnToEPName.text=Localization.Get("k5025");
			}
			else{
				btnToEPName.text=Localization.Get("k5026");
				UIEventListener.Get(btnToEP).onClick = ui=>{
					box.Show(Localization.Get("k8006"),()=>{
						if(gd.UnlockResetBtnInPokemonMenu()){
				btnToEPName.text=Localization.Get("k5025");
						}
						else{
							// A failed unlock leads to the buy tip, started as a coroutine instead
							// of shown inside this callback.
							StartCoroutine(ShowBuyDiamondTip());
						}
					},null);
				};
			}
		}
		else{
			// When reset is not allowed, the button is tinted and its collider turned off, so it
			// cannot be clicked.
			btnToEP.GetComponent<UIWidget>().color = new Color(0,1,1,1);
			btnToEP.GetComponent<Collider>().enabled = false;
		}
		losePanel.SetActive(true);
	}
	IEnumerator ShowBuyDiamondTip(){
		// Waits one frame so the tip appears after the confirmation box's callback has returned.
		yield return 1;
		UIConfirmationBox.Instance.Show(Localization.Get("k5027"));
	}
	void HandleLoseBtnClick(GameObject go){
		if(finishShowResult != null)
			finishShowResult();
		losePanel.SetActive(false);
	}
	#endregion 失败
	#endregion
	#region 字符
	public void PlayRiseText(Vector3 pos, string msg){
		riseTextMar.PlayRiseText(pos, msg, 0);
	}
	
	public void PlayRiseText(Vector3 pos, int msg){
		riseTextMar.PlayRiseText(pos, msg);
	}
	#endregion

	#region MsgBox
	///往消息框中写入消息.
	public void AddMsgToMsgBox(string msg){
		// A newline is added only between messages, so the log never starts with a blank line;
		// ResetPosition then resets the scroll view.
		if(msgRecord.Length > 0){
			msgRecord.Append("\n");
		}
		msgRecord.Append(msg);
		mbMsg.text = msgRecord.ToString();
		mbScrollView.ResetPosition();
	}
	///清除消息框所有消息.
	public void ClearMsgInMsgBox(){
		// A fresh builder drops the whole log; the next AddMsgToMsgBox starts without a separator.
		msgRecord = new System.Text.StringBuilder();
		mbMsg.text = string.Empty;
		mbScrollView.ResetPosition();
	}
	#endregion
	#region 技能选择面板
	public void ShowSelectPanel(bool bShow){
		selectPanel.SetActive(bShow);
	}
	public void ShowMsgBoxPanel(bool bShow){
		msgBoxPanel.SetActive(bShow);
	}
	
	public void ShowMsgPanel(bool bShow){
		msgPanel.gameObject.SetActive(bShow);
	}
	public void PlayVSAnim(VSAnimInfo info, Action end){
		BattleMode mode = MonoSingleton<BattleMgr>.Instance.mode;
		System.Action<GameObject> OnUILoaded = go => {
			var anim = go.GetComponent<UIVsAnimation>();
			anim.Play(info, end);
		};
		// Big chaos battles load their own loading screen and return early; in both branches the
		// end callback is handed to the loaded UI.
		if(mode == BattleMode.BigChaosFight){//混乱战斗
			System.Action<GameObject> OnUILoadedForChaos = go =>{
				var anim = go.GetComponent<Panel_PokemonChoasBattleLoading>();
				anim.SetSelfAndEnemyBattleTeam(MonoSingleton<PokemonChoasBattleMgr>.Instance.selfImageNames, 
				                               MonoSingleton<PokemonChoasBattleMgr>.Instance.enemyImageNames,end);
			};
			GameUIControl.Instance.LoadUINoMaskNP (GameUIType.Panel_PokemonChoasBattleLoading, OnUILoadedForChaos);
			return;
		}

		GameUIControl.Instance.LoadUINoMaskNP(GameUIType.pnl_vs_anims, OnUILoaded);
	}
	#endregion
	#region 倒计时动画
	public void PlayOrderTimeAnim(int time){
		// Only 0 to 99 fits the two digit sprites; other values are ignored without starting a
		// countdown.
		if(time < 0 || time > 99)
			return;
		orderTimeRoutine = StartCoroutine(PlayOrderTimeAnimIn(time));
	}

	void StopOrderTimeAnim(){
		if(orderTimeRoutine != null){
			StopCoroutine(orderTimeRoutine);
			orderTimeRoutine = null;
		}
	}
	
	/// <summary>
	/// Trace for time = 3: shows 3, 2, 1 for one second each, then 0 for 0.2 s, then hides the
	/// timer, closes selectPanel and calls finishOrderTime; with no handler the selection panel
	/// stays open.
	/// </summary>
	IEnumerator PlayOrderTimeAnimIn(int time){
		cdTimePanel.SetActive(true);
		SetCDTime(time);
		while(time > 0){
			SetCDTime(time);
			time--;
			yield return new WaitForSeconds(1);
		}
		SetCDTime(time);
		yield return new WaitForSeconds(0.2f);
		
		cdTimePanel.SetActive(false);
		if(finishOrderTime != null){
			selectPanel.SetActive(false);
			finishOrderTime();
		}
	}
	
	void SetCDTime(int time){
		// Ones digit goes to cdTimeList[0] and tens to cdTimeList[1]; for 27 the sprites become
		// "7" and "2".
		cdTimeList[0].spriteName = (time%10).ToString();
		cdTimeList[1].spriteName = (time/10).ToString();
	}
	#endregion
	#region 一级菜单
	///由控制器调用,0表示捕获,1表示精灵,2表示攻击,3表示回复,4表示逃跑.
	public void SetSelectBtnState(FSelectType type, bool bUse, bool bSelect){
		var index = (int)type;
		if(bUse)
			selNodes[index].Use();
		else
			selNodes[index].Nonuse();
		// Run away is never auto-selected, because its button acts immediately instead of opening
		// a panel.
		if(bUse && bSelect &&(type != FSelectType.Runaway))
		{
			HandleSelBtnChange(index);
		}
	}	
	public FightElvesMsg AddFEMsgNode(UIPkmNotInBag pkmData){
		var node = AddFEMsgNodeIn();
		node.Use(pkmData);
		return node;
	}
	
	/// <summary>
	/// Reuses the first message node whose isUse is false; only when none is free is a new one made
	/// from the prefab and parented under msgPanel.
	/// </summary>
	FightElvesMsg AddFEMsgNodeIn(){
		FightElvesMsg node = null;
		foreach(var item in feMsgNodes){
			if(!item.isUse){
				node = item;
				break;
			}
		}
		if(node == null){
			node = GameObject.Instantiate(elvesMsgNodePre) as FightElvesMsg;
			node.transform.parent = msgPanel;
			node.transform.localScale = Vector3.one;
			feMsgNodes.Add(node);
		}
		return node;
	}
	/// <summary>
	/// Each top-level handler hides the target-selection box, then switches to its panel by fixed
	/// index.
	/// </summary>
	void HandleCatchBtn(GameObject go){
		selectBox.gameObject.SetActive(false);
		int index = 0;
		
		HandleSelBtnChange(index);
	}
	
	void HandleElvesBtn(GameObject go){
		selectBox.gameObject.SetActive(false);
		int index = 1;
		
		HandleSelBtnChange(index);
	}
	void HandleFightBtn(GameObject go){
		selectBox.gameObject.SetActive(false);
		int index = 2;
		
		HandleSelBtnChange(index);
	}
	void HandleRecoverBtn(GameObject go){
		selectBox.gameObject.SetActive(false);
		int index = 3;
		
		HandleSelBtnChange(index);
	}
	///处理下层菜单数据改变 id从0开始
	void HandleSelBtnChange(int id){
		// Clicks on a disabled button are ignored; otherwise the highlight and visible panel move
		// to the new index.
		if( selNodes[id].bUse ){
			if(currSelNode != null) currSelNode.ShowSelectBG(false);
			currSelNode = selNodes[id];
			currSelNode.ShowSelectBG(true);
			currSelectPanel.gameObject.SetActive(false);
			currSelectPanel = selectPanels[id];
			currSelectPanel.gameObject.SetActive(true);
			// The catch table is laid out at once; the recover table only sets repositionNow,
			// which lays it out on its next update.
			catchPanel.GetComponent<UITable>().Reposition();
			if(id == 3){
				var table = recoverPanel.GetComponent<UITable>();
				if(table != null){
					table.repositionNow = true;
				}
			}
			
			if(selectMenuClick != null) selectMenuClick(id);
		} 
	}
	void HandleRunawayBtn(GameObject go){
		// Running away needs an enabled button and a handler; it closes the menu and stops the
		// countdown before notifying.
		if(selNodes[4].bUse && runawayClick != null){
			selectPanel.SetActive(false);
			StopOrderTimeAnim();
			cdTimePanel.SetActive(false);
			runawayClick();
		}
	}
#endregion
	#region 二级菜单
	///吃道具回复pp或血量
	void HandleRecoverClick(GameObject go){
		// The node's name is its list index, so the same index reads both recoverList and
		// recoverDataList.
		var index = Convert.ToInt32(go.name);
		if(recoverClick != null){
			var node = recoverList[index];
			if(node.bUse){
				var flag = recoverClick(recoverDataList[index].hashId);
				if(flag == -1){//因为先检验数目
	                return;
	            }
				selectPanel.SetActive(false);
				StopOrderTimeAnim();
				cdTimePanel.SetActive(false);
			}
		}
	}

	///打开背包进行选择
	void OpenBackPack_Pkmon(GameObject go)
	{
		// While the backpack selection is open, the whole battle menu (selectPanel's parent) is
		// hidden; both confirm and cancel show it again and delete the backpack panel.
		var index = Convert.ToInt32(go.name);
		var node = recoverList[index];
		if(node.bUse)
		{
			GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Backpack_SelectPanel, bp_select=>
			{
				var pbs = bp_select.GetComponent<Panel_Backpack_SelectPanel>();
				pbs.ShowSelectPokemonPanel2();
				selectPanel.transform.parent.gameObject.SetActive(false);
				//back
				UIEventListener.Get(pbs.btnConfirm).onClick = Fa=>
				{                
					PkmIndex = pbs.PkmIndex;
					selectPanel.transform.parent.gameObject.SetActive(true);
					// Reuses the originally clicked item node, so the item is used only after a
					// target is confirmed.
					HandleRecoverClick(go);
					GameUIControl.Instance.DeletePanel(pbs.gameObject);
				};

				UIEventListener.Get(pbs.btnCancel).onClick = Aa=>
				{
					selectPanel.transform.parent.gameObject.SetActive(true);
					GameUIControl.Instance.DeletePanel(pbs.gameObject);
				};

			});
		}

	}


	/// <summary>
	/// True when no skill has times above zero, and also for an empty skill list.
	/// </summary>
	bool CheckAllPPTimes(){
		var flag = true;
		for(int i=0;i<skillDataList.Count;i++){
			if(skillDataList[i].times > 0)
				flag = false;
		}
		return flag;
	}
	///技能选择点击
	void HandleSkillClick(GameObject go){
		var index = Convert.ToInt32(go.name);
		var skillData = skillDataList[index];
		// Picking a different skill closes any target box left open from the previous skill.
		if(currSkill!=skillData){
			selectBox.gameObject.SetActive(false);
		}
		// A skill with no PP left shows a notice and does nothing else.
		if(skillData.times <= 0){
			UIConfirmationBox.Instance.Show(Localization.Get("k110000"),()=>{
				//​has no pp left!
				return;
			});
			return;
		}
		var damageTarget = skillData.GetDatabase().damageTarget;
		var fs = FightScenes.Instance;
		SelectTargetInfo info = skillData.GetDatabase().GetSelectTargetInfo();
		// While a target box is open, further clicks on a skill that needs a target are ignored,
		// which keeps the box from being rebuilt twice.
		if(info.needSelect){//判断技能是否需要额外选择目标
			if(selectBox.gameObject.activeSelf){
				return;
			}
			currFECNodes = info.selectLeft ? fs.ourFightElves : fs.enemyFightElves;
			isAtkOur = info.selectLeft;
			currSkill = skillData;
			StopOrderTimeAnim();
			cdTimePanel.SetActive(false);
			var preNode = selElvesNodes[0];
			// Keeps only the first target node and destroys the clones from an earlier selection
			// before building new ones.
			for(int i=1,_i=selElvesNodes.Count;i<_i;i++){
				Destroy(selElvesNodes[i].gameObject);
			}
			selElvesNodes.Clear();
			selElvesNodes.Add(preNode);
            var names = fs.GetFightElvesCtrlNames(true);
			ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(names,groupId,texs=>{
				selectBox.gameObject.SetActive(true);
				var count = texs.Count;
				// For 2 textures with a sprite 100 wide: width 110, totalW 220, offsetW 55; node 0
				// goes to x = 55, the next to x = -55, and the box is 270 wide.
				int width = preNode.GetComponent<UISprite>().width + 10;
				float totalW = width * count;
				float offsetW = totalW*0.5f - width*0.5f;
				selectBox.width = (int)(totalW + 50);
				for(int i = 0;i<count;i++){
					FightElvesNode node;
					float x = 0;
					if(i == 0){
						node = preNode;
						x = offsetW;
					}else{
						node = CreateNode<FightElvesNode>(i,selectBox.transform,preNode);
						selElvesNodes.Add(node);
						UIEventListener.Get(node.gameObject).onClick = HandleElvesSelect;
						x = -offsetW;
					}
					// Textures and currFECNodes are paired by position, so texture i shows beside
					// fighter i.
					node.Show(texs[i],currFECNodes[i].uipkmData);
                    node.transform.localPosition = new Vector3(x,20,0);
				}
			});
		}else{
			selectBox.gameObject.SetActive(false);
			if(skillClick != null){
				selectPanel.SetActive(false);
				StopOrderTimeAnim();
				cdTimePanel.SetActive(false);
				// With no target to pick, the skill goes out at once with target index 0.
				skillClick(skillData.hashId,damageTarget == AffectTarget.Member? true:false,0);
			}

		}
	}
	///技能选择精灵目标
	void HandleElvesSelect(GameObject go){
		// Index comes from the node name set by CreateNode; the countdown was already stopped when
		// the box opened.
		var index = System.Convert.ToInt32(go.name);
		if(skillClick!=null){
			selectPanel.SetActive(false);
			selectBox.gameObject.SetActive(false);
			skillClick(currSkill.hashId,isAtkOur,index);
		}
	}
	///切换精灵点击
	void HandleElvesClick(GameObject go){
		var index = Convert.ToInt32(go.name);
		if(elvesClick != null){
			var node = elvesList[index];
			// Dead or unused fighters ignore the click; the controller gets the bag index, not the
			// list position.
			if(!node.bDie && node.bUse){
				selectPanel.SetActive(false);
				StopOrderTimeAnim();
				cdTimePanel.SetActive(false);
				elvesClick(pkmDataList[index].inBagIndex);
			}
		}
	}
	///捕获
	void HandleCatchClick(GameObject go){
		var index = Convert.ToInt32(go.name);
		if(catchClick != null){
			var node = catchList[index];
			if(node.bUse){
				selectPanel.SetActive(false);
				StopOrderTimeAnim();
				cdTimePanel.SetActive(false);
				// The ball's icon is saved before catchClick so the controller can read
				// currEBallTex during the capture.
				currEBallTex = node.itemIcon.mainTexture;
				catchClick(cathDataList[index].hashId);
			}
		}
	}
	#endregion
#region 更新二级菜单
	/// <summary>
	/// The data list is replaced at once, while nodes update only after textures load; texs, names
	/// and itemList must share order.
	/// </summary>
	public void UpdateRecoverList(List<ItemData> itemList, List<string> names){
		if(isLoadRecoverTex)return;
		isLoadRecoverTex = true;
		recoverDataList = itemList;
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(names,groupId,(texs)=>{
			var nodeCount = recoverList.Count;
			var itemCount = itemList.Count;
			if(itemCount <= nodeCount){
				for(int i=0;i<nodeCount;i++){
					var node = recoverList[i];
					if(i < itemCount){
						var itemData = itemList[i];
						node.Show(texs[i],itemData);
					}else{
						node.Hide();
					}
				}
			}else{
			  for(int i=0;i<itemCount;i++){
					var itemData = itemList[i];
					if(i < nodeCount){
						var node = recoverList[i];
						node.Show(texs[i],itemData);
					}else{
						var node = CreateNode<FightItemNode>(i,recoverPanel,recoverList[0]);
						recoverList.Add(node);
						node.Show(texs[i],itemData);
						UIEventListener.Get(node.gameObject).onClick = OpenBackPack_Pkmon;
					}
				}
			}
			isLoadRecoverTex = false;
		});
	}
	
	/// <summary>
	/// Runs synchronously and never adds nodes, so skills beyond skillList.Count are not shown;
	/// extra nodes are hidden.
	/// </summary>
	public void UpdateSkillList(BattlePkm ba, List<SkillData> skillArr, List<int> defenceAttribute = null){
		this.skillDataList = skillArr;
		int nodeCount = skillList.Count, skillCount = skillArr.Count;
		for(int i=0;i<nodeCount;i++){
			var node = skillList[i];
			if(i < skillCount){
				var skillAttr = skillArr[i];
				var skillDb = skillAttr.GetDatabase();
				node.Show(ba.GetBattleSkillAttr(skillDb.hashId), skillDb.nameKey, skillDb.power, skillAttr.times, skillDb.times, defenceAttribute, skillDb.damageType);
			}else{
				node.Hide();
			}
		}
	}

	/// <summary>
	/// Same as the BattlePkm overload but reads skill attributes from an LBattlePkm.
	/// </summary>
	public void UpdateSkillList(LBattlePkm ba, List<SkillData> skillArr, List<int> defenceAttribute = null)
	{
		this.skillDataList = skillArr;
		int nodeCount = skillList.Count, skillCount = skillArr.Count;
		for(int i=0;i<nodeCount;i++){
			var node = skillList[i];
			if(i < skillCount){
				var skillAttr = skillArr[i];
				var skillDb = skillAttr.GetDatabase();
				node.Show(ba.GetBattleSkillAttr(skillDb.hashId), skillDb.nameKey, skillDb.power, skillAttr.times, skillDb.times, defenceAttribute, skillDb.damageType);
			}else{
				node.Hide();
			}
		}
	}
	
	/// <summary>
	/// Never adds nodes: with more fighters than elvesList nodes, the extras are not shown.
	/// </summary>
	public void UpdateElvesList(List<UIPkmInBag> pkmList, List<string> names){
		if(isLoadElvesTex)return;
		isLoadElvesTex = true;
		pkmDataList = pkmList;
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(names,groupId,(texs)=>{
			var nodeCount = elvesList.Count;
			var itemCount = pkmList.Count;
			for(int i = 0; i < nodeCount; i++){
				var node = elvesList[i];
				if(i < itemCount){
					var pkmData = pkmList[i];
					node.Show(texs[i],pkmData);
				}else{
					node.Hide();
				}
			}
			isLoadElvesTex = false;
		});
	}
	
	public void UpdateCatchList(List<ItemData> itemList, List<string> names){
		// A null item list is ignored and leaves the last catch data in place.
		if(isLoadCatchTex || itemList == null)return;
		isLoadCatchTex = true;
		cathDataList = itemList;
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(names,groupId,(texs)=>{
			var nodeCount = catchList.Count;
			var itemCount = itemList.Count;
			if(itemCount <= nodeCount){
				for(int i = 0; i < nodeCount; i++){
					var node = catchList[i];
					if(i < itemCount){
						var itemData = itemList[i];
						node.Show(texs[i],itemData);
					}else{
						node.Hide();
					}
				}
			}else{
				for(int i = 0; i < itemCount; i++){
					var itemData = itemList[i];
					if(i < nodeCount){
						var node = catchList[i];
						node.Show(texs[i],itemData);
					}else{
						var node = CreateNode<FightItemNode>(i,catchPanel,catchList[0]);
						catchList.Add(node);
						node.Show(texs[i],itemData);
						UIEventListener.Get(node.gameObject).onClick = HandleCatchClick;
					}
				}
			}
			isLoadCatchTex = false;
		});
	}
	#endregion
    #region ContextMenu
	/// <summary>
	/// Editor helper: keeps the first child as template named "0" and rebuilds 4 skill nodes named
	/// "0" to "3".
	/// </summary>
	[ContextMenu("GetSkills")]
	public void GetSkills(){
		Clear(skillPanel);
		skillList = new List<ElvesSkillNode>();
		var preNode = skillPanel.GetChild(0).GetComponent<ElvesSkillNode>();
		preNode.name = "0";
		skillList.Add(preNode);
		for(int i =1;i<4;i++){
			skillList.Add(CreateNode<ElvesSkillNode>(i,skillPanel,preNode));
		}
		skillPanel.GetComponent<UITable>().Reposition();
	}
	
	[ContextMenu("GetRecover")]
	public void GetRecover(){
		Clear(recoverPanel);
		recoverList = new List<FightItemNode>();
		var preNode = recoverPanel.GetChild(0).GetComponent<FightItemNode>();
		preNode.name = "0";
		recoverList.Add(preNode);
		for(int i =1;i<6;i++){
			recoverList.Add(CreateNode<FightItemNode>(i,recoverPanel,preNode));
		}
		recoverPanel.GetComponent<UITable>().Reposition();
	}
	
	[ContextMenu("GetCatch")]
	public void GetCatch(){
		Clear(catchPanel);
		catchList = new List<FightItemNode>();
		var preNode = catchPanel.GetChild(0).GetComponent<FightItemNode>();
		preNode.name = "0";
		catchList.Add(preNode);
		for(int i =1;i<6;i++){
			catchList.Add(CreateNode<FightItemNode>(i,catchPanel,preNode));
		}
		catchPanel.GetComponent<UITable>().Reposition();
	}
	
	[ContextMenu("GetElves")]
	public void GetElves(){
		Clear(elvesPanel);
		elvesList = new List<FightElvesNode>();
		var preNode = elvesPanel.GetChild(0).GetComponent<FightElvesNode>();
		preNode.name = "0";
		elvesList.Add(preNode);
		for(int i =1;i<6;i++){
			elvesList.Add(CreateNode<FightElvesNode>(i,elvesPanel,preNode));
		}
		elvesPanel.GetComponent<UITable>().Reposition();
	}
	
	[ContextMenu("CloneTex")]
	public void CloneTex(){
		// Adds a copy every 20 degrees: 18 copies, rotated 0, 20, up to 340.
		var go = GameObject.Find("Zhuan");
		var preNode = GameObject.Find("tex(Clone)");
		for(int i=0;i<360;i++){
			if(i % 20 == 0){
				var child = NGUITools.AddChild(go,preNode);
				child.transform.Rotate(new Vector3(0,0,i));
			}
		}
	}
	#endregion
	/// <summary>
	/// The number becomes the GameObject name, which the click handlers parse back with
	/// Convert.ToInt32.
	/// </summary>
	T CreateNode<T>(int num, Transform parent, T pre)where T:Component{
		var node = GameObject.Instantiate(pre) as T;
		node.transform.parent = parent;
		node.name = num.ToString();
		node.transform.localScale = Vector3.one;
		return node;
	}
	
	/// <summary>
	/// Keeps child 0 as template; children are collected first because destroying them in the loop
	/// would shift the indices being read.
	/// </summary>
	void Clear(Transform panel){
		var count = panel.childCount;
		var list = new List<Transform>();
		for(int i = 1; i < count; i++){
			list.Add(panel.GetChild(i));
		}
		foreach(var child in list)
		{
			// DestroyImmediate is needed because these helpers run from editor context menus,
			// where Destroy cannot be used.
			DestroyImmediate(child.gameObject);
		}
	}

	public void ShowDieingMessage()
	{
		StartCoroutine(StartDieingMessage());
	}
	/// <summary>
	/// Fades the message in over 1 s, keeps it up until 5 s after the start, then fades it out over
	/// 1 s and deactivates it.
	/// </summary>
	IEnumerator StartDieingMessage()
	{
		dieingMessage.SetActive(true);
		TweenAlpha.Begin (dieingMessage,1,1);
		yield return new WaitForSeconds(5f);
		StartCoroutine(EndDieingMessage());
	}
	IEnumerator EndDieingMessage()
	{
		TweenAlpha.Begin (dieingMessage,1,0);
		yield return new WaitForSeconds(1f);
		dieingMessage.SetActive(false);
	}
}
