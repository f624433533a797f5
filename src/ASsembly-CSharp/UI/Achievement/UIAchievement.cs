/*
 * Shows the achievement list for one of four categories, with tab buttons that switch which
 * category feeds the list. Each tab click assigns curItemList and then calls ChangeBtnSprite,
 * which calls CreatItem. CreatItem rebuilds the grid from a reusable pool of item views, sorted so
 * that finished but unclaimed entries come first, then entries still in progress, then claimed
 * ones. The pool is allAchiItemList, read through the cursor curItemIndex; GetAchiItem hands out
 * items in order, and HideResidueItem parks the ones left over. Red marks on the tabs come from
 * AchievementTool, and icon textures loaded into group 5556 are unloaded when the panel is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DG.Tweening;

public class UIAchievement : MonoSingleton<UIAchievement>
{
    [SerializeField]
    private UILabel achiLabel;
    [SerializeField]
    private AchievementItem achievementItem;
    [SerializeField]
    private UIGrid uiGrid;
    [SerializeField]
    private Transform otherGrid;
    [SerializeField]
    private UIScrollView uiSV;

    [SerializeField]
    private GameObject pmBtn;
    [SerializeField]
    private GameObject eventBtn;
    [SerializeField]
    private GameObject fightBtn;
    [SerializeField]
    private GameObject missionBtn;
    [SerializeField]
    private GameObject linkIOSBtn;
    [SerializeField]
    private GameObject closeBtn;


    [SerializeField]
    private UISprite pmSprite;
    [SerializeField]
    private UISprite eventSprite;
    [SerializeField]
    private UISprite fightSprite;
    [SerializeField]
    private UISprite missionSprite;


    [SerializeField]
    private UISprite pmMark;
    [SerializeField]
    private UISprite eventMark;
    [SerializeField]
    private UISprite fightMark;
    [SerializeField]
    private UISprite missionMark;


    /// <summary>
    /// The tab sprite currently shown as pressed; ChangeBtnSprite sets it back to the normal sprite
    /// when another tab is chosen.
    /// </summary>
    private UISprite curBtnSprite;
    private UISprite curItemSprite;
    /// <summary>
    /// Pool of item views that is never shrunk; entries past curItemIndex after a rebuild are
    /// inactive and sit under otherGrid.
    /// </summary>
    private List<AchievementItem> allAchiItemList;
    /// <summary>
    /// Number of pool items handed out since the last rebuild, which is also the index of the next
    /// item to reuse.
    /// </summary>
    private int curItemIndex = 0;
    [HideInInspector]
    public int entrance = 0;

    /// <summary>
    /// The groups of the selected category, assigned by the Click handlers and read by CreatItem.
    /// </summary>
    private List<List<Achievement>> curItemList;

    /// <summary>
    /// The lists are created here because OnEnable runs right after Awake and already rebuilds the
    /// list through ClickPM.
    /// </summary>
    private void Awake()
    {
        UIEventListener.Get(pmBtn).onClick = ClickPM;
        UIEventListener.Get(eventBtn).onClick = ClickEvent;
        UIEventListener.Get(missionBtn).onClick = ClickMission;
        UIEventListener.Get(fightBtn).onClick = ClickFight;
        UIEventListener.Get(closeBtn).onClick = ClickClose;

        allAchiItemList = new List<AchievementItem>();
        curItemList = new List<List<Achievement>>();
    }

    /// <summary>
    /// Each time the panel is enabled it selects the PM tab again. On the first activation, Start
    /// repeats these steps and also writes the point label.
    /// </summary>
    private void OnEnable()
    {
        UISingleton<Panel_Money>.Instance.Show(true, 0);
        ChangeMark();
        ClickPM(null);

    }

    private void OnDisable()
    {
        // Guarded because the money panel instance may already be null when this is disabled
        // during teardown.
        if (UISingleton<Panel_Money>.Instance != null)
        {
            UISingleton<Panel_Money>.Instance.ResetLocalheight();
        }
    }

    // Use this for initialization
    void Start()
    {

        ClickPM(null);
        achiLabel.text = DataManager.I.currData.achiPoint.ToString();
        ChangeMark();
        UISingleton<Panel_Money>.Instance.Show(true, 0);
    }

    /// <summary>
    /// The claimed state is checked first, so a claimed entry goes to the last bucket even when its
    /// count is met. For example, curNum 5 and totalNum 5 with isGet false goes to tempList1, and
    /// curNum 3 goes to tempList2.
    /// </summary>
    private void FilterAchievementItem(AchievementItem aItem, List<AchievementItem> tempList1, List<AchievementItem> tempList2, List<AchievementItem> tempList3)
    {
        Achievement achievement = aItem.achievement;
        if (achievement.isGet)
        {
            tempList3.Add(aItem);
            return;
        }
        if (achievement.curNum >= achievement.totalNum)
        {
            tempList1.Add(aItem);
            return;
        }
        if (achievement.curNum < achievement.totalNum)
        {
            tempList2.Add(aItem);
            return;
        }
    }

    /// <summary>
    /// Resets the pool cursor and fills one pooled item for each visible achievement across every
    /// group. It then joins the three buckets, so the order is ready, then in progress, then
    /// claimed, and source order is kept inside each bucket.
    /// </summary>
    private void CreatItem()
    {
        List<AchievementItem> tempList1 = new List<AchievementItem>();
        List<AchievementItem> tempList2 = new List<AchievementItem>();
        List<AchievementItem> tempList3 = new List<AchievementItem>();

        curItemIndex = 0;
        Transform tmpGrid = uiGrid.transform;

        foreach (List<Achievement> tmpList in curItemList)
        {
            for (int i = 0; i < tmpList.Count; i++)
            {
                Achievement info = tmpList[i];
                // Entries with isShow 0 take no pool item at all.
                if (info.isShow == 0) continue;
                AchievementItem item = GetAchiItem(true);
                item.SetData(info);
                FilterAchievementItem(item, tempList1, tempList2, tempList3);
            }
        }
        tempList1.AddRange(tempList2);
        tempList1.AddRange(tempList3);

        foreach (var item in tempList1)
        {
            // Assigning transform.parent keeps the world transform, so the local scale is reset to
            // 1 after the item moves into the grid.
            item.transform.parent = tmpGrid;
            item.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        uiGrid.Reposition();

        // Runs after Reposition, so items left over from a longer previous list are moved out of
        // the grid and deactivated.
        HideResidueItem();
        uiSV.ResetPosition();

    }


    /// <summary>
    /// Loads the item's awardIcon into texture group 5556 and assigns it in the load callback.
    /// </summary>
    private void LoadIconTextrue(AchievementItem item)
    {
        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        int IconGroupId = 5556;

        tmgr.LoadUncompressed(item.achievement.awardIcon, IconGroupId, ()=>
        {
            Texture tex = tmgr.Get2(item.achievement.awardIcon, IconGroupId );
            item.SetIconTexture(tex);
        });

    }


    void OnDestroy()
    {

        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        if (tmgr != null)
        {
            tmgr.UnLoad(5556);
        }
        // Clears the singleton reference so a later instance can register itself.
        _instance = null;
    }


    public void ChangeMark()
    {

        // A tab's mark is active exactly when CheckAchievementState returns true for that
        // category's lists.
        Func<List<List<Achievement>>, bool> fun = MonoSingleton<AchievementTool>.Instance.CheckAchievementState;

        AchievementMan achievementTypeInfo = AchievementMan.Instance;
        pmMark.gameObject.SetActive(fun(achievementTypeInfo.pmList));
        eventMark.gameObject.SetActive(fun(achievementTypeInfo.eventList));
        fightMark.gameObject.SetActive(fun(achievementTypeInfo.fightList));
        missionMark.gameObject.SetActive(fun(achievementTypeInfo.missionList));

    }

    /// <summary>
    /// Each call to GetAchiItem(false) advances the cursor, so the loop covers the unused tail. For
    /// example, a pool of 10 after 6 items were handed out hides items 6 through 9.
    /// </summary>
    private void HideResidueItem()
    {
        for (int i = curItemIndex; i < allAchiItemList.Count; i++)
        {
            GetAchiItem(false).transform.parent = otherGrid;
        }
    }

    //bool指是否激活
    private AchievementItem GetAchiItem(bool state)
    {
        AchievementItem item;
        if (curItemIndex >= allAchiItemList.Count)
        {
            item = Instantiate(achievementItem) as AchievementItem;
            allAchiItemList.Add(item);
        }
        else
        {
            item = allAchiItemList[curItemIndex];
        }
        curItemIndex += 1;
        item.gameObject.SetActive(state);
        return item;
    }

    private void ClickLInkIOS(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
    }

    private void ClickPM(GameObject go)
    {
        // go is null when this is called from code in OnEnable or Start, so no click sound plays
        // then.
        if (go != null)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        }

        curItemList = AchievementMan.Instance.pmList;
        ChangeBtnSprite(pmSprite);
    }
    private void ClickEvent(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        curItemList = AchievementMan.Instance.eventList;
        ChangeBtnSprite(eventSprite);
    }
    private void ClickFight(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        curItemList = AchievementMan.Instance.fightList;
        ChangeBtnSprite(fightSprite);
    }
    private void ClickMission(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        curItemList = AchievementMan.Instance.missionList;
        ChangeBtnSprite(missionSprite);
    }

    private void ClickClose(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        Destroy();

        GameUIControl.Instance.DeletePanel(this.gameObject);
    }

    //改变按钮的图片 有颜色深浅之分
    private void ChangeBtnSprite(UISprite uiSprite)
    {
        string spriteName01 = "anniudown";
        string spriteName02 = "anniu";

        if (curBtnSprite == null)
        {
            curBtnSprite = uiSprite;
        }
        else
        {
            curBtnSprite.spriteName = spriteName02;
            curBtnSprite = uiSprite;
        }
        curBtnSprite.spriteName = spriteName01;
        CreatItem();
    }

    //改变不同成就类型下 成就框背景
    public void ChangeItemSprite(UISprite uiSprite)
    {
        string spriteName01 = "content";
        string spriteName02 = "content-back";
        if (curItemSprite == null)
        {
            curItemSprite = uiSprite;
        }
        else
        {
            curItemSprite.spriteName = spriteName01;
            curItemSprite = uiSprite;
        }
        curItemSprite.spriteName = spriteName02;
    }

    public void AddAchiPoint(List<int> awardIDList, List<int> amountList)
    {
        // The label is refreshed only when ApplyAwards reports success.
        bool isSuc = MonoSingleton< MissionManager>.Instance.ApplyAwards(awardIDList, amountList);
        if (isSuc)
        {
            achiLabel.text = DataManager.I.currData.achiPoint.ToString();
        }
    }

    /// <summary>
    /// Called by ClickClose before the panel object is deleted.
    /// </summary>
    private void Destroy()
    {
        UISingleton<Panel_Money>.Instance.Show(false,0);
        if (entrance == 1)
        {
            entrance = 0;
        }

    }
}
