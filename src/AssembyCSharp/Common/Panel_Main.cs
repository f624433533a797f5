/*
 * Drives a foldable main menu: one toggle button fans a vertical row and a horizontal row of
 * buttons out from its own position and gathers them back, using staggered position and alpha
 * tweens. Start records each button's laid-out local position, stacks the buttons invisibly on the
 * toggle, and wires every click handler; the row handlers act only while the menu is open.
 * HandleShowBtn flips the shared bShow flag and starts the tweens, and bPlaying blocks further
 * toggles until PlayFinish runs. The activities and diamond buttons are shown only while the menu
 * is folded. A static Instance lets other code fold, query or drive the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class Panel_Main : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and after
    /// the panel is destroyed.
    /// </summary>
    static Panel_Main instance = null;

    public static Panel_Main Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    public GameObject btnShow;
    public UISprite showIcon;
    public List<GameObject> verList;
    public List<GameObject> horList;
    public GameObject panelBG;
    [SerializeField]
    private GameObject achiMark;
    [SerializeField]
    private GameObject btnActivities;
    [SerializeField]
    private GameObject btnDiamond;

    /// <summary>
    /// Expanded local positions captured in Start, matched by index to verList (vposs) and horList
    /// (hposs); opening tweens move the buttons back to these.
    /// </summary>
    List<Vector3> vposs;
    List<Vector3> hposs;

    /// <summary>
    /// True while the menu is open; it starts false, so Start leaves the menu folded. Every
    /// row-button handler returns early while it is false, so taps on folded buttons do nothing.
    /// </summary>
    bool bShow;
    /// <summary>
    /// Duration added per button, so the n-th button of a row tweens for n times this long.
    /// </summary>
    private float stepTime = 0.1f;
    /// <summary>
    /// Set when a fold or unfold starts and cleared in PlayFinish; HandleShowBtn ignores clicks
    /// while it is set.
    /// </summary>
    bool bPlaying;
    AudioManager audioMgr;
    public bool IsFolding()
    {
        // panelBG is switched together with bShow at the start of each toggle, so this reports the
        // target state even while the tweens are still running.
        return !panelBG.activeSelf;
    }

    public bool IsHide()
    {
        return !gameObject.activeSelf;
    }

    public void TryFolding(bool folding)
    {
        // Toggles only when the state differs; the toggle goes through the button's click, so it
        // is dropped while an animation plays.
        if (IsFolding() != folding)
        {
            OnClickBtnShow();
        }
    }

    void Awake()
    {
        instance = this;
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        // Kept hidden until Start wires them and turns them back on.
        btnActivities.SetActive(false);
        btnDiamond.SetActive(false);
    }

    private void OnDestroy()
    {
        instance = null;
        // Drops any pending tutorial callback along with the static reference.
        tutorialEvent = null;
    }

    public void OnClickBtnShow()
    {
        // Sends OnClick to the toggle button so that its UIEventListener runs HandleShowBtn,
        // exactly as a real tap would; DontRequireReceiver avoids an error if nothing handles the
        // message.
        btnShow.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    public void OnClickBtnSaveOrLoad()
    {
        // Runs the save/load entry's handler, which does nothing unless the menu is open;
        // OnClickBtnMall below works the same way for the mall entry.
        verList[3].SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    public void OnClickBtnMall()
    {
        verList[0].SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    void Start()
    {
        // Each mask overlay is removed once its feature is unlocked; while locked, the mask stays
        // and the handler below shows a message instead of opening the panel.
        if (DataManager.I.currData.isCanClickTiaoheBtn)
        {
            verList[6].transform.Find("mask").gameObject.SetActive(false);
        }
        if (!DataManager.I.currData.isTheFirstEnterFuben)
        {
            verList[7].transform.Find("mask").gameObject.SetActive(false);
        }
        {
            // Character sprite chosen by player type; MakePixelPerfect resizes the widget to the
            // new sprite.
            UISprite sp = horList[0].transform.Find("Sprite").GetComponent<UISprite>();
            if (sp != null)
            {
                if (DataManager.I.currData.mType == PlayerType.Boy)
                {
                    sp.spriteName = "Character";
                }
                else
                {
                    sp.spriteName = "Character2";
                }
                sp.MakePixelPerfect();
            }
        }
        // One-time compensation: when GiftID contains 1001, grant 50000 gold and 100000 exp2 with
        // award popups, then set Compensation so later starts skip this block. The flag is read
        // only before the loop, so each 1001 entry in the list grants the reward.
        if(!DataManager.I.currData.Compensation)
        {
            GameData mDate = DataManager.I.currData;
            if (mDate.GiftID.Count>0)
            {                
                for(int i=0;i< mDate.GiftID.Count;i++)
                {
                    if(mDate.GiftID[i]==1001)
                    {
                        mDate.ChangeGold(50000);
                        Panel_GetAwards.Instance.Show(50000, "icon_Gift_jinbi01", Localization.Get("k80001"), null);
                        mDate.exp2 += 100000;
                        Panel_GetAwards.Instance.Show(100000, "icon_Gift_jingyan03", Localization.Get("k80002"), null);
                        mDate.Compensation = true;
                        Debug.Log("补偿");
                    }
                }                
            }           
        }
        // bShow is still false here, so the menu always starts folded.
        panelBG.SetActive(bShow);
        //用于保存起始的点
        vposs = new List<Vector3>();
        foreach (GameObject go in verList)
        {
            vposs.Add(go.transform.localPosition);
            // Buttons start stacked on the toggle button and invisible; the tweens in
            // HandleShowBtn move them out to the saved positions.
            go.transform.position = btnShow.transform.position;
            go.GetComponent<UISprite>().alpha = 0;
        }
        hposs = new List<Vector3>();
        foreach (GameObject go in horList)
        {
            hposs.Add(go.transform.localPosition);
            go.transform.position = btnShow.transform.position;
            go.GetComponent<UISprite>().alpha = 0;
        }
        {
            UIEventListener.Get(btnShow).onClick = HandleShowBtn;
            UIEventListener.Get(verList[0]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                {
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true,0);
                    }
                });
            };
        }
        {
            UIEventListener.Get(verList[1]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUINP(GameUIType.pnl_help, (gxxx) =>
                {
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0);
                    }
                });
            };
        }
        {
            UIEventListener.Get(verList[2]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Achievement, (go2) =>
                {
                });
            };
        }
        {
            UIEventListener.Get(verList[3]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_SaveOrLoad, (gu) =>
                {
                    gu.GetComponent<Panel_SaveOrLoad>().UpdatePanel();
                    // After a save is loaded, HandleLoadedSav clears the current area's objects
                    // and NPCs.
                    gu.GetComponent<Panel_SaveOrLoad>().loadOk = HandleLoadedSav;
                });
            };
        }
        {
            UIEventListener.Get(verList[4]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_lottery, (gu) =>
                {
                    gu.GetComponent<Panel_lottery>().Show();
                });
            };
        }

        {
            UIEventListener.Get(verList[5]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    // Opens the same mall panel as verList[0], but switched to the skill book
                    // group.
                    Panel_Mall.Instance.Show(Mall.GroupType.SkillBook, true);
                });
            };
        }
        {
            UIEventListener.Get(verList[6]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                // Locked until isCanClickTiaoheBtn is set. When unlocked, OpenBPrec is set before
                // the backpack loads, whereas horList[2] clears it after the backpack has loaded.
                if (!DataManager.I.currData.isCanClickTiaoheBtn)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1816"), null);
                }
                else
                {
                    Panel_Backpack.OpenBPrec = true;
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_Backpack, (gg) =>
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    });
                }
            };
        }
        {
            UIEventListener.Get(verList[7]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                if (DataManager.I.currData.isTheFirstEnterFuben)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1840"), Localization.Get("k8008"), null);
                }
                else
                {
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_CopyBoss, (gg) =>
                    {
                        GameUIControl.Instance.NotAllowControl();
                        UISingleton<Panel_Money>.Instance.Show(true, 0f);
                        DataManager.I.currData.isEnterInBtn = true;
                        // Both arguments are the first entry of kaiqiSuoyinList plus one, so an
                        // entry of 2 gives UpdatePanel(3, 3); the list must hold at least one
                        // entry.
                        Panel_CopyBoss.Instance.UpdatePanel(DataManager.I.currData.kaiqiSuoyinList[0] + 1, DataManager.I.currData.kaiqiSuoyinList[0] + 1);

                    });
                }
            };
        }
        {
            UIEventListener.Get(horList[0]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                Panel_Mall.openbg = false;
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_PersonalInformation, (gu) =>
                {
                    gu.GetComponent<Panel_PersonalInformation>().GetData();
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0);
                    }
                });
            };
        }
        {
            UIEventListener.Get(horList[1]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_elves, (gu) =>
                {
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    }
                    UISingleton<UIPokemonMenu>.Instance.OpenMenu();
                    // The tutorial callback runs only once, on whichever comes first (this panel
                    // opening or the toggle button), and is then cleared.
                    if (tutorialEvent != null)
                    {
                        tutorialEvent();
                        tutorialEvent = null;
                    }
                });
            };
        }
        {
            UIEventListener.Get(horList[2]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Backpack, (gu) =>
                {
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0);

                    }
                    // Runs after the backpack has loaded, the reverse of the verList[6] path,
                    // which sets the flag before loading.
                    Panel_Backpack.OpenBPrec = false;
                });
            };
        }
        {
            UIEventListener.Get(horList[3]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_mission, (gu) =>
                {
                    if (UISingleton<Panel_Money>.Instance != null)
                    {
                        UISingleton<Panel_Money>.Instance.Show(true, 0);
                    }
                    UISingleton<UIMissionMenu>.Instance.UpdatePanel();
                });
            };
        }
        {
            UIEventListener.Get(horList[4]).onClick = (go) =>
            {
                if (!bShow) return;
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Map, (gu) =>
                {

                });
            };
        }
        if (btnActivities != null)
        {
            btnActivities.SetActive(true);
            // Sprite3 shows while fewer than three gift IDs are recorded: two entries show it,
            // three hide it.
            if (DataManager.I.currData.GiftID.Count < 3)
            {
                btnActivities.transform.Find("Sprite3").gameObject.SetActive(true);
            }
            else
            {
                btnActivities.transform.Find("Sprite3").gameObject.SetActive(false);
            }
            UIEventListener.Get(btnActivities).onClick = (go) =>
            {
                audioMgr.ClickPlay(SoundType.Click);
                // The activities panel gets a close callback that deletes pnl_activities through
                // GameUIControl.
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_activities, obj => obj.GetComponent<UIActivities>().Open(() => GameUIControl.Instance.DeletePanel(GameUIType.pnl_activities)));
            };
        }
        if (btnDiamond != null)
        {
            btnDiamond.SetActive(true);
            UIEventListener.Get(btnDiamond).onClick = (go) =>
            {
                audioMgr.ClickPlay(SoundType.Click);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    Panel_Mall.Instance.Show(Mall.GroupType.DiamondRecharge, true);
                });
            };
        }
    }
    /// <summary>
    /// The mark starts hidden and turns on at the first of the four category lists for which
    /// CheckAchievementState returns true; the lists after it are not checked.
    /// </summary>
    public void SetAchiMarkState()
    {
        Func<List<List<Achievement>>, bool> checkState = MonoSingleton<AchievementTool>.Instance.CheckAchievementState;
        AchievementMan am = AchievementMan.Instance;
        List<List<List<Achievement>>> data = new List<List<List<Achievement>>>
        {
            am.pmList,
            am.eventList,
            am.fightList,
            am.missionList
        };
        achiMark.gameObject.SetActive(false);
        for(int i = 0; i < data.Count; i++)
        {
            if (checkState(data[i]))
            {
                achiMark.gameObject.SetActive(true);
                break;
            }
        }
    }
    void HandleShowBtn(GameObject go)
    {
        // A toggle while tweens are running is ignored, which also makes TryFolding and
        // OnClickBtnShow do nothing at that time.
        if (bPlaying) return;
        if (tutorialEvent != null)
        {
            tutorialEvent();
            tutorialEvent = null;
        }
        bShow = !bShow;
        panelBG.SetActive(bShow);
        // Panel_Control's UI is shown while the menu is folded and hidden while it is open.
        Panel_Control.Instance.ShowUI(!bShow);
        float tempStepTime;
        int count;
        GameObject tempGo;
        Vector3 vpos = btnShow.transform.localPosition;
        if (bShow)
        {
            if (btnActivities != null)
            {
                btnActivities.SetActive(false);
            }
            if (btnDiamond != null)
            {
                btnDiamond.SetActive(false);
            }
            // The achievement mark is refreshed each time the menu opens.
            SetAchiMarkState();
            //横向的部分
            tempStepTime = stepTime;
            // All tweens start now, but each duration grows by stepTime, so the buttons arrive one
            // after another: with stepTime 0.1 and five horizontal buttons, they take 0.1, 0.2,
            // 0.3, 0.4 and 0.5 s. The last and longest tween carries PlayFinish. horList must hold
            // at least one entry.
            count = horList.Count - 1;
            for (int i = 0; i < count; i++)
            {
                tempGo = horList[i];
                TweenPosition.Begin(tempGo, tempStepTime, hposs[i]);
                TweenAlpha.Begin(tempGo, tempStepTime, 1);
                tempStepTime += stepTime;
            }
            tempGo = horList[count];
            TweenPosition.Begin(tempGo, tempStepTime, hposs[count]).SetOnFinished(PlayFinish);
            TweenAlpha.Begin(tempGo, tempStepTime, 1);
            bPlaying = true;
            //纵向的部分
            tempStepTime = stepTime;
            // The vertical row is timed the same way but has no finish callback; with more
            // vertical than horizontal buttons, its last tweens end after PlayFinish has already
            // cleared bPlaying.
            count = verList.Count;
            for (int i = 0; i < count; i++)
            {
                tempGo = verList[i];
                TweenPosition.Begin(tempGo, tempStepTime, vposs[i]);
                TweenAlpha.Begin(tempGo, tempStepTime, 1);
                tempStepTime += stepTime;
            }
            showIcon.spriteName = "Minus";
            showIcon.MakePixelPerfect();
        }
        else
        {
            //横向的部分
            tempStepTime = stepTime;
            count = horList.Count - 1;
            for (int i = 0; i < count; i++)
            {
                tempGo = horList[i];
                // Folding tweens every button back to the toggle button's local position and fades
                // it out, with the same order and timing as opening.
                TweenPosition.Begin(tempGo, tempStepTime, vpos);
                TweenAlpha.Begin(tempGo, tempStepTime, 0);
                tempStepTime += stepTime;
            }
            tempGo = horList[count];
            TweenPosition.Begin(tempGo, tempStepTime, vpos).SetOnFinished(PlayFinish);
            TweenAlpha.Begin(tempGo, tempStepTime, 0);
            bPlaying = true;
            //纵向的部分
            tempStepTime = stepTime;
            count = verList.Count;
            for (int i = 0; i < count; i++)
            {
                tempGo = verList[i];
                TweenPosition.Begin(tempGo, tempStepTime, vpos);
                TweenAlpha.Begin(tempGo, tempStepTime, 0);
                tempStepTime += stepTime;
            }
            showIcon.spriteName = "Plus";
            showIcon.MakePixelPerfect();
        }
    }

    void PlayFinish()
    {
        // The activities and diamond buttons reappear only when the finished animation was a fold.
        if (btnActivities != null)
        {
            if (!bShow)
            {
                btnActivities.SetActive(true);
            }
        }
        if (btnDiamond != null)
        {
            if (!bShow)
            {
                btnDiamond.SetActive(true);
            }
        }
        bPlaying = false;
    }

    //折叠
    public void HideMenuQuick(bool bShowCtrl)
    {
        // Folds at once, with no tweens and no PlayFinish: positions and alpha are snapped, while
        // bPlaying and the activities and diamond buttons are left as they are.
        bShow = false;
        panelBG.SetActive(bShow);
        if (bShowCtrl)
        {
            Panel_Control.Instance.ShowUI(!bShow);
        }
        Vector3 vpos = btnShow.transform.localPosition;
        foreach (GameObject go in horList)
        {
            go.transform.localPosition = vpos;
            go.GetComponent<UISprite>().alpha = 0;
        }
        foreach (GameObject go in verList)
        {
            go.transform.localPosition = vpos;
            go.GetComponent<UISprite>().alpha = 0;
        }
        showIcon.spriteName = "Plus";
        showIcon.MakePixelPerfect();
    }

    void HandleLoadedSav()
    {
        MapManager.Instance.DestroyAreaMutObj();
        RoleManager.Instance.DestroyCurrAreaNPC();
    }

    /// <summary>
    /// Set through SetTutorialEvent and used up by the toggle button or the horList[1] handler,
    /// whichever runs first.
    /// </summary>
    private Action tutorialEvent;

    public void SetTutorialEvent(Action callback)
    {
        tutorialEvent = callback;
    }

    public bool PlayingFoldingAnim()
    {
        // Lets callers avoid toggling while a fold or unfold is under way, since HandleShowBtn
        // would drop the toggle.
        return bPlaying;
    }

    public void ShowUI(bool bShow)
    {
        // The parameter hides the field of the same name: it controls the whole panel's
        // visibility, while the activities and diamond buttons follow the field and show only when
        // the menu is folded.
        gameObject.SetActive(bShow);
        if (btnActivities != null)
        {
            btnActivities.SetActive(!this.bShow);
        }
        if (btnDiamond != null)
        {
            btnDiamond.SetActive(!this.bShow);
        }
    }
}
