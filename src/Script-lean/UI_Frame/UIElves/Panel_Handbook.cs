/*
 * Shows the pokemon handbook, twelve entries per page, filtered by the attribute chosen from a row
 * of bookmark tabs. Init or a tab click calls ChangeShow, which loads that attribute's entries,
 * computes and clamps the page range and then calls UpdatePage and SetPage. The node and tab
 * GameObject names carry their slot and attribute numbers; the two context-menu methods assign
 * these names in the editor. Clicking a filled node opens the detail panel with the whole list and
 * the entry's index. Textures in the panel's group are unloaded when it is disabled or destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精灵图鉴界面
/// </summary>
public class Panel_Handbook : MonoBehaviour {
    public static Panel_Handbook Instance
    {
        get; private set;
    }

    public GameObject btnClose;

    public Transform bookmark01;
    public Transform bookmark02;
    public List<UISprite> brList;

    public Transform nsLeft;
    public Transform nsRight;
    public List<HandbookNode> hbNodeList;

    public UILabel title;

    public UILabel haveCount;
    public UILabel findCount;

    public UILabel pageCount;

    public GameObject btnLeft;
    public GameObject btnRight;

    UISprite currBMark;

    List<string> allTabName;

    List<PokemonDataInDB> currDatas;

    int maxPage;
    int currPage;
    int maxpkmNum;

    int currAtt;

    /// <summary>
    /// Texture group that Clear unloads.
    /// </summary>
    int groupId = 201;
    /// <summary>
    /// Reads eleven consecutive localization keys from k8013 as tab titles, indexed by attribute.
    /// </summary>
    void Awake() {
        Instance = this;

        allTabName = new List<string>();
        for(int i = 0; i < 11; i++) {
            allTabName.Add(Localization.Get("k"+(8013+i)));
        }
    }


    void OnDestroy() {
        Clear();
        Instance = null;
    }

    void Start () {
        // Loads the elves panel first, and removes this panel only in the load callback.
        UIEventListener.Get(btnClose).onClick = (go) => {
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_elves, (gu) => {
                UISingleton<UIPokemonMenu>.Instance.OpenMenu();
                GameUIControl.Instance.DeletePanel(this.gameObject);
            });
        };
        foreach (UISprite sp in brList) {
            UIEventListener.Get(sp.gameObject).onClick = BookMarkClick;
        }

        foreach (HandbookNode hbN in hbNodeList) {
            UIEventListener.Get(hbN.gameObject).onClick = HandbookNodeClick;
        }

        maxpkmNum = PokemonMgr.Instance.GetPokemonSize();

        // Owned and unlocked counts, each shown against the total pokemon size.
        haveCount.text = DataManager.I.currData.GetPokemonOpenInFlagOwned()+"/"+ maxpkmNum;
        findCount.text = DataManager.I.currData.GetPokemonOpenInFlagUnLocked()+"/"+ maxpkmNum;

        UIEventListener.Get(btnLeft).onClick = (go) => {
            // Page buttons keep currPage within 0..maxPage.
            if(currPage > 0) {
                currPage--;
                UpdatePage();
                SetPage();
            }
        };

        UIEventListener.Get(btnRight).onClick = (go) => {
            if(currPage < maxPage) {
                currPage++;
                UpdatePage();
                SetPage();
            }
        };
    }

    /// <summary>
    /// Texture unloading also happens on OnDestroy, so it can run twice; it is skipped when
    /// TextureMgr has no instance.
    /// </summary>
    void OnDisable() {

        Clear();

    }

    /// <summary>
    /// 初始化，定位到特定属性
    /// </summary>
    public void Init(int attribute, int page) {

        // Out-of-range attributes are ignored and leave the panel as it was.
        if(attribute < 0 || attribute >= brList.Count) {
            return;
        }

        // ChangeShow clamps the requested page into range.
        currPage = page;
        title.text = allTabName[attribute];
        currBMark = brList[attribute];
        currBMark.spriteName = "bp- (10)";
        currBMark.depth = 4;


        ChangeShow(attribute);
    }

    void Clear() {
        if(ResourceMgr<Texture, TextureMgr>.Instance != null) {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
        }
    }

    void ChangeShow(int attribute) {
        currAtt = attribute;

        currDatas = PokemonMgr.Instance.GetPokemonDataInDBs(attribute);

        // Last page index for 12 per page. Example: 25 entries give 25/12=2, so pages "1/3" to
        // "3/3"; 24 give 2-1=1; 0 give -1, which is clamped to 0.
        maxPage = currDatas.Count / 12;

        if(currDatas.Count % 12 == 0) {
            maxPage--;
        }

        if(maxPage < 0) {
            maxPage = 0;
        }

        // The page is kept across tab changes, only clamped, so switching tabs can land on the
        // last page.
        if(currPage < 0) {
            currPage = 0;
        }

        if(currPage > maxPage) {
            currPage = maxPage;
        }

        UpdatePage();
        SetPage();
    }

    void UpdatePage(){
        int len = currDatas.Count;

        int index;
        List<string> pkmIcons = new List<string>();
        Dictionary<int, PokemonDataInDB> newPdataIn = new Dictionary<int, PokemonDataInDB>();
        Dictionary<int, bool> newPdataBool = new Dictionary<int, bool>();

        // Slot i shows entry currPage*12+i; slots past the end are hidden.
        int start = currPage * 12;
        GameData data = DataManager.I.currData;

        for(int i = 0; i < 12; i++) {
            index = start + i;

            if(index < len) {
                PokemonDataInDB pkmId = currDatas[index];
                int flag = data.GetPokemonOpen(pkmId.hashId).flag;

                newPdataIn.Add(i, pkmId);
                // The node gets whether the entry's open flag equals 2.
                newPdataBool.Add(i,flag == 2);
                pkmIcons.Add(currDatas[index].icon);

            }
            else {
                hbNodeList[i].HideAll();
            }
        }

        index = 0;

        // pkmIcons is filled in the order the keys are added; the running index pairs them in that
        // order.
        foreach(int i in newPdataIn.Keys) {
            hbNodeList[i].ShowElvesIcon(pkmIcons[index], newPdataIn[i].GetName(),newPdataBool[i]);
            index++;
        }

    }

    /// <summary>
    /// The tab's name is its attribute index, as set by GetTags.
    /// </summary>
    void BookMarkClick(GameObject go) {
        int att = Convert.ToInt32(go.name);
        title.text = allTabName[att];

        // Reverts the old tab's highlight before highlighting the clicked one; depth 4 raises the
        // active tab above the others at depth 2.
        currBMark.spriteName = "bp- (9)";
        currBMark.depth = 2;


        currBMark = go.GetComponent<UISprite>();
        currBMark.spriteName = "bp- (10)";
        currBMark.depth = 4;

        ChangeShow(att);
    }

    void HandbookNodeClick(GameObject go) {
        int targetId = Convert.ToInt32(go.name);

        // Node names are slot numbers 0..11 (see GetNodes). Example: slot 3 on page 2 gives index
        // 27.
        int index = targetId + currPage * 12;

        if(index < currDatas.Count) {

            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_HBMsg, (gu) => {
                Panel_HBMsg script = gu.GetComponent<Panel_HBMsg>();
                // Passes the whole list and absolute index, then removes this panel inside the
                // load callback.
                script.Init(currDatas, index, currAtt);
                GameUIControl.Instance.DeletePanel(this.gameObject);
            });
        }
    }

    void SetPage() {
        // Shown one-based; for example currPage 0 with maxPage 2 shows "1/3".
        pageCount.text = (currPage + 1) + "/" + (maxPage + 1);
    }

    [ContextMenu("GetTags")]
    public void GetTags() {
        brList = new List<UISprite>();
        int att = 0;

        int len = bookmark01.childCount;
        UISprite sprite;
        UISprite icon;
        for(int i = 0; i < len; i++) {
            sprite = bookmark01.GetChild(i).GetComponent<UISprite>();
            brList.Add(sprite);
            sprite.gameObject.name = att.ToString();

            icon = sprite.transform.GetChild(0).GetComponent<UISprite>();
            icon.spriteName = BattleAttributeUtil.GetIconName(att);
            icon.width = 50;
            icon.height = 50;

            att++;
        }
        
        len = bookmark02.childCount;
        for(int i = 0; i < len; i++) {
            sprite = bookmark02.GetChild(i).GetComponent<UISprite>();
            brList.Add(sprite);
            sprite.gameObject.name = att.ToString();

            icon = sprite.transform.GetChild(0).GetComponent<UISprite>();
            icon.spriteName = BattleAttributeUtil.GetIconName(att);
            icon.width = 50;
            icon.height = 50;

            att++; 
       }
    }

    [ContextMenu("GetNodes")]
    public void GetNodes() {
        hbNodeList = new List<HandbookNode>();

        List<Transform> destroyList = new List<Transform>();

        int len = nsLeft.childCount; //删去重置节点
        // Starts at 1 so that the template at index 0 survives the cleanup.
        for(int i = 1; i < len; i++) {
            destroyList.Add(nsLeft.GetChild(i));
        }

        len = nsRight.childCount;
        for(int i = 0; i < len; i++) {
            destroyList.Add(nsRight.GetChild(i));
        }

        foreach(Transform t in destroyList) {
            // Destroys after collecting, so removing children does not shift the indices being
            // read.
            DestroyImmediate(t.gameObject);
        }

        Transform trans = nsLeft.GetChild(0);
        trans.name = "0";
        hbNodeList.Add(trans.GetComponent<HandbookNode>());

        int id = 1;
        len = 6;
        for(int i = 1; i < len; i++) {
            Transform newNS = Instantiate(trans);
            newNS.parent = nsLeft;
            newNS.localScale = Vector3.one;
            HandbookNode hb = newNS.GetComponent<HandbookNode>();
            hbNodeList.Add(hb);
            hb.gameObject.name = id.ToString();
            id++;
        }

        len = 6;
        for(int i = 0; i < len; i++) {
            Transform newNS = Instantiate(trans);
            newNS.parent = nsRight;
            newNS.localScale = Vector3.one;
            HandbookNode hb = newNS.GetComponent<HandbookNode>();
            hbNodeList.Add(hb);
            hb.gameObject.name = id.ToString();
            id++;
        }

        nsLeft.GetComponent<UITable>().Reposition();
        nsRight.GetComponent<UITable>().Reposition();
    }
}
