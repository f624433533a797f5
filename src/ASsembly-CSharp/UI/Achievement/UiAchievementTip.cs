/*
 * Shows a pop-up toast that steps through a queue of unlocked achievements, one every 1.5 seconds.
 * Show hands over the queue, plays the sound and sets the first icon. Update counts down, drops
 * the front entry, and either shows the next one with a sound or, when the queue is empty, clears
 * AchievementTool.isLoadTip and destroys the toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DG.Tweening;

public class UiAchievementTip : MonoSingleton<UiAchievementTip>
{
    [SerializeField]
    GameObject tips;
    [SerializeField]
    UILabel lName;
    [SerializeField]
    UILabel lContent;
    [SerializeField]
    TweenPosition tp;
    [SerializeField]
    TweenAlpha ta;
    [SerializeField]
    UISprite icon;

    private bool bTime = false;
    /// <summary>
    /// Seconds the front entry stays shown; it is reset to 1.5 each time an entry is dropped.
    /// </summary>
    private float startTime = 1.5f; 
    List<Achievement> itemInfoList = new List<Achievement>();

    private bool isClick;      

    private void Awake()
    {
        UIEventListener.Get(tips.gameObject).onClick = ClickToOpen;
    }

    // Use this for initialization
    private void Start()
    {
        // Restarts the slide-in tween from its start position.
        tp.ResetToBeginning();
        tp.PlayForward();

    }

    // Update is called once per frame
    void Update()
    {
        if (bTime)
        {
            startTime -= Time.deltaTime;
            // Text is rewritten from the front entry every frame while the queue runs.
            lName.text = Localization.Get(itemInfoList[0].awardName);
            lContent.text = Localization.Get(itemInfoList[0].content);
            if (startTime <= 0)
            {
                startTime = 1.5f;
                itemInfoList.RemoveAt(0);
                if (itemInfoList.Count <= 0)
                {
                    bTime = false;
                    itemInfoList = new List<Achievement>();
                    MonoSingleton<AchievementTool>.Instance.isLoadTip = false;
                    Destroy(this.gameObject);
                }
                else
                {
                    ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Achievement);
                    icon.spriteName = itemInfoList[0].awardIcon;
                }
            }
        }
    }

    public void Show(List<Achievement> _itemInfoList)
    {
        // Keeps a reference to the caller's list, so the RemoveAt calls in Update empty that same
        // list. At least one entry is needed, because index 0 is read next.
        itemInfoList = _itemInfoList;
        bTime = true;
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Achievement);
        icon.spriteName = itemInfoList[0].awardIcon;

    }



    private void LoadIconTextrue(string iconName)
    {
        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        int IconGroupId = 5557;
        // The texture is loaded into group 5557 and assigned when the load callback runs;
        // OnDestroy unloads that group.
        tmgr.LoadUncompressed(iconName, IconGroupId, () =>
        {
            Texture tex = tmgr.Get2(iconName, IconGroupId);
            icon.mainTexture = tex;
        });
    }

    private void OnDestroy()
    {
        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        if (tmgr != null)
        {
            tmgr.UnLoad(5557);
        }
        _instance = null;
    }

    private void ClickToOpen(GameObject go)
    {
        if (isClick)
        {
            isClick = true;
        }
    }
}
