/*
 * Queues reward items and tip panels and reveals them one at a time after a level is cleared. Show
 * loads an icon into a shared texture group, then SetItem builds or reuses a hidden AwardsItem in
 * itemList, and InvokeTime starts ShowItem. ShowItem waits until the battle ends, plays each
 * item's tweens and pops it from the queue. Listen keeps polling for new items so that late
 * arrivals are also shown. The completion callback lives in one shared field and is cleared after
 * it fires once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 关卡结算后，用以显示获得物品
/// </summary>
public class Panel_GetAwards : MonoBehaviour {

    public class ItemInfo {
        public int count;
        public string icon;
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null until the panel wakes.
    /// </summary>
    public static Panel_GetAwards Instance
    {
        get; private set;
    }

    /// <summary>
    /// All award icons are loaded into this texture group and unloaded together.
    /// </summary>
    const int iconGroupId = 3233;

    public GameObject root;

    [SerializeField]
    GameObject CloneUi;

    public GameObject prefTipsPanel;

    TextureMgr tmgr;

	Vector3 originVec = new Vector3(10,-38,0);

    List<AwardsItem> itemList = new List<AwardsItem>();

    List<AwardsItem> listAi = new List<AwardsItem>();
    int needShowCount;

    List<UITips_panel> listTipsPanel = new List<UITips_panel>();

    TweenPosition tp;

    TweenAlpha ta;

    Action callBack;

    int currentUseCount;

    bool isBeginCoroutine;

    int Num_show;

    bool flag_StartShowTips;

    bool flag_listenTime;

    void Awake() {
        Instance = this;
        tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
    }

    /// <summary>
    /// 显示奖励物品
    /// </summary>
    public void Show(int count,string icon,string name,Action callBack = null) {
        // Only the first callback is kept while one is pending, so later callbacks passed in the
        // same batch are dropped.
        if(this.callBack == null) {
            this.callBack = callBack;
        }
        // If the texture fails to load, the item is never queued and the stored callback stays
        // pending.
        tmgr.LoadUncompressed(icon, iconGroupId, (tex) => {
            if(tex != null) {
                SetItem(count,tex,name);
                InvokeTime();
            }
        });
    }

    public void ShowUITipsPanel(string text) {
        UITips_panel tipsPanel = NGUITools.AddChild(root,prefTipsPanel).GetComponent<UITips_panel>();
        // When the panel reports back through this delegate, the tips coroutine is started again
        // if it is not already running.
        tipsPanel.SetContent(text,new EventDelegate(()=> {
            ShowCoroutine();
        }));
        listTipsPanel.Add(tipsPanel);
        ShowCoroutine();
    }

    public void ShowCoroutine() {
        // The flag is never reset, so only one ShowTipsPanel coroutine runs for the life of this
        // component.
        if(!flag_StartShowTips) {
            flag_StartShowTips = true;
            StartCoroutine(ShowTipsPanel());
        }
    }

    IEnumerator ShowTipsPanel() {

        while(true) {

            // Activates one queued non-null panel every 0.5 s, then checks an empty queue again
            // every 0.2 s.
            while(listTipsPanel.Count > 0) {

                if(listTipsPanel[0] != null) {
                    listTipsPanel[0].gameObject.SetActive(true);
                    listTipsPanel.RemoveAt(0);
                }
                yield return new WaitForSeconds(0.5f);
            }

			yield return new WaitForSeconds (0.2f);
		}
    }

    void InvokeTime() {
        // isBeginCoroutine only turns true after the battle wait in ShowItem, so calls made during
        // a battle can each start a coroutine.
        if(isBeginCoroutine == false) {
            StartCoroutine(ShowItem());
        }
    }

    void SetFinish(TweenPosition _tp) {
        ListenTime();

        _tp.SetOnFinished(new EventDelegate(() => {
            tmgr.UnLoad(iconGroupId);

            // Num_show is not changed inside the loop, so when it is positive the loop drains and
            // destroys the whole itemList.
            while(Num_show > 0) {

                if(itemList.Count == 0) {
                    break;
                }

                AwardsItem temp = itemList[0];

                itemList.RemoveAt(0);

                Destroy(temp.gameObject);
            }

            if(callBack != null) {
                callBack();
                callBack = null;
            }

            isBeginCoroutine = false;
        }));
    }

    void ListenTime() {
        if(!flag_listenTime) {
            flag_listenTime = true;
            StartCoroutine(Listen());
        }
    }

    IEnumerator Listen() {
        int second = 0;
        while(true) {

            // Queued items reset the idle counter, and ten empty polls at 0.3 s (about 3 s) end
            // the listener and clear its flag.
            if(itemList.Count > 0) {
                second = 0;
                InvokeTime();
            }
            else {
                second++;
                if(second >= 10) {
                    flag_listenTime = false;
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.3f);
        }

    }

    IEnumerator ShowItem() {

        // Polls once a second so that rewards never appear during a battle.
        while(MonoSingleton<BattleMgr>.Instance.battling) {
            yield return new WaitForSeconds(1f);
        }

        isBeginCoroutine = true;
        currentUseCount++;

        root.SetActive(true);

        while(itemList.Count > 0) {

            AwardsItem ai = itemList[0];
            // Items that already played are still popped, but their tweens are not restarted.
            if(!ai.isPlay) {
                ai.gameObject.SetActive(true);
                tp = ai.GetComponent<TweenPosition>();
                ta = ai.GetComponent<TweenAlpha>();
                tp.ResetToBeginning();
                ta.ResetToBeginning();
                tp.PlayForward();
                ta.PlayForward();
                ai.isPlay = true;
            }

            itemList.RemoveAt(0);
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.GetReward);
            yield return new WaitForSeconds(0.8f);
        }

        // Hooks the last played tween, so the callback fires when the final item finishes. Copying
        // the callback and clearing the field before calling it lets the callback register a new
        // one.
        tp.AddOnFinished(new EventDelegate(()=> {
            isBeginCoroutine = false;
            if(callBack != null) {
                Action cb = callBack;
                callBack = null;
                cb();
            }
        }));
        needShowCount = 0;

        ListenTime();
    }

    void ClearAiList() {
        // Always removes index 0, so the count must be read before the loop starts.
        int count = listAi.Count;
        for(int i=0;i<count;i++) {
            var ai = listAi[0];
            Destroy(ai.gameObject);
            listAi.RemoveAt(0);
        }
    }

    void SetItem(int count, Texture tex,string name) {

        AwardsItem ai = null ;

        needShowCount++;

        // needShowCount is incremented first, so with three items already queued and needShowCount
        // at 1 it becomes 2 and itemList[2] is reused. Otherwise a new item is cloned at
        // originVec.
        if(needShowCount < itemList.Count) {
            ai = itemList[needShowCount];
        }
        else {
            ai = NGUITools.AddChild(root, CloneUi).GetComponent<AwardsItem>();
            ai.gameObject.transform.localPosition = originVec;
            itemList.Add(ai);
        }

        ai.isSet = true;
        ai.SetInformation(count, tex,name);
        // Stays hidden until ShowItem activates it and plays its tweens.
        ai.gameObject.SetActive(false);

    }

    void OnDestroy() {
        // The texture manager can be destroyed before this panel, so it is checked first.
        if(ResourceMgr<Texture, TextureMgr>.Instance != null) {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(iconGroupId);
        }

        Instance = null;
        GC.Collect();
    }

}
