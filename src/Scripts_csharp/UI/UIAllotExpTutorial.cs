/*
 * Runs the experience-allotting tutorial as a step sequence driven by ShowTips, with one tip
 * object per step. Each step hides every tip and shows tips[steps]. It then points the finger and
 * the shared UIFilter highlight at one button on another panel, and registers a callback there
 * that calls ShowTips with the next step. Steps 0 and 1 advance on container clicks, and steps 2
 * to 6 advance through SetTutorialEvent on Panel_Main, UIPokemonMenu or Panel_Details. Step 7
 * hands the caller's end callback to Panel_Details. PlayIt must be called to start at step 0.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>分配经验引导界面。</para>
/// </summary>
public class UIAllotExpTutorial : UISingleton<UIAllotExpTutorial>
{
    [SerializeField]
    GameObject filterPrefab;
    [SerializeField]
    GameObject container;
    [SerializeField]
    Transform finger;
    [SerializeField]
    GameObject[] tips;

    /// <summary>
    /// Action that ClickContainer runs for the current step; steps 0 and 1 replace it, so the same
    /// container click advances first to step 1, then to step 2.
    /// </summary>
    Action clickContainer;
    /// <summary>
    /// Set by PlayIt and read only at step 7, where it becomes the Panel_Details tutorial event, so
    /// the caller is notified when the final accept button is clicked.
    /// </summary>
    Action tutorialEnd;
    /// <summary>
    /// Created lazily under root from filterPrefab on the first ShowTips call and reused for every
    /// later step; HideTips skips it while it is still null.
    /// </summary>
    UIFilter filter;

    private void SetContainerEvent(Action onClick)
    {
        clickContainer = onClick;
    }

    public void PlayIt(Action callback)
    {
        tutorialEnd = callback;
        ShowTips(0);
    }

    private void ActiveContainer(bool state)
    {
        if (container.activeSelf != state)
        {
            container.SetActive(state);
        }
    }

    /// <summary>
    /// steps indexes tips directly, so it must lie within the tips array; the case labels cover 0
    /// to 7.
    /// </summary>
    private void ShowTips(int steps)
    {
        if (filter == null)
        {
            filter = NGUITools.AddChild(root, filterPrefab)
                              .GetComponent<UIFilter>();
        }


        // Resets the view first so only this step's tip is visible; the filter and finger stay
        // hidden unless the case below shows them again.
        HideTips();
        tips[steps].SetActive(true);

        switch (steps)
        {
            // show the <主界面展开> tips
            case 0:
                if (Panel_Main.Instance != null)
                {
                    Panel_Main.Instance.ShowUI(true);
                    Panel_Main.Instance.TryFolding(true);
                }
                
                clickContainer = () =>
                {
                    ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
                    ShowTips(1);
                };
                // The container must be active to receive the clicks that drive steps 0 and 1;
                // step 1 leaves it on and only swaps the action.
                ActiveContainer(true);
                break;

            // show the <部分展开> tips
            case 1:
                clickContainer = () =>
                {
                    ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
                    ShowTips(2);
                };
                break;

            // show the <设置按钮> tips
            case 2:
                // From here on the container is hidden, so clicks no longer go through
                // ClickContainer, and each step advances through a panel's tutorial event instead.
                ActiveContainer(false);
                UIWidget ui = GetMainBtn();

                filter.gameObject.SetActive(true);
                filter.UpdatePanel(ui);

                finger.gameObject.SetActive(true);
                finger.position = ui.transform.position;
                // A y scale of -1 flips the finger vertically; steps 2 to 5 use it, while steps 6
                // and 7 set Vector3.one.
                finger.localScale = new Vector3(1, -1, 1);

                // the button made us finish the step
                Panel_Main.Instance.SetTutorialEvent(delegate
                {
                    ShowTips(3);
                });
                break;

            // show the <喷火龙按钮> tips
            case 3:
                // The load mask stays up through the 0.2-second wait and is removed inside the
                // callback only after the step 4 event is registered.
                GameUIControl.Instance.ShowLoadMask(true);
                LogicHelper.WaitForSeconds(delegate
                {
                    UIWidget widget = GetPkmBtn();

                    filter.gameObject.SetActive(true);
                    filter.UpdatePanel(widget);

                    finger.gameObject.SetActive(true);
                    finger.position = widget.transform.position;
                    finger.localScale = new Vector3(1, -1, 1);

                    // the button made us finish the step
                    Panel_Main.Instance.SetTutorialEvent(delegate
                    {
                        ShowTips(4);
                    });

                    GameUIControl.Instance.ShowLoadMask(false);
                }, 0.2f);
                break;

            // show the <喷火龙[level]> tips
            case 4:
                // Reads the first button from UIPokemonMenu.Instance and registers the next step
                // on that same menu.
                UIWidget buttonHome = GetFirstPkmBtn();

                filter.gameObject.SetActive(true);
                filter.UpdatePanel(buttonHome);

                finger.gameObject.SetActive(true);
                finger.position = buttonHome.transform.position;
                finger.localScale = new Vector3(1, -1, 1);

                // the button made us finish the step
                UIPokemonMenu.Instance.SetTutorialEvent(delegate
                {
                    ShowTips(5);
                });
                break;

            // show the <分配经验按钮> tips
            case 5:
                UIWidget btn = GetAllotExpBtn();

                filter.gameObject.SetActive(true);
                filter.UpdatePanel(btn);

                finger.gameObject.SetActive(true);
                finger.position = btn.transform.position;
                finger.localScale = new Vector3(1, -1, 1);

                // The button is found through FindObjectOfType at once, but the event is
                // registered only when Panel_Details.Instance is set, so the step waits for the
                // singleton.
                LogicHelper.WaitUntil(() => Panel_Details.Instance != null,

                delegate
                {
                    Panel_Details.Instance.SetTutorialEvent(delegate
                    {
                        ShowTips(6);
                    });
                });

                break;

            // show the <满级> tips
            case 6:
                GameUIControl.Instance.ShowLoadMask(true);

                // Waits one frame before reading the max button, and keeps the load mask up until
                // the Panel_Details event for step 7 has been registered.
                LogicHelper.WaitOneFrame(delegate
                {
                    UIWidget max = GetAlotMaxExpBtn();

                    filter.gameObject.SetActive(true);
                    filter.UpdatePanel(max);

                    finger.gameObject.SetActive(true);
                    finger.position = max.transform.position;
                    finger.localScale = Vector3.one;

                    LogicHelper.WaitUntil(() => Panel_Details.Instance != null,

                    delegate
                    {
                        Panel_Details.Instance.SetTutorialEvent(delegate
                        {
                            ShowTips(7);
                        });

                        GameUIControl.Instance.ShowLoadMask(false);
                    });
                    
                });

                break;

            // show the <确认> tips
            case 7:
                GameUIControl.Instance.ShowLoadMask(true);

                LogicHelper.WaitOneFrame(delegate
                {
                    UIWidget accept = GetAcceptAllotBtn();

                    filter.gameObject.SetActive(true);
                    filter.UpdatePanel(accept);

                    finger.gameObject.SetActive(true);
                    finger.position = accept.transform.position;
                    finger.localScale = Vector3.one;

                    LogicHelper.WaitUntil(() => Panel_Details.Instance != null,

                    delegate
                    {
                        // The last step registers the caller's callback itself instead of another
                        // ShowTips call, so clicking accept ends the sequence.
                        Panel_Details.Instance.SetTutorialEvent(tutorialEnd);
                        GameUIControl.Instance.ShowLoadMask(false);
                    });

                });
                break;

            default:
                Debug.LogWarning("233");
                break;
        }
    }

    private void HideTips()
    {
        for (int i = 0, count = tips.Length; i < count; i++)
        {
            tips[i].SetActive(false);
        }

        if (filter != null)
        {
            filter.gameObject.SetActive(false);
        }
        finger.gameObject.SetActive(false);
    }

    private UIWidget GetMainBtn()
    {
        return Panel_Main.Instance.btnShow.GetComponent<UIWidget>();
    }

    private UIWidget GetPkmBtn()
    {
        return Panel_Main.Instance.horList[1].GetComponent<UIWidget>();
    }

    private UIWidget GetFirstPkmBtn()
    {
        return UIPokemonMenu.Instance.GetFirstPkmBtn();
    }

    private UIWidget GetAllotExpBtn()
    {
        // FindObjectOfType looks up an active Panel_Details on every call rather than caching it;
        // the two getters below do the same.
        return UnityEngine.Object
                          .FindObjectOfType<Panel_Details>()
                          .GetAllotExpBtn();
    }

    private UIWidget GetAlotMaxExpBtn()
    {
        return UnityEngine.Object
                          .FindObjectOfType<Panel_Details>()
                          .GetAllotMaxExpBtn();
    }

    private UIWidget GetAcceptAllotBtn()
    {
        return UnityEngine.Object.FindObjectOfType<Panel_Details>()
                                 .GetAcceptAllotExpBtn();
    }

    void Awake()
    {
        UIEventListener.Get(container).onClick = ClickContainer;
    }

    void ClickContainer(GameObject go)
    {
        if (clickContainer != null)
        {
            clickContainer();
        }
    }

    void OnDestroy()
    {
        root = null;
        _instance = null;
        filter = null;
        clickContainer = null;
        tutorialEnd = null;
    }
}
