/*
 * Handles four achievement-point treasure boxes with thresholds of 1500, 3000, 4000 and 5000
 * points. The per-box reward ids, reward amounts and sprite names are kept in parallel lists
 * indexed 0 to 3. Claimed flags live in the save data's achiBoxStateList, which getBoxStateList
 * refers to, so marking a box updates the save data directly. Clicking a box that can be claimed
 * plays a particle effect, marks the box open and applies its awards. Pressing a box that is
 * locked or already claimed shows a tooltip of its amounts while held, which Update refreshes each
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAchievementBox : MonoSingleton<UIAchievementBox>
{     //成就宝箱
    [SerializeField]
    List<UILabel> achiLabelList;
    [SerializeField]
    List<UISprite> spriteList;
    [SerializeField]
    ParticleSystem getPs;

    [SerializeField]
    GameObject award3;
    [SerializeField]
    List<UILabel> labelList;
    [SerializeField]
    GameObject tipsPanel;
    [SerializeField]
    UITexture tipsBack;
    [SerializeField]
    TweenAlpha ta;

    /// <summary>
    /// Set when a locked or claimed box is pressed and cleared on release; pressName holds that
    /// box's object name for the tooltip.
    /// </summary>
    private bool pressState = false;
    private string pressName = string.Empty;
    List<int> achiPointList;
    List<bool> getBoxStateList;
    List<List<string>> boxStrList;

    /// <summary>
    /// awardIDList[i] and awardNumList[i] pair up element by element; only the last box has a third
    /// reward.
    /// </summary>
    List<List<int>> awardIDList;
    List<List<int>> awardNumList;
    void Awake()
    {
        awardIDList = new List<List<int>>()
        {
            new List<int>(){ 4001, 4003},
            new List<int>(){ 4001, 4003},
            new List<int>(){ 4001, 4003},
            new List<int>(){  4001, 4003, 4051},
        };
        awardNumList = new List<List<int>>()
        {
            new List<int>(){  2000,  10},
            new List<int>(){  5000,  15},
            new List<int>(){  10000, 20},
            new List<int>(){  20000, 30, 1},
        };

        // Index order matches Sprite1 to Sprite4 through ChooseBoxIndex.
        achiPointList = new List<int> { 1500, 3000, 4000, 5000 };
        // Index 0 of each pair is the closed sprite and index 1 the opened sprite.
        boxStrList = new List<List<string>>
        {   new List<string>{ "A1", "A2" }, 
            new List<string>{ "C1", "C2" },
            new List<string>{ "B1", "B2" },
            new List<string>{ "D1", "D2" },
        };
    }
    void Start()
    {
        // Saves with no entries get four unclaimed flags. The list object is stored in the save
        // data, so later writes through getBoxStateList change it.
        if (DataManager.I.currData.achiBoxStateList.Count == 0)
        {
            DataManager.I.currData.achiBoxStateList = new List<bool> { false, false, false, false };
        }
        getBoxStateList = DataManager.I.currData.achiBoxStateList;

        for (int i = 0; i < achiPointList.Count; i++)
        {
            int num = achiPointList[i];
            achiLabelList[i].text = "X " + num.ToString();
            UIEventListener.Get(spriteList[i].gameObject).onClick = ClickBox;
            UIEventListener.Get(spriteList[i].gameObject).onPress = ClickPress;
            if (getBoxStateList[i])
            {
                spriteList[i].spriteName = boxStrList[i][1];
            }
            else
            {
                spriteList[i].spriteName = boxStrList[i][0];
            }
        }
    }

    /// <summary>
    /// Maps the object names Sprite1 to Sprite4 onto 0 to 3; any other name falls back to 0.
    /// </summary>
    int ChooseBoxIndex(string goName)
    {
        int id = 0;
        switch (goName)
        {
            case "Sprite1":
                id = 0;
                break;
            case "Sprite2":
                id = 1;
                break;
            case "Sprite3":
                id = 2;
                break;
            case "Sprite4":
                id = 3;
                break;
            default:
                break;
        }
        return id;
    }

    void ClickPress(GameObject go, bool state)
    {
        if (state == true)
        {
            int id = ChooseBoxIndex(go.name);
            int num = achiPointList[id];

            // The condition is true for any box that cannot be claimed now. For example, with 3500
            // points the 4000 box shows its tooltip, while the 3000 box shows one only if it is
            // already claimed.
            if (num > DataManager.I.currData.achiPoint
                || (num <= DataManager.I.currData.achiPoint
                && getBoxStateList[id] == true))
            {
                pressState = true;
                pressName = go.name;
            }
        }
        else
        {
            // On release the tooltip hides and Update stops refreshing it.
            tipsPanel.gameObject.SetActive(state);
            pressState = false;
        }
    }
    void ClickBox(GameObject go)
    {
        int id = ChooseBoxIndex(go.name);
        int num = achiPointList[id];
        // The flags are read again from save data before checking.
        getBoxStateList = DataManager.I.currData.achiBoxStateList;

        // A box is claimable when points meet its threshold and it is not yet claimed; any other
        // click plays the refusal sound and stops here.
        if (num <= DataManager.I.currData.achiPoint && getBoxStateList[id] == false)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        }
        else
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.UnClick);
            return;
        }

        UnifiedChange.ResetShader(getPs.transform);
        // The single particle system is moved under the chosen box and centred on it.
        getPs.transform.parent = spriteList[id].transform;
        getPs.transform.localPosition = Vector3.zero;
        getPs.gameObject.SetActive(true);
        getPs.Play();
        getBoxStateList[id] = true;

        // Removing the handler keeps this view from claiming the same box twice.
        UIEventListener.Get(spriteList[id].gameObject).onClick = null;
        spriteList[id].spriteName = boxStrList[id][1];

        MonoSingleton<MissionManager>.Instance.ApplyAwards(awardIDList[id], awardNumList[id]);
    }


    void Update()
    {
        if (pressState)
        {
            SetTipsBoxData();
        }
    }

    /// <summary>
    /// Writes each reward amount into the label at the same index. A three-reward box shows award3
    /// and a taller backdrop (432 by 331); the others use 432 by 233.
    /// </summary>
    void SetTipsBoxData()
    {
        tipsPanel.gameObject.SetActive(true);
        int id = ChooseBoxIndex(pressName);
        List<int> data = awardNumList[id];
        for (int i = 0; i < data.Count; i++)
        {
            labelList[i].text = data[i].ToString();
        }

        if (data.Count >= 3)
        {
            award3.gameObject.SetActive(true);
            tipsBack.SetDimensions(432, 331);
        }
        else
        {
            award3.gameObject.SetActive(false);
            tipsBack.SetDimensions(432, 233);
        }

    }



}
