/*
 * Runs an in-game shop panel: tab buttons choose a goods group, and ShowPanel pulls that group's
 * items from MallManager, builds one UIMallItem row per item under one of four scroll tables,
 * fills in prices, names and icons, and shows the rows. A buy button goes to ClickBuy, which finds
 * the Mall record, checks the diamond or gold balance and opens the confirm dialog. Confirming
 * calls ConfirmBuyGoods, which grants items and deducts currency, or for diamond recharge starts
 * an in-app purchase through OpenIABHandler. Store queries report back through QuerySuccess and
 * QueryLose, which cache the SKU details used for store prices. The methods share
 * currentSelectType, currentBuyMallItem, tableFlag and mallShowList, and tableFlag must be set
 * before rows are created or repositioned.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using OnePF;
using System;

public class Panel_Mall : MonoBehaviour {
	/// <summary>
	/// Static flag; only ClickSelected4 sets it to true, and every other tab click, the Show
	/// variants and ClickClose set it back to false.
	/// </summary>
	public static bool openbg=false;
	/// <summary>
	/// Texture group id passed to TextureMgr.UnLoad in Close to release this panel's icon textures.
	/// </summary>
	public const int IconGroupId = 3333;

	/// <summary>
	/// Used only by IsNull to pick which package type the item is cast to.
	/// </summary>
	public enum GoosType { GoldPackage, ExpPackage, SpecialTemperPackage, ExclusiveTemperPackage }
	/// <summary>
	/// Set by ClickBuy when the balance is too low, and read by ClickTipsConfirm to choose which
	/// tab to jump to; Close resets it to None.
	/// </summary>
	public enum NotEnoughType { None, Diamond, Gold }
	/// <summary>
	/// Assigned in Awake and again in OnEnable, and cleared in Close, so other code sees null while
	/// the panel is closed.
	/// </summary>
	public static Panel_Mall Instance { get; private set; }
	#region 5大分页面板组
	public UIScrollView scrollView;
	public GameObject rootPanel;
	public GameObject btn_SuperGiftPackage;
	public GameObject btn_SelectedExquisiteGoods;
	public GameObject btn_DiamondRecharge;
	public GameObject btn_Selected4;
	public GameObject btn_Fuzhu;
	public GameObject btn_CheapGoods;	//折扣商店
	public GameObject btn_Card;	//宠物卡片
	/// <summary>
	/// 下面是属性
	/// </summary>
	public GameObject selectPan1;
	public GameObject selectPan2;
	public GameObject selectPan3;
	public GameObject selectPan4;
	public UIScrollView scrollView3;
	public MyUITable item_table3;
	public UIScrollView scrollView2;
	public MyUITable item_table2;
	public UIScrollView scrollView4;
	public MyUITable item_table4;
	public GameObject btn_back;

	#endregion
	#region 共通组件
	public MyUITable item_table;
	public GameObject prefab;

	public GameObject tipsPanel;
	public GameObject tipsConfirm;
	public GameObject tipsCancel;
	public UILabel labTipsConfirm;
	public UILabel labTipsContent;
	public GameObject panel_Mask;
	public UILabel lab_mask;
	//tipsBuy面版及其控件
	public GameObject tipsPanel_Buy;
	public GameObject tipsPanel_Buy_Confirm;
	public GameObject tipsPanel_Buy_Cancel;
	public UILabel labTipsBuy_Name;
	public UILabel labTipsBuy_Des;
	public UILabel labTipBuy_payCount;
	public UISprite sp_BuyGoodsIcon;
	public UISprite sp_payIcon;
	public UILabel lab_DiamondBuy;
	public UILabel lab_x;
	public UILabel lab_num;
	public UILabel lab_down;

	public GameObject tipsPanel_AfterBuy;
	public GameObject tipsPanel_AfterBuy_Confirm;
	public UILabel labTipsAfterBuy;

	/// <summary>
	/// One row list per group. Each is created the first time its group is shown and reused later,
	/// and ClearAllSelectItem only hides rows without destroying them.
	/// </summary>
	private List<UIMallItem> giftPackagelist;
	private List<UIMallItem> cheapGoodsList;
	private List<UIMallItem> boutiqueList;
	private List<UIMallItem> diamondRechargeList;
	private List<UIMallItem> preferentialList;
	private List<UIMallItem> skillBookList;
	private List<UIMallItem> fuzhuList;
	private List<UIMallItem> cardList;
	#endregion

	/// <summary>
	/// Icon sprite names per group, in the same order as that group's item list. Close sets these
	/// to null so they are rebuilt on the next open, while the row lists above stay.
	/// </summary>
	private List<string> giftPackageString;
	private List<string> cheapGoodsString;
	private List<string> boutiqueString;
	private List<string> diamondRechargeString;
	private List<string> preferentialString;
	private List<string> skillBookString;
	private List<string> fuzhuString;
	private List<string> cardString;

	/// <summary>
	/// Written by ShowPanel; ClickBuy uses it to choose which row list to search for the clicked
	/// button.
	/// </summary>
	Mall.GroupType currentSelectType;
	/// <summary>
	/// The Mall record chosen by ClickBuy. The confirm handlers and both ShowUITipsPanel overloads
	/// read it, so it must be set before they run.
	/// </summary>
	Mall currentBuyMallItem;

	NotEnoughType notEnough;
	/// <summary>
	/// The tab sprites that ChangeColorForBtn resets to the unselected look, filled in Awake.
	/// </summary>
	private List<UISprite> btnSps;

	/// <summary>
	/// Set by ShowInOtherPanel; while it is true, OnEnable skips opening the default tab. Close
	/// resets it.
	/// </summary>
	private bool isOpenThisInOtherPanel;

	/// <summary>
	/// The tab button shown last. The tab handlers return at once when the same button is clicked
	/// again, which avoids rebuilding the page.
	/// </summary>
	private GameObject currentBtn;


	private AudioManager am;

	/// <summary>
	/// Store SKU details used for diamond recharge prices. OnEnable sets it to null and Start runs
	/// only once per component, so after a later re-enable it stays null until QuerySuccess fills
	/// it; while it is null, recharge rows fall back to the configured price.
	/// </summary>
	private List<OnePF.SkuDetails> listDetail;

	/// <summary>
	/// Value from 1 to 4 that picks the scroll view and table pair; SetTableFalg writes it, and
	/// SetSelectItems and RepositionTable read it.
	/// </summary>
	private int tableFlag = 1;

	/// <summary>
	/// Sends an OnClick message to the Boutique tab button, which the UIEventListener on that
	/// button handles by calling ClickExquisiteGoods as if the user had clicked it.
	/// </summary>
	public void OnClickBtnSelectedExquisiteGoods()
	{
		btn_SelectedExquisiteGoods.SendMessage("OnClick");
	}
	
	private bool smFlag;
	/// <summary>
	/// Arms smFlag so that the next ClickClose calls Panel_Main.TryFolding(true) once. It returns
	/// this so the call can be chained.
	/// </summary>
	public Panel_Mall ShowMainPageWhenClose()
	{
		smFlag =true;
		return this;
	}
	/// <summary>
	/// Runs on every enable. It hides the mask, shows the root and resets the main scroll, then
	/// opens the PreferentialActivities tab unless the panel was opened from another panel.
	/// </summary>
	private void OnEnable()
	{
		Instance = this;
		listDetail = null;
		panel_Mask.SetActive(false);
		rootPanel.SetActive(true);
		scrollView.ResetPosition();
		if(!isOpenThisInOtherPanel)
		{
			Show( Mall.GroupType.PreferentialActivities);
		}
	}

	/// <summary>
	/// btnSps must exist before the first OnEnable, because Show calls ChangeColorForBtn. The list
	/// is built only when it is empty, and each tab and dialog button is wired to its handler here.
	/// </summary>
	void Awake()
	{
		Instance = this;
		am = ResourceMgr<AudioClip,AudioManager>.Instance;
		if(btnSps == null || btnSps.Count == 0)
		{
			btnSps = new List<UISprite>();
			btnSps.Add(btn_SelectedExquisiteGoods.GetComponent<UISprite>());
			btnSps.Add(btn_SuperGiftPackage.GetComponent<UISprite>());
			btnSps.Add(btn_Selected4.GetComponent<UISprite>());
			btnSps.Add(btn_Fuzhu.GetComponent<UISprite>());
			btnSps.Add(btn_CheapGoods.GetComponent<UISprite>());
			btnSps.Add(btn_Card.GetComponent<UISprite>());
		}

		UIEventListener.Get (btn_SuperGiftPackage).onClick = ClickSuperGiftPackage;
		UIEventListener.Get (btn_SelectedExquisiteGoods).onClick = ClickExquisiteGoods;
		UIEventListener.Get (btn_DiamondRecharge).onClick = ClickDiamondRecharge;
		UIEventListener.Get (btn_Selected4).onClick = ClickSelected4;
		UIEventListener.Get (btn_Fuzhu).onClick = ClickFuzhu;
		UIEventListener.Get (btn_CheapGoods).onClick = ClickCheapGoods;
		UIEventListener.Get (btn_Card).onClick = ClickCard;
		UIEventListener.Get (btn_back).onClick = ClickClose;
		UIEventListener.Get (tipsCancel).onClick = ClickTipsCancel;
		UIEventListener.Get (tipsConfirm).onClick = ClickTipsConfirm;
		UIEventListener.Get (tipsPanel_Buy_Confirm).onClick = ClickTipsPanel_Buy_Confirm;
		UIEventListener.Get (tipsPanel_Buy_Cancel).onClick = ClickTipsPanel_Buy_Cancel;
		UIEventListener.Get (tipsPanel_AfterBuy_Confirm).onClick = ClickAfterBuyConfirm;
	}

	/// <summary>
	/// Takes the SKU details already held by OpenIABHandler and starts with all three dialogs
	/// hidden.
	/// </summary>
	void Start()
	{
		listDetail = MonoSingleton<OpenIABHandler>.Instance.GetDetails();
		tipsPanel.SetActive(false);
		tipsPanel_AfterBuy.SetActive(false);
		tipsPanel_Buy.SetActive(false);

	}
	/// <summary>
	/// 改变选中Btn的颜色
	/// </summary>
	/// <param name="btn">Button of selected</param>
	void ChangeColorForBtn(GameObject btn)
	{
		foreach(var item in btnSps) 
			item.spriteName = "a12" ;
		if(btn != null)
			btn.GetComponent<UISprite>().spriteName = "a13";
	}


	/// <summary>
	/// Closes the buy dialog together with the after-buy dialog.
	/// </summary>
	void ClickAfterBuyConfirm(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		tipsPanel_Buy.SetActive (false);
		tipsPanel_AfterBuy.SetActive (false);
	}

	/// <summary>
	/// Tab handler for diamond recharge. Like the other tab handlers, it needs an active object
	/// named panel_Mall in the scene, because GameObject.Find returns null otherwise.
	/// </summary>
	void ClickDiamondRecharge(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.DiamondRecharge);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");

	}


	/// <summary>
	/// The only tab that sets openbg to true, shows root/select_panel/Lb and sends "activebg" to
	/// this panel instead of "activebg2" to panel_Mall.
	/// </summary>
	void ClickSelected4(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.PreferentialActivities);
		transform.Find("root/select_panel/Lb").gameObject.SetActive(true);
		openbg = true;
		transform.SendMessage("activebg");

	}

	void ClickFuzhu(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.Fuzhu);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");

	}

	void ClickCheapGoods(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.CheapGoods);
		openbg = false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
	}

	public void ClickCard(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.Card);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
	}
	
	void ClickSuperGiftPackage(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.GiftPackage);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
	}
	
	void ClickExquisiteGoods(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(go == currentBtn)
		{return;}
		currentBtn = go;
		ChangeColorForBtn(go);
		ShowPanel(Mall.GroupType.Boutique);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
	}

	/// <summary>
	/// Checks the balance again, because it may have changed since the dialog opened. For example,
	/// a Gold item with payAmount 500 against 400 gold shows k8230 and stops before anything is
	/// granted.
	/// </summary>
	void ClickTipsPanel_Buy_Confirm(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		//钻石 金币 数量不足
		if(currentBuyMallItem.buyType == Mall.TypeForBuy.Diamond)
		{
			if(DataManager.I.currData.GetDiamond() < currentBuyMallItem.payAmount)
			{
				ShowUITipsPanel(Localization.Get("k8229"));
				return;
			}
		}
		else if(currentBuyMallItem.buyType == Mall.TypeForBuy.Gold)
		{
			if(DataManager.I.currData.GetGold() < currentBuyMallItem.payAmount)
			{
				ShowUITipsPanel(Localization.Get("k8230"));
				return;
			}
		}
		//买的时候每项检测。。。
		if(ConfirmBuyGoods() == true)
		{
			// RMB items, recharge and gift packages skip the single-item award popup here, because
			// the purchase flow or AddItem's use path reports their rewards.
			if(currentBuyMallItem.buyType == Mall.TypeForBuy.RMB || currentBuyMallItem.group == Mall.GroupType.DiamondRecharge || currentBuyMallItem.group == Mall.GroupType.GiftPackage)
			{
				return;
			}
			Item item = currentBuyMallItem.GetItem();
			ShowUITipsPanel((int)currentBuyMallItem.amount,item.database.icon,item.GetName());
		}
		else
		{
			// A failed RMB purchase returns silently; any other failure shows k8255 with the item
			// name filled in.
			if(currentBuyMallItem.buyType == Mall.TypeForBuy.RMB)
			{
				return;
			}
			ShowUITipsPanel(string.Format(Localization.Get ("k8255"), currentBuyMallItem.GetItem ().GetName ()));
		}
	}

	/// <summary>
	/// 显示另外一个道具获得面板
	/// </summary>
	/// <param name="text">Text.</param>
	void ShowUITipsPanel(string text)
	{
		MonoSingleton<GetAwardsManager>.Instance.SetMallTips(text);
		lab_num.text = DataManager.I.currData.GetItemAmount(currentBuyMallItem.itemId,false).ToString();
	}
	
	/// <summary>
	/// 显示另外一个道具获得面板
	/// </summary>
	/// <param name="amount">Amount.</param>
	/// <param name="icon">Icon.</param>
	/// <param name="name">Name.</param>
	void ShowUITipsPanel(int amount,string icon,string name,int hashId = 0)
	{
		MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(amount,icon,name,hashId);
		lab_num.text = DataManager.I.currData.GetItemAmount(currentBuyMallItem.itemId,false).ToString();
	}
	
	void ClickTipsPanel_Buy_Cancel(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		ClosePanel_Buy();
	}

	void ClickTipsCancel(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		tipsPanel.SetActive(false);
	}
	
	#region ------------- 无钻石、金币前往充值 -------------
	/// <summary>
	/// Sends the player to where they can get more currency: the recharge tab when diamonds were
	/// short, the gift package tab when gold was short, and nothing when notEnough is None.
	/// </summary>
	void ClickTipsConfirm(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		if(NotEnoughType.Diamond == notEnough)
		{
			ChangeColorForBtn(btn_DiamondRecharge);
			ShowPanel(Mall.GroupType.DiamondRecharge);
		}
		else if(NotEnoughType.Gold == notEnough)
		{
			ChangeColorForBtn(btn_SuperGiftPackage);
			ShowPanel(Mall.GroupType.GiftPackage);
		}
		tipsPanel.SetActive(false);
	}
	#endregion
	
	#region ------------ 购买商品 ------------
	/// <summary>
	/// Hides the rows of every group so only the group about to be shown stays visible; lists never
	/// built are skipped.
	/// </summary>
	void ClearAllSelectItem()
	{
		ClearSelectItem(giftPackagelist);
		ClearSelectItem(cheapGoodsList);
		ClearSelectItem(boutiqueList);
		ClearSelectItem(diamondRechargeList);
		ClearSelectItem(preferentialList);
		ClearSelectItem(skillBookList);
		ClearSelectItem(fuzhuList);
		ClearSelectItem(cardList);
	}
	
	void ClearSelectItem(List<UIMallItem> mallList)
	{
		if(mallList != null && mallList.Count > 0)
		{
			for(int i = 0;i < mallList.Count;i++)
			{
				mallList[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Grants the item according to its group, then deducts the price according to buyType. For
	/// example, a Boutique item sold for Gold with amount 10 and payAmount 500 runs AddItem(hashId,
	/// 10) and then ChangeGold(-500).
	/// </summary>
	bool ConfirmBuyGoods()
	{
		Item item = currentBuyMallItem.GetItem();
		switch(currentBuyMallItem.group)
		{
		case Mall.GroupType.Boutique: //精品
		case Mall.GroupType.CheapGoods:	//廉价
		case Mall.GroupType.SkillBook:	//技能书
		case Mall.GroupType.Fuzhu:	//辅助
		case Mall.GroupType.Card:	//宠物卡片
			AddItem(item.database.hashId,(int)currentBuyMallItem.amount);
			break;
		case Mall.GroupType.PreferentialActivities:	//特惠
			// Reset first, so a list left over from an earlier purchase is not taken as this
			// item's result; ApplyUsingByMallPanel may fill it through
			// ShowAfterBuyToUseInMallPanel.
			mallShowList = null;
			item.ApplyUsingByMallPanel ();
			if(mallShowList == null)
			{
				// The item reported nothing to show, so the bought amount is passed to the
				// inventory instead.
				DataManager.I.currData.UpdateItemAmount (item.database.hashId, (int)currentBuyMallItem.amount);
			}
			else
			{
				UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4004"), () => {
					if(mallShowList.Count > 0)
					{
						for(int i = 0;i < mallShowList.Count;i ++)
						{
							ShowUITipsPanel(mallShowList[i].amount,mallShowList[i].icon,mallShowList[i].name);
						}
					}
				});
				if (Panel_GetAwards.Instance == null) {
					GameUIControl.Instance.LoadUINoMaskNP (GameUIType.Panel_GetAwards, (go) => {
						go.GetComponent<Panel_GetAwards> ().ShowCoroutine ();
					});
				} else {
					Panel_GetAwards.Instance.ShowCoroutine ();
				}
			}
			break;
		case Mall.GroupType.GiftPackage: //超值礼包
			// Gift packages take the use path: the package is opened at once instead of being
			// stored.
			AddItem(item.database.hashId,(int)currentBuyMallItem.amount,true);
			break;
		case Mall.GroupType.DiamondRecharge: //钻石充值
		{
			// The recharge path returns before the deduction switch, so the in-app purchase is
			// started here and no diamonds or gold are deducted in this method.
			string str = GetTypeString(currentBuyMallItem.itemId);
			if(JudgeBuy(str) == false)
			{
				UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4002"));
				
				Debug.LogWarning("Diamond or Gold was out of range ");
				return false;
			}
			if(str != string.Empty)
			{
				panel_Mask.SetActive(true);
				lab_mask.text = Localization.Get("k900043");
				MonoSingleton<OpenIABHandler>.Instance.PurchaseProduct(str);
				return true;
			}
			Debug.LogWarning("The GetTypeString method is retun Empty, please check this method ");
			return false;
		}

		default://不应该单元点击购买
			break;
		}
		// RMB has no case, so store purchases never touch the in-game balances.
		switch(currentBuyMallItem.buyType)
		{
		case Mall.TypeForBuy.Diamond:
			DataManager.I.currData.ChangeDiamond(-(int)currentBuyMallItem.payAmount);
			break;
		case Mall.TypeForBuy.Gold:
			DataManager.I.currData.ChangeGold(-(int)currentBuyMallItem.payAmount);
			break;
		}
		return true;
	}
	
	/// <summary>
	/// Adds the product's fixed diamond amount to the current balance and allows the purchase only
	/// if the result stays at or below 9999999. For example, 9999000 diamonds plus 878 for
	/// st_giftbag_1 gives 9999878 and returns true, while 9999200 plus 878 gives 10000078 and
	/// returns false. st_giftbag_3 also checks gold after adding 100000. Any other string,
	/// including the empty one from an unmapped id, returns false.
	/// </summary>
	bool JudgeBuy(string type)
	{
		int diamond = DataManager.I.currData.GetDiamond();
		int gold = DataManager.I.currData.GetGold();
		switch(type)
		{
		case "st_giftbag5":
			diamond += 6468;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_giftbag4":
			diamond += 4268;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_giftbag_3":
			diamond += 2538;
			gold += 100000;
			if(9999999 >= diamond && 9999999 >= gold)
			{return true;}
			return false;
		case "st_giftbag_2":
			diamond += 1638;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_giftbag_1":
			diamond += 878;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_diamond_item1":
			diamond += 68;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_diamond_item2":
			diamond += 138;
			if(9999999 >= diamond)
			{return true;}
			return false;
		case "st_diamond_item3":
			diamond += 348;
			if(9999999 >= diamond)
			{return true;}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Fixed table from item hashId to store SKU string, used by both the purchase path and
	/// GetDetail. An id that is not in the table gives string.Empty.
	/// </summary>
	string GetTypeString(int hashId)
	{
		switch(hashId)
		{
		case 4100:
			return "st_giftbag5";
		case 3074:
			return "st_giftbag4";
		case 3075:
			return "st_giftbag_3";
		case 3076:
			return "st_giftbag_2";
		case 3077:
			return "st_giftbag_1";
		case 3078:
			return "st_diamond_item1";
		case 3079:
			return "st_diamond_item2";
		case 3080:
			return "st_diamond_item3";
		}
		return string.Empty;

	}

	/// <summary>
	/// Written only by ShowAfterBuyToUseInMallPanel. The confirmation callbacks below read this
	/// field at the moment the box is confirmed; they do not hold a copy taken when the box was
	/// opened.
	/// </summary>
	private List<MallShowString> mallShowList;
	/// <summary>
	/// Calls the callback at once and stores its list as the rewards to show for the item being
	/// applied.
	/// </summary>
	public void ShowAfterBuyToUseInMallPanel(Func<List<MallShowString>> callBack)
	{
		mallShowList = callBack();
	}

	/// <summary>
	/// Public entry that applies an item as used. With no reward list it shows k4003; otherwise it
	/// shows k4004 and, when that box is confirmed, queues each reward, and it also opens
	/// Panel_GetAwards, loading it first if no instance exists.
	/// </summary>
	public void AddItem(int hashId)
	{
		mallShowList = null;

		Item item = MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
		item.ApplyUsingByMallPanel ();	

		if(mallShowList == null)
		{
			UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4003"));
		}
		else
		{			
			UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4004"), () => {
				if(mallShowList.Count > 0)
				{
					for(int i = 0;i < mallShowList.Count;i ++)
					{
						ShowUITipsPanel(mallShowList[i].amount,mallShowList[i].icon,mallShowList[i].name);
					}
				}
			});
			if (Panel_GetAwards.Instance == null) {
				GameUIControl.Instance.LoadUINoMaskNP (GameUIType.Panel_GetAwards, (go) => {
					go.GetComponent<Panel_GetAwards> ().ShowCoroutine ();
				});
			} else {
				Panel_GetAwards.Instance.ShowCoroutine ();
			}
		}
	}
	/// <summary>
	/// 增加道具
	/// </summary>
	/// <param name="hashId">Hash identifier.</param>
	/// <param name="amount">Amount.</param>
	void AddItem(int hashId, int amount, bool isUse = false)
	{
		if(isUse)
		{
			mallShowList = null;

			Item item = MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
			item.ApplyUsingByMallPanel ();	
			if(mallShowList == null)
			{
				UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4003"));	
			}
			else
			{
				UISingleton<UIConfirmationBox>.Instance.Show (Localization.Get("k4004"), () => {
					for(int i = 0;i < mallShowList.Count;i ++)
					{
						ShowUITipsPanel(mallShowList[i].amount,mallShowList[i].icon,mallShowList[i].name);
					}
				});
				if (Panel_GetAwards.Instance == null) {
					GameUIControl.Instance.LoadUINoMaskNP (GameUIType.Panel_GetAwards, (go) => {
						go.GetComponent<Panel_GetAwards> ().ShowCoroutine ();
					});
				} else {
					Panel_GetAwards.Instance.ShowCoroutine ();
				}
			}
		}
		else
		{
			if(DataManager.I.currData.HasItem(hashId))
			{
				DataManager.I.currData.UpdateItemAmount(hashId,amount);
			}
			else
			{
				ItemData data = new ItemData();
				data.hashId = hashId;
				data.amount = amount;
				DataManager.I.currData.AddItem(data);
			}
		}
	}
	
	/// <summary>
	/// 检测道具是否为空
	/// </summary>
	/// <returns>The null.</returns>
	/// <param name="item">Item.</param>
	/// <param name="type">Type.</param>
	object IsNull(Item item,GoosType type)
	{
		switch(type)
		{
		case GoosType.ExpPackage:
			ExpPackage goods1 = item as ExpPackage;
			return goods1;
		case GoosType.GoldPackage:
			GoldPackage goods2 = item as GoldPackage;
			return goods2;
		case GoosType.SpecialTemperPackage:
			SpecialTemperPackage goods3 = item as SpecialTemperPackage;
			return goods3;
		case GoosType.ExclusiveTemperPackage:
			ExclusiveTemperPackage goods4 = item as ExclusiveTemperPackage;
			return goods4;
		}
		return null;
	}

	#endregion
	
	#region ------------ 查询钻石充值 ----------- 
	/// <summary>
	/// Keeps the earlier details when the store returns null, and always removes the mask.
	/// </summary>
	public void QuerySuccess(List<SkuDetails> list)
	{
		if(list != null)
		{
			listDetail = list;
		}
		else
		{
			Debug.Log ("Querry success, but SkuDetail list is null!");
		}
		panel_Mask.SetActive(false);
	}

	/// <summary>
	/// Gives the cached details to the caller, then switches to the recharge tab and marks it as
	/// current. With a null callback it only removes the mask.
	/// </summary>
	public void QuerySuccess(Action<List<SkuDetails>> callBack)
	{
		if(callBack != null)
		{
			callBack(listDetail);
			currentBtn = btn_DiamondRecharge;
			ChangeColorForBtn(currentBtn);
			ShowPanel(Mall.GroupType.DiamondRecharge);
		}
		panel_Mask.SetActive(false);
	}
	
	/// <summary>
	/// Hides every row after a failed query, so no prices from before stay on screen.
	/// </summary>
	public void QueryLose()
	{
		Debug.LogWarning("Query lose");
		panel_Mask.SetActive(false);
		ClearAllSelectItem();
	}
	#endregion
	
	#region ------------ 购买界面的提示 ----------- 
	/// <summary>
	/// Shows the text on the mask for 1.2 seconds. StartCoroutine needs this GameObject to be
	/// active.
	/// </summary>
	public void FailToBuy(string tips)
	{
		StartCoroutine( BuyTips(tips) );
	}
	
	IEnumerator BuyTips(string tips)
	{
		panel_Mask.SetActive(true);
		lab_mask.text = tips;
		yield return new WaitForSeconds(1.2f);
		CloseMask();
	}

	public void CloseMask()
	{
		panel_Mask.SetActive(false);
	}
	#endregion


	/// <summary>
	/// Opens the CheapGoods page: it uses selectPan2, marks the CheapGoods tab and shows
	/// Panel_Money before filling the rows.
	/// </summary>
	public void Show()
	{
		selectPan1.SetActive (false);
		selectPan2.SetActive (true);
		selectPan3.SetActive (false);
		selectPan4.SetActive (false);
		ChangeColorForBtn(btn_CheapGoods);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
		UISingleton<Panel_Money>.Instance.Show(true,0);
		ShowPanel(Mall.GroupType.CheapGoods);
	}
	/// <summary>
	/// Opens SkillBook on selectPan3; ShowPanel sends it to table 3.
	/// </summary>
	public void ShowPanelSkillBook()
	{
		selectPan1.SetActive (false);
		selectPan2.SetActive (false);
		selectPan3.SetActive (true);
		selectPan4.SetActive (false);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
		UISingleton<Panel_Money>.Instance.Show(true,0);
		ShowPanel(Mall.GroupType.SkillBook);
	}
	/// <summary>
	/// Opens DiamondRecharge on selectPan4; ShowPanel sends it to table 4.
	/// </summary>
	public void ShowPanelDiamondRecharge()
	{
		selectPan1.SetActive (false);
		selectPan2.SetActive (false);
		selectPan3.SetActive (false);
		selectPan4.SetActive (true);
		openbg =false;
		GameObject.Find("panel_Mall").SendMessage("activebg2");
		UISingleton<Panel_Money>.Instance.Show(true,0);
		ShowPanel(Mall.GroupType.DiamondRecharge);
	}
	/// <summary>
	/// SkillBook, DiamondRecharge and CheapGoods go to their own page methods. The other groups use
	/// selectPan1 and set currentBtn from the switch; Card and any other group not listed keep the
	/// previous currentBtn, and None returns before anything is drawn.
	/// </summary>
	public void Show(Mall.GroupType type,bool isOpenThisInOtherPanel = false)
	{

		if(type == Mall.GroupType.SkillBook)
		{
			ShowPanelSkillBook ();
			return;
		}
		if(type == Mall.GroupType.DiamondRecharge)
		{
			ShowPanelDiamondRecharge ();
			return;
		}
		if(type == Mall.GroupType.CheapGoods)
		{
			Show();
			return;
		}
		selectPan1.SetActive (true);
		selectPan2.SetActive (false);
		selectPan3.SetActive (false);
		selectPan4.SetActive (false);

		switch(type)
		{
		case Mall.GroupType.Boutique: //精品
			currentBtn = btn_SelectedExquisiteGoods;
			break;
		case Mall.GroupType.GiftPackage: //超值礼包
			currentBtn = btn_SuperGiftPackage;
			break;
		case Mall.GroupType.PreferentialActivities: //特惠活动
			currentBtn = btn_Selected4;
			break;
		case Mall.GroupType.Fuzhu: //离线收益
			currentBtn = btn_Fuzhu;
			break;
		case Mall.GroupType.None:
			return;
		}
		ChangeColorForBtn(currentBtn);
		ShowPanel(type);
	}
	/// <summary>
	/// 在其它面板中打开，目前用在＂Version＂面板中
	/// </summary>
	/// <param name="type">Type.</param>
	public void ShowInOtherPanel(Mall.GroupType type)
	{
		isOpenThisInOtherPanel = true;
		Show(type,false);
	}

	
	/// <summary>
	/// 获得图标名称
	/// </summary>
	/// <returns>The item icon name.</returns>
	/// <param name="list">List.</param>
	List<string> GetItemIconName(List<Item> list)
	{
		List<string> temp = new List<string>();
		string temp2 = string.Empty;
		for(int i = 0,max = list.Count;i < max;i++)
		{
			Item item_temp = list[i];
			if(item_temp != null)
			{
				temp2 = item_temp.database.icon;
				temp.Add(temp2);
			}
		}
		return temp;
	}
	/// <summary>
	/// Passes the group's own fields by ref, so a newly built list is stored in the field and also
	/// returned through mallList and texs. The flag comes only from the icon-name check, because
	/// that check overwrites it.
	/// </summary>
	bool SetItemList(Mall.GroupType selectType, ref List<UIMallItem> mallList, ref List<string> texs, List<Item> itemList)
	{
		bool flag = false;
		switch(selectType)
		{
		case Mall.GroupType.Boutique:
			flag = SetPageList(ref boutiqueList,itemList, ref boutiqueString);
			texs = boutiqueString;
			mallList = boutiqueList;
			break;
		case Mall.GroupType.CheapGoods:
			flag = SetPageList (ref cheapGoodsList, itemList, ref cheapGoodsString);
			texs = cheapGoodsString;
			mallList = cheapGoodsList;
			break;
		case Mall.GroupType.DiamondRecharge:
			flag = SetPageList (ref diamondRechargeList, itemList, ref diamondRechargeString);
			texs = diamondRechargeString;
			mallList = diamondRechargeList;
			break;
		case Mall.GroupType.GiftPackage:
			flag = SetPageList(ref giftPackagelist, itemList, ref giftPackageString);
			texs = giftPackageString;
			mallList = giftPackagelist;
			break;
		case Mall.GroupType.PreferentialActivities:
			flag = SetPageList(ref preferentialList, itemList, ref preferentialString);
			texs = preferentialString;
			mallList = preferentialList;
			break;
		case Mall.GroupType.SkillBook:
			flag = SetPageList(ref skillBookList, itemList, ref skillBookString);
			texs = skillBookString;
			mallList = skillBookList;
			break;
		case Mall.GroupType.Fuzhu:
			flag = SetPageList(ref fuzhuList, itemList, ref fuzhuString);
			texs = fuzhuString;
			mallList = fuzhuList;
			break;	
		case Mall.GroupType.Card:
			flag = SetPageList(ref cardList, itemList, ref cardString);
			texs = cardString;
			mallList = cardList;
			break;	
		}
		return flag;
	}

	/// <summary>
	/// Rows are created only when the group has none yet, sized to the current item count. Icon
	/// names are rebuilt whenever the list is null or empty, which is the case after Close.
	/// </summary>
	bool SetPageList(ref List<UIMallItem> mallItemList,List<Item> itemList,ref List<string> strList)
	{
		bool flag = false;
		if(mallItemList == null || mallItemList.Count == 0)
		{
			mallItemList = SetSelectItems(itemList.Count);
			flag = false;
		}
		else
		{
			flag = true;
		}
		if(strList == null || strList.Count == 0)
		{
			strList = GetItemIconName(itemList);
			flag = false;
		}
		else
		{
			flag = true;
		}
		return flag;
	}
	
	/// <summary>
	/// SetTableFalg must run first, because SetSelectItems, reached through SetItemList, and
	/// RepositionTable both read tableFlag. Each row i is filled from item i, so the row and icon
	/// lists have to line up with itemList.
	/// </summary>
	void ShowPanel(Mall.GroupType type)
	{
		SetTableFalg (type);
		currentSelectType = type;
		ClearAllSelectItem();
		List<Item> itemList = MonoSingleton<MallManager>.Instance.GetItemsByGroup(type);
		List<string> texs = null;
		List<UIMallItem> mallList = null;
		SetItemList (type, ref mallList, ref texs, itemList);
		for(int i = 0; i < itemList.Count; i++)
		{
			// Store prices are used only for recharge when SKU details are loaded; every other
			// group, and recharge without details, takes its price from MallManager.
			if(type != Mall.GroupType.DiamondRecharge || listDetail == null)
			{
				//为钻石充值以外的其他部分
				if(type == Mall.GroupType.DiamondRecharge)
				{
					// Fallback recharge price: the configured price_Android_HK string with "$" in
					// front.
					mallList[i].SetPayAmount("$" + MonoSingleton<MallManager>.Instance.GetMallByItemId(itemList[i].database.hashId).price_Android_HK);
				}else
				{
					mallList[i].SetPayAmount((int)MonoSingleton<MallManager>.Instance.GetMallByItemId(itemList[i].database.hashId).payAmount);
				}
				mallList[i].SetItemDes(itemList[i].GetDesc());
				mallList[i].SetItemName(itemList[i].GetName());
				//抢购限定数量为多少 如果是大于1的话，显示x10
				int amountLimit = (int)MonoSingleton<MallManager>.Instance.GetMallByItemId(itemList[i].database.hashId).amount;
				if( amountLimit > 1){
					mallList[i].SetDownLab(true,amountLimit);
				}else{
					mallList[i].SetDownLab(false,amountLimit);
				}
				mallList[i].SetPayTypeIcon(MonoSingleton<MallManager>.Instance.GetMallByItemId(itemList[i].database.hashId).buyType);
				mallList[i].HashId = itemList[i].database.hashId;
				mallList[i].SetLabBuy(Localization.Get("k8231"));
			}
			else if(type == Mall.GroupType.DiamondRecharge)
			{
				SkuDetails sd = GetDetail(itemList[i].database.hashId);
				if(sd != null)
				{
					mallList[i].SetItemDes(itemList[i].GetDesc());
					mallList[i].SetItemName(itemList[i].GetName());
					// Prefixes the currency only where the store price lacks it. For example, an
					// HKD price of "$68.00" shows as "HK$68.00", while "HK$68.00" stays as it is.
					// CNY shows "￥" with PriceValue.
					if(sd.CurrencyCode == "CNY")
						mallList[i].SetPayAmount("￥"+sd.PriceValue);
					else if(sd.CurrencyCode == "HKD")
					{
						if(sd.Price.Contains("HK"))
						mallList[i].SetPayAmount(sd.Price);
						else mallList[i].SetPayAmount("HK"+sd.Price);
					}
					else if(sd.CurrencyCode == "TWD")
					{
						if(sd.Price.Contains("NT"))
						mallList[i].SetPayAmount(sd.Price);
						else mallList[i].SetPayAmount("NT"+sd.Price);
					}
					else
					{
						mallList[i].SetPayAmount(sd.Price);
					}
					mallList[i].SetPayTypeIcon(MonoSingleton<MallManager>.Instance.GetMallByItemId(itemList[i].database.hashId).buyType);
					mallList[i].HashId = itemList[i].database.hashId;
					mallList[i].SetLabBuy(Localization.Get("k8231"));
				}
				else
				{
					// If any recharge item has no matching SKU, all rows are hidden and the method
					// returns before the table is repositioned.
					ClearAllSelectItem();
					return;
				}
			}
			mallList[i].SetIconToSp(texs[i]);
		}
		// Shows every row in the group's list after filling them, then lays the table out again.
		for(int i = 0;i < mallList.Count;i ++)
		{
				mallList[i].gameObject.SetActive(true);
		}
		RepositionTable ();
	}

	/// <summary>
	/// CheapGoods and Card map to 2, SkillBook to 3, DiamondRecharge to 4, and every other group to
	/// 1.
	/// </summary>
	void SetTableFalg(Mall.GroupType type)
	{
		tableFlag = 1;
		if(type == Mall.GroupType.CheapGoods || type == Mall.GroupType.Card)
		{
			tableFlag = 2;
		} else if(type == Mall.GroupType.SkillBook)
		{
			tableFlag = 3;
		} else if(type == Mall.GroupType.DiamondRecharge)
		{
			tableFlag = 4;
		}
	}

	/// <summary>
	/// Resets the scroll position and lays out the table that matches tableFlag; an unknown value
	/// does nothing.
	/// </summary>
	void RepositionTable()
	{
		switch(tableFlag)
		{
		case 1:
			scrollView.ResetPosition();
			item_table.Reposition();
			break;
		case 2:
			scrollView2.ResetPosition();
			item_table2.Reposition();
			break;
		case 3:
			scrollView3.ResetPosition();
			item_table3.Reposition();
			break;
		case 4:
			scrollView4.ResetPosition();
			item_table4.Reposition();
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Finds the SKU for the item's store id by comparing trimmed strings in a linear search. It
	/// returns null when no details are cached or nothing matches.
	/// </summary>
	SkuDetails GetDetail(int hashid)
	{
		string s = GetTypeString(hashid);
		if(listDetail == null || listDetail.Count == 0)
		{
			return null;
		}
		for(int i = listDetail.Count,j = 0;j < i;j++)
		{
			if(listDetail[j].Sku.Trim() == s.Trim())
			{
				return listDetail[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Adds count copies of the prefab under the table chosen by tableFlag and wires each buy
	/// button to ClickBuy. An unknown flag gives an empty list.
	/// </summary>
	List<UIMallItem> SetSelectItems(int count)
	{
		List<UIMallItem> list = new List<UIMallItem>();
		MyUITable table = null;
		switch(tableFlag)
		{
		case 1:
			table = item_table;
			break;
		case 2:
			table = item_table2;
			break;
		case 3:
			table = item_table3;
			break;
		case 4:
			table = item_table4;
			break;
		default:
			break;
		}
		if (table != null) {
			for(int i = 0;i < count;i ++)
			{
				list.Add (NGUITools.AddChild (table.gameObject, prefab).GetComponent<UIMallItem> ());
				UIEventListener.Get(list[i].btn_buy).onClick = ClickBuy;
			}
		}
		return list;
	}
	/// <summary>
	/// 点击购买后，显示面板数据
	/// </summary>
	/// <param name="go">Go.</param>
	void ClickBuy(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		UIMallItem item = null;
		switch(currentSelectType)
		{
		case Mall.GroupType.Boutique: //精品
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,boutiqueList).GetItem().database.hashId);
			break;
		case Mall.GroupType.CheapGoods: //道具
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,cheapGoodsList).GetItem().database.hashId);
			break;
		case Mall.GroupType.DiamondRecharge: //钻石充值
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,diamondRechargeList).GetItem().database.hashId);
			break;
		case Mall.GroupType.GiftPackage: //超值礼包
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,giftPackagelist).GetItem().database.hashId);
			break;
		case Mall.GroupType.PreferentialActivities: //特惠活动
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,preferentialList).GetItem().database.hashId);
			break;
		case Mall.GroupType.SkillBook: //技能书
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,skillBookList).GetItem().database.hashId);
			break;
		case Mall.GroupType.Fuzhu: //辅助
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,fuzhuList).GetItem().database.hashId);
			break;
		case Mall.GroupType.Card: //宠物卡片
			currentBuyMallItem = MonoSingleton<MallManager>.Instance.GetMallByItemId(GetClickItem(go,cardList).GetItem().database.hashId);
			break;
		case Mall.GroupType.None:
			currentBuyMallItem = null;
			break;
		}
		
		if(currentBuyMallItem != null)
		{
			item = go.GetComponentInParent<UIMallItem>();
			if(Mall.TypeForBuy.Diamond ==currentBuyMallItem.buyType)
			{
				if(DataManager.I.currData.GetDiamond() >= currentBuyMallItem.payAmount)
				{
					ShowPanel_Buy(currentBuyMallItem,item);
				}
				else
				{
					ShowUITipsPanel(Localization.Get("k8229"));
					notEnough = NotEnoughType.Diamond;
				}
			}
			else if(Mall.TypeForBuy.Gold ==currentBuyMallItem.buyType)
			{
				if(DataManager.I.currData.GetGold() >= currentBuyMallItem.payAmount)
				{
					ShowPanel_Buy(currentBuyMallItem,item);
				}
				else
				{
					ShowUITipsPanel(Localization.Get("k8230"));
					notEnough = NotEnoughType.Gold;
				}
			}
			else if(Mall.TypeForBuy.RMB == currentBuyMallItem.buyType)
			{
				ShowPanel_Buy(currentBuyMallItem,item);
			}
		}
	}
	
	/// <summary>
	/// 购买确认面板
	/// </summary>
	/// <param name="currentMall">Current mall.</param>
	void ShowPanel_Buy(Mall currentMall,UIMallItem mallItem)
	{
		lab_x.gameObject.SetActive(true);
		labTipBuy_payCount.gameObject.SetActive(true);
		sp_payIcon.gameObject.SetActive(true);
		lab_DiamondBuy.gameObject.SetActive(false);

		tipsPanel_Buy.SetActive(true);
		labTipsBuy_Name.text = currentMall.GetItem().GetName();

		labTipsBuy_Des.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
		labTipsBuy_Des.text = Localization.Get ("k8268") + '\n' +  currentMall.GetItem ().GetDescInfo ();

		if(currentMall.buyType == Mall.TypeForBuy.RMB){
			lab_num.gameObject.SetActive(false);
			lab_DiamondBuy.gameObject.SetActive(true);
			labTipBuy_payCount.gameObject.SetActive(false);
			sp_payIcon.gameObject.SetActive(false);
			lab_x.gameObject.SetActive(false);
		}else if(currentMall.group==Mall.GroupType.GiftPackage){
			lab_num.gameObject.SetActive(false);
			lab_DiamondBuy.gameObject.SetActive(false);
			labTipBuy_payCount.gameObject.SetActive(true);
			sp_payIcon.gameObject.SetActive(true);
			lab_x.gameObject.SetActive(true);
		}else{
			lab_num.gameObject.SetActive(true);
			lab_DiamondBuy.gameObject.SetActive(false);
			labTipBuy_payCount.gameObject.SetActive(true);
			sp_payIcon.gameObject.SetActive(true);
			lab_x.gameObject.SetActive(true);
		}

		lab_DiamondBuy.text = mallItem.lab_forDiamond.text;
		labTipBuy_payCount.text = currentMall.payAmount.ToString();
		sp_BuyGoodsIcon.spriteName = mallItem.GetIconName(); 
		sp_payIcon.spriteName = mallItem.GetPayTypeIcon();
		lab_num.text=DataManager.I.currData.GetItemAmount(currentMall.itemId,false).ToString();
		// The amount label appears only for amounts greater than 1.
		lab_down.gameObject.SetActive(currentMall.amount > 1? true : false );
		lab_down.text = currentMall.amount + "";
	}
	/// <summary>
	/// 展示来自google store的订单tips。
	/// </summary>
	/// <param name="sd">Sd.</param>
	/// <param name="mallItem">Mall item.</param>
	void ShowPanel_Buy(SkuDetails sd, UIMallItem mallItem)
	{
		lab_x.gameObject.SetActive(true);
		labTipBuy_payCount.gameObject.SetActive(true);
		sp_payIcon.gameObject.SetActive(true);
		lab_DiamondBuy.gameObject.SetActive(false);

		tipsPanel_Buy.SetActive(true);
		labTipsBuy_Name.text = sd.Title;
		labTipsBuy_Des.text = sd.Description;
		labTipBuy_payCount.text = sd.Price;
		sp_BuyGoodsIcon.spriteName = mallItem.GetIconName(); 
		sp_payIcon.spriteName = mallItem.GetPayTypeIcon();
	}
	
	/// <summary>
	/// 关闭关面购买面板
	/// </summary>
	void ClosePanel_Buy()
	{
		tipsPanel_Buy.SetActive(false);
		labTipsBuy_Name.text = string.Empty;
		labTipsBuy_Des.text = string.Empty;
		labTipBuy_payCount.text = string.Empty;
		sp_BuyGoodsIcon.spriteName = string.Empty;
		sp_payIcon.spriteName = string.Empty;
	}
	
	/// <summary>
	/// 获取当前点击的道具Item
	/// </summary>
	/// <returns>The click item.</returns>
	/// <param name="currentBtn">Current button.</param>
	/// <param name="mallList">Mall list.</param>
	UIMallItem GetClickItem(GameObject currentBtn,List<UIMallItem> mallList)
	{
		for(int i = 0 ;i < mallList.Count;i ++)
		{
			if(mallList[i].btn_buy == currentBtn)
			{
				return mallList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Turns the PreferentialActivities buy buttons on or off according to Countdown.setBtn,
	/// changing both the sprite and the collider. It needs preferentialList, which exists only
	/// after that tab has been shown once.
	/// </summary>
	public void setClickItem()
	{
		if(Countdown.setBtn)
		{
			for(int i=0;i<preferentialList.Count;i++)
			{
				preferentialList[i].btn_buy.GetComponent<UISprite>().spriteName="bp- (6)";
				preferentialList[i].btn_buy.GetComponent<Collider>().enabled=true;
			}
		}
		else
		{
			for(int i=0;i<preferentialList.Count;i++)
			{
				preferentialList[i].btn_buy.GetComponent<UISprite>().spriteName="226";
				preferentialList[i].btn_buy.GetComponent<Collider>().enabled=false;
			}
		}
	}
	
	#region ------------ 关闭 ------------
	/// <summary>
	/// Close runs before the panel is deleted. The smFlag path folds Panel_Main once and then
	/// clears the flag.
	/// </summary>
	void ClickClose(GameObject go)
	{
		am.ClickPlay (SoundType.Click);
		openbg = false;
		Close();
		GameUIControl.Instance.DeletePanel(gameObject);
		if(UISingleton<Panel_Money>.Instance != null && isOpenThisInOtherPanel == false )
		{
			UISingleton<Panel_Money>.Instance.Show(false,0);
		}
		if (smFlag) {
			smFlag = false;
			if (Panel_Main.Instance != null) {
				Panel_Main.Instance.TryFolding (true);
			}
		}
	}
	/// <summary>
	/// 获取选中的道具
	/// </summary>
	/// <returns>The current selected mall item.</returns>
	/// <param name="hashId">Hash identifier.</param>
	public UIMallItem GetMallItem(int hashId,Mall.GroupType type)
	{
		List<UIMallItem> temp = null;
		switch(type)
		{
		case Mall.GroupType.Boutique: //精品
			temp = boutiqueList;
			break;
		case Mall.GroupType.CheapGoods: //道具
			temp = cheapGoodsList;
			break;
		case Mall.GroupType.DiamondRecharge: //钻石充值
			temp = diamondRechargeList;
			break;
		case Mall.GroupType.GiftPackage: //超值礼包
			temp = giftPackagelist;
			break;
		case Mall.GroupType.PreferentialActivities: //特惠活动
			temp = preferentialList;
			break;
		case Mall.GroupType.SkillBook: //技能书
			temp = skillBookList;
			break;
		case Mall.GroupType.Fuzhu: //离线收益
			temp = fuzhuList;
			break;	
		case Mall.GroupType.Card: //宠物卡片
			temp = cardList;
			break;	
		default:
			break;
		}
		
		if(temp != null)
		{
			for(int i = 0;i < temp.Count;i++)
			{
				if(temp[i].HashId == hashId)
				{
					return temp[i];
				}
			}
		}
		return null;
	}
	#endregion
	#region ------------ 清除数据 ------------
	/// <summary>
	/// Clears the purchase state, hides the root and tips, unloads this panel's icon textures and
	/// sets Instance and the icon-name caches to null; the row lists and their GameObjects are kept
	/// for reuse.
	/// </summary>
	void Close()
	{
		currentBuyMallItem = null;
		isOpenThisInOtherPanel = false;
		notEnough = NotEnoughType.None;
		rootPanel.SetActive(false);
		tipsPanel.SetActive(false);
		//清除当前UI的缓存
		if(ResourceMgr<Texture,TextureMgr>.Instance != null)
		{
			ResourceMgr<Texture,TextureMgr>.Instance.UnLoad(IconGroupId);
		}
		//赋值为空的目的: 当切换场景的时候 能刷新。。
		Instance = null;
		giftPackageString = null;
		cheapGoodsString = null;
		diamondRechargeString = null;
		boutiqueString = null;
		preferentialString = null;
		skillBookString = null;
		fuzhuString = null;
		cardString = null;
	}
	#endregion
}
