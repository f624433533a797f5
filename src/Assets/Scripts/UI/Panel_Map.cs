/*
 * Shows the world map. On enable it sets the player portrait, moves the marker onto the node for
 * the current game area and fills in that node's name, description and enter button; clicks on
 * area and road nodes refresh the same fields through ChangeMsgShow. Start greys out locked nodes.
 * The enter and quick-enter buttons go through a chain of checks and confirmation boxes before the
 * panel hides, the fly animation plays and the fast travel starts. GetAreas and GetRoads rename
 * nodes to numeric indices, which ChangeMsgShow parses into localization keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Panel_Map : MonoBehaviour
{
    public static Panel_Map Instance { get; private set; }
	
	/// <summary>
	/// 玩家位置的图标
	/// </summary>
	public Transform player;
    /// <summary>
    /// 玩家头像
    /// </summary>
    public UITexture playerImg;

    /// <summary>
    /// 玩家头像icon
    /// </summary>
    public Texture[] playerIcons;

	/// <summary>
	/// Node last passed to ChangeMsgShow; the enter, quick-enter and fly methods act on it, and it
	/// stays null until a node has been shown.
	/// </summary>
	private MapAreaNode currAreaNode;
	/// <summary>
	/// 关闭按钮
	/// </summary>
	public GameObject closeBtn;
	/// <summary>
	/// 场景或者路线的名字
	/// </summary>
	public UILabel areaName;
	/// <summary>
	/// 描述
	/// </summary>
	public UILabel areaDes;
	/// <summary>
	/// 所有场景的parent
	/// </summary>
	public Transform allArea;
	/// <summary>
	/// 所有路线的parent
	/// </summary>
	public Transform allRoad;
	/// <summary>
	/// 所有场景的list
	/// </summary>
	public List<MapAreaNode> areas;
	/// <summary>
	/// 所有路线的list
	/// </summary>
	public List<MapAreaNode> roads;
	
	/// <summary>
	/// 进入按钮
	/// </summary>
	public UISprite btnEnter;
	/// <summary>
	/// 锁着的图标
	/// </summary>
	public UISprite lockIcon;
	/// <summary>
	/// 进入的文本
	/// </summary>
	public UILabel enterText;

    /// <summary>
    /// 快速传送区域预设
    /// </summary>
    public GameObject quickEnterSiteItem;
    /// <summary>
    /// 传送管理器
    /// </summary>
    TransferManager tranMar;

    private AudioManager audioMgr;

    private Color huise;

    private void Awake()
	{
		Instance = this;
		tranMar = TransferManager.Instance;
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;

        huise = new Color(0, 0, 0, 255);
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	/// <summary>
	/// Handlers are attached to the nodes in areas and roads as they are at this point, then locked
	/// nodes in both lists are greyed.
	/// </summary>
	void Start()
	{
        UIEventListener.Get(closeBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            GameUIControl.Instance.DeletePanel(gameObject);
        };
        foreach (MapAreaNode node in areas)
        {
            UIEventListener.Get(node.gameObject).onClick = GameAreaClick;
        }
        foreach (MapAreaNode node in roads)
        {
            UIEventListener.Get(node.gameObject).onClick = GameRoadClick;
        }
        UIEventListener.Get(btnEnter.gameObject).onClick = HandleBtnEnter;
        HideLockMap(areas);
        HideLockMap(roads);
    }

    /// <summary>
    /// 未开放的地图置灰
    /// </summary>
    private void HideLockMap(List<MapAreaNode> areaList)
    {
        // A node counts as locked when the transfer manager rejects its map area and game area
        // pair, or when its game area is Undefined; unlocked nodes keep their colour.
        for (int i = 0; i < areaList.Count; i++)
        {
            MapAreaNode node = areaList[i];
            bool isLock = !tranMar.CheckAreaAction(node.mapArea, node.gameArea) || (node.gameArea == GameAreaType.Undefined);
            if (isLock)
            {
                node.gameObject.GetComponent<UISprite>().color = huise;
            }
        }
    }

    /// <summary>
    /// 点击某个地图场景
    /// </summary>
    private void GameAreaClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);

        // Passing true selects the area key ranges and the real lock check inside ChangeMsgShow.
        ChangeMsgShow(go.GetComponent<MapAreaNode>(),true);
    }

	/// <summary>
	/// 点击某个地图路线
	/// </summary>
	private void GameRoadClick(GameObject go)
	{
        audioMgr.ClickPlay(SoundType.Click);

        // Passing false makes ChangeMsgShow treat the road as locked, so the lock icon always
        // shows for roads.
        ChangeMsgShow(go.GetComponent<MapAreaNode>(),false);
	}

	/// <summary>
	/// 修改面板消息的显示
	/// </summary>
	private void ChangeMsgShow(MapAreaNode node,bool isArea)
	{
		currAreaNode = node;
		bool lockOpen;
		// lockOpen true means the lock icon is shown and the enter text hidden; areas use the
		// HideLockMap rule, and roads are always treated as locked.
		if (isArea)
		{
            lockOpen = !tranMar.CheckAreaAction(node.mapArea, node.gameArea) || (node.gameArea == GameAreaType.Undefined);
		}else{
			lockOpen = true;
		}
		// Node names are the numeric indices set by GetAreas or GetRoads; a non-numeric name makes
		// Convert.ToInt32 throw.
		int chooseIndex = Convert.ToInt32(node.name);

		ChangeEnterBtnShow(node.showEnter, lockOpen);
		if(isArea)
		{
			// Area index 3 gives name key k100004 and, when complete, description key k102004;
			// incomplete nodes share the k112001 description.
			areaName.text = Localization.Get("k"+ (100001 + chooseIndex));
			if(node.complete)
			{
				areaDes.text = Localization.Get("k" + (102001 + chooseIndex));
			}
            else
			{
                areaDes.text = Localization.Get("k112001");
            }
			
		}
		else
		{
			// Roads use the 101001 and 103001 ranges, so road index 4 reads k101005 and k103005.
			areaName.text = Localization.Get("k"+ (101001 + chooseIndex));
			if(node.complete)
			{
				areaDes.text = Localization.Get("k" +( 103001 + chooseIndex));
			}
            else
			{
                areaDes.text = Localization.Get("k112001");
            }
			
		}
		
		// These overrides apply to areas and roads alike: index 16 replaces both name and
		// description, and index 23 replaces only the description, even for an incomplete node.
		if(chooseIndex == 16)
		{
			areaName.text = Localization.Get("k100025");
            areaDes.text = Localization.Get("k102025");
        }
		else if(chooseIndex == 23)
		{
			areaDes.text = Localization.Get("k102024");
        }

        // The quick-enter lookup is keyed on the final displayed name, so it sees the index 16
        // override.
        InitQuickEnterSite(areaName.text);
    }

	/// <summary>
	/// 修改进入按钮的显示
	/// </summary>
	private void ChangeEnterBtnShow(bool bShow,bool bLock)
	{
		// bLock swaps the lock icon for the enter text; HandleBtnEnter later reads the lock icon's
		// active state as the lock flag.
		btnEnter.gameObject.SetActive(bShow);
        lockIcon.gameObject.SetActive(bLock);
        enterText.gameObject.SetActive(!bLock);
    }

    /// <summary>
    /// 设置人物在场景中的位置，场景对应的地图坐标点
    /// </summary>
    public void SetPlayerPoint(GameAreaType area)
    {
        // GetAreaTypeAndID fills isArea and index by reference; index must be a valid position in
        // areas or roads, or the list indexer throws before the null check.
        bool isArea = true;
		int index = 0;
        tranMar.GetAreaTypeAndID(area, ref isArea, ref index);
        MapAreaNode obj = null;
        if (isArea)
        {
            obj = areas[index];
        }
        else
        {
            obj = roads[index];
        }
		
        if (obj != null)
        {
            player.position = obj.transform.position;
			ChangeMsgShow(obj, isArea);
			
        }
    }

	void OnEnable()
    {
		if(DataManager.I.currData.mType == PlayerType.Boy)
		{
			playerImg.mainTexture = playerIcons[0];
		}
		else
		{
			playerImg.mainTexture = playerIcons[1];
		}
		
        SetPlayerPoint(tranMar.currGameArea);
        StopAllCoroutines();
    }
	
	/// <summary>
	/// 点击进入按钮
	/// </summary>
	private void HandleBtnEnter(GameObject go)
	{
        // The checks run in order, and each failure shows its own message and stops: locked node,
        // flying not allowed, inside the time-space state, then missing item 3049.
        audioMgr.ClickPlay(SoundType.Click);
        UIConfirmationBox box = UIConfirmationBox.Instance;
        if (lockIcon.gameObject.activeSelf)
        {
            box.Show(Localization.Get("k111004"), () => { });
            return;
        }
        if (tranMar.IsAllowFly())
        {
            if (TimeSpaceMgr.Instance.IsInTS())
            {
                box.Show(Localization.Get("k5028"));
                return;
            }
            if (DataManager.I.currData.HasItem(3049))
            {
                // Confirming plays the flight sound and travels; cancelling does nothing. The item
                // is only checked here, not removed.
                box.Show(string.Format(Localization.Get("k111006"), tranMar.GetGameAreaName(currAreaNode.gameArea)), () =>
                {
                    ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SpecialFlight);
                    FlyToArea();
                }, () =>
                {
                });
            }
            else
            {
                box.Show(Localization.Get("k111018"), () => { });
            }
        }
        else
        {
            box.Show(Localization.Get("k111005"), () => { });
        }
    }

    public void ClickQuickEnterBtn(string strName, int index)
    {
        audioMgr.ClickPlay(SoundType.Click);
        UIConfirmationBox box = UIConfirmationBox.Instance;
        // index selects one pair from the node's mapAreaQuickEnterList and quickEnterList; that
        // destination must pass CheckAreaAction before the time-space and unlock checks run.
        if (IsShowQuickEnter(index)==false)
        {
            box.Show(Localization.Get("k1846"), () => { });
            return;
        }
        if (TimeSpaceMgr.Instance.IsInTS())
        {
            box.Show(Localization.Get("k5028"));
            return;
        }
        if (DataManager.I.currData.isOpenQuickEnter)
        {
            box.Show(string.Format(Localization.Get("k111006"), strName), () =>
            {
                ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SpecialFlight);
                FlyToArea_QuickEnter(index);
            }, () =>
            {
            });
        }
        else
        {
            // Unlocking costs 50 diamonds once: with at least 50, the diamonds are deducted and
            // the flag is set, but no travel starts, so the player must click again; with fewer,
            // the shortage box follows.
            box.Show(Localization.Get("k1845"), Localization.Get("k8008"), Localization.Get("k8007"), () =>
            {
                if (DataManager.I.currData.GetDiamond() >= 50)
                {
                    DataManager.I.currData.ChangeDiamond(-50);
                    DataManager.I.currData.isOpenQuickEnter = true;
                }
                else
                {
                    StartCoroutine(DiamondUnEnough());
                }

            },null);
        }
    }

    /// <summary>
    /// Waits 0.1 seconds before opening the shortage box; as a coroutine on this panel, it stops if
    /// the panel is disabled first.
    /// </summary>
    private System.Collections.IEnumerator DiamondUnEnough()
    {
        yield return new WaitForSeconds(0.1f);
        UIConfirmationBox.Instance.Show(Localization.Get("k5037"), Localization.Get("k8008"), null);
    }


    /// <summary>
    /// A missing node or travel point returns silently and leaves the panel open.
    /// </summary>
    private void FlyToArea_QuickEnter(int index)
    {
        if (currAreaNode == null) return;
        FastTravelPoint ftp = tranMar.GetFastTravelPoint(currAreaNode.mapAreaQuickEnterList[index], currAreaNode.quickEnterList[index]);
        if (ftp == null) return;

        // The panel is hidden before the fly animation and deleted only inside the first
        // FastTravel callback; OnReach is handed over as the second callback.
        this.gameObject.SetActive(false);
        GameUIControl.Instance.PlayMutAnim(MutAnimType.Fly, () =>
        {
            MapManager.Instance.FastTravel(ftp, () =>
            {
                GameUIControl.Instance.DeletePanel(this.gameObject);
            }, OnReach);
        });
    }

    /// <summary>
    /// Same sequence as the quick-enter path, but the travel point comes from the node's own map
    /// area and game area.
    /// </summary>
    private void FlyToArea()
    {
        if (currAreaNode == null) return;
        FastTravelPoint ftp = tranMar.GetFastTravelPoint(currAreaNode.mapArea, currAreaNode.gameArea);
        if (ftp == null) return;

        this.gameObject.SetActive(false);
        GameUIControl.Instance.PlayMutAnim(MutAnimType.Fly, () =>
        {
            MapManager.Instance.FastTravel(ftp, () =>
            {
                GameUIControl.Instance.DeletePanel(this.gameObject);
            }, OnReach);
        });
    }

    /// <summary>
    /// Passed to FastTravel as its second callback; releases the FruitLandMgr singleton.
    /// </summary>
    private void OnReach()
    {
        MonoSingleton<FruitLandMgr>.Instance.Release();
    }

    /// <summary>
    /// 地图区域
    /// </summary>
    /// <returns></returns>
    public List<MapAreaNodeData> GetAreas()
	{
		// Rebuilds areas from allArea's children in hierarchy order and renames each node to its
		// position, which also becomes kID; every child must carry a MapAreaNode, or the rename
		// throws.
		List<MapAreaNodeData> areaList = new List<MapAreaNodeData>();
		areas = new List<MapAreaNode>();
		int areaCount = allArea.childCount;
		int index = 0;
		for(int i = 0; i < areaCount; i++)
		{
			MapAreaNode getNode = allArea.GetChild(i).GetComponent<MapAreaNode>();
			areas.Add(getNode);
			getNode.name = index.ToString();
			MapAreaNodeData data = new MapAreaNodeData();
			data.gameAreasList = getNode.gameAreasList;
            data.quickEnterList = getNode.quickEnterList;
            data.kID = index;
			areaList.Add(data);
			index ++;
		}
		return areaList;
	}

    /// <summary>
    /// 地图街线
    /// </summary>
    /// <returns></returns>
    public List<MapAreaNodeData> GetRoads()
	{
		// Each road's first child must be a UILabel with numeric text; label 105 renames the node
		// to 4 and sets kID 4, so ChangeMsgShow later reads key k101005.
		List<MapAreaNodeData> roadsList = new List<MapAreaNodeData>();
		roads = new List<MapAreaNode>();
		int roadCount = allRoad.childCount;
		for(int i = 0; i <roadCount; i++)
		{
			MapAreaNode getNode = allRoad.GetChild(i).GetComponent<MapAreaNode>();
			roads.Add(getNode);
			UILabel lable = getNode.transform.GetChild(0).GetComponent<UILabel>();
			lable.gameObject.name = lable.text;
			int chooseIndex = Convert.ToInt32(lable.text);
			getNode.name = (chooseIndex - 101).ToString();
			MapAreaNodeData data = new MapAreaNodeData();
			data.gameAreasList = getNode.gameAreasList;
            data.quickEnterList = getNode.quickEnterList;
            data.kID = chooseIndex - 101;
            roadsList.Add(data);
		}
		return roadsList;
	}

    /// <summary>
    /// 显示快速传送
    /// </summary>
    /// <param name="strName"></param>
    private void InitQuickEnterSite(string strName)
    {
        // Maps the displayed name to a quick-enter label by comparing against localized strings;
        // for example, area index 6 shows k100007 and gets the k101129 label, while k100008 and
        // k100015 keep their own name.
        string strNameQuickEnter = string.Empty;
        if (strName == Localization.Get("k100008"))
        {
            strNameQuickEnter = Localization.Get("k100008");
        }
        else if (strName == Localization.Get("k100007"))
        {
            strNameQuickEnter = Localization.Get("k101129");
        }
        else if (strName == Localization.Get("k100002"))
        {
            strNameQuickEnter = Localization.Get("k50539");
        }
        else if (strName == Localization.Get("k100006"))
        {
            strNameQuickEnter = Localization.Get("k101147");
        }
        else if (strName == Localization.Get("k100011"))
        {
            strNameQuickEnter = Localization.Get("k101100");
        }
        else if (strName == Localization.Get("k100015"))
        {
            strNameQuickEnter = Localization.Get("k100015");
        }
        else if (strName == Localization.Get("k100013"))
        {
            strNameQuickEnter = Localization.Get("k101124");
        }
        else if (strName == Localization.Get("k100025"))
        {
            strNameQuickEnter = Localization.Get("k101150");
        }
        else
        {
            strNameQuickEnter = string.Empty;
        }

        if (strNameQuickEnter == string.Empty)
        {
            quickEnterSiteItem.SetActive(false);
        }
        else
        {
            quickEnterSiteItem.SetActive(true);
            quickEnterSiteItem.GetComponent<QuickEnterSiteItem>().SetUI(strNameQuickEnter, 0);
        }
    }

    /// <summary>
    /// 判断快速传送按钮是否显示
    /// </summary>
    /// <returns></returns>
    private bool IsShowQuickEnter(int index)
    {
        // Requires currAreaNode to be set and index to be valid in both quick-enter lists.
        return tranMar.CheckAreaAction(currAreaNode.mapAreaQuickEnterList[index], currAreaNode.quickEnterList[index]);
    }
}
