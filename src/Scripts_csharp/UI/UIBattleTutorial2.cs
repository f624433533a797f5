/*
 * Runs a four-step battle tutorial overlay. ShowTips(step) first hides everything, then picks a
 * target widget and tip object for step 0 to 3, moves the finger pointer onto that widget and asks
 * the filter overlay to frame it. The filter is created once under root on first use and reused
 * after that. Clicks on the container go to the callback stored by SetContainerEvent. SetHPBar
 * must supply the HP bar before step 1 can show.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>额外支持血条和捕捉按钮。</para>
/// </summary>
public class UIBattleTutorial2 : UISingleton<UIBattleTutorial2>
{
    [SerializeField]
    GameObject filterPrefab;
    [SerializeField]
    GameObject container;
    [SerializeField]
    Transform   finger;
    [SerializeField]
    GameObject  tips1;
    [SerializeField]
    GameObject  tips2;
    [SerializeField]
    GameObject  tips3;
    [SerializeField]
    GameObject  tips4;

    Action      clickContainer;
    UIFilter    filter;
    UIWidget    hpBar;

    public void SetContainerEvent(Action onClick)
    {
        clickContainer = onClick;
    }

    /// <summary>
    /// Inverted flag: passing true deactivates the container, and passing false shows it so its
    /// clicks reach the stored callback.
    /// </summary>
    public void EnableInput(bool state)
    {
        container.SetActive(!state);
    }

    public void SetHPBar(UIWidget ui)
    {
        hpBar = ui;
    }

    /// <summary>
    /// 显示提示。
    /// <para>传入比预规定范围大的参数能避免错误。</para>
    /// </summary>
    /// <param name="steps">引导步骤</param>
    public void ShowTips(int steps)
    {
        if (filter == null)
        {
            filter = NGUITools.AddChild(root, filterPrefab)
                              .GetComponent<UIFilter>();
        }

        // Hiding first means a tip or finger from an earlier step never stays visible, even when
        // the new step shows nothing.
        HideTips();

        UIWidget       ui = null;
        GameObject tips = null;

        // The lambda reads ui and tips only after the switch has assigned them, and it is invoked
        // only when ui is non-null.
        Action filtered = () =>
        {
            tips.SetActive(true);
            finger.gameObject.SetActive(true);
            finger.position = ui.transform.position;
            // Step 1 (the HP bar) mirrors the finger vertically with a y scale of -1; every other
            // step uses the normal scale.
            finger.localScale = (steps == 1) ? new Vector3(1, -1, 1) : Vector3.one;
            filter.UpdatePanel(ui);
        };

        switch (steps)
        {
            case 0:
                ui = GetFirstSkillBtn();
                tips = tips1;
                break;

            case 1:
                ui = GetHpBar();
                tips = tips2;
                break;

            case 2:
                ui = GetCaptureBtn();
                tips = tips3;
                break;

            case 3:
                ui = GetPokemonBallBtn();
                tips = tips4;
                break;

            default:
                break;
        }

        // 4 steps to step each tips
        if (steps >= 0 && steps < 4 && ui != null)
        {
            // A step outside 0 to 3, or a null target such as an empty skill list or an unset HP
            // bar, leaves everything hidden.
            filter.gameObject.SetActive(true);
            filtered();
        }
    }

    public void HideTips()
    {
        tips1.SetActive(false);
        tips2.SetActive(false);
        tips3.SetActive(false);
        tips4.SetActive(false);
        if (filter != null)
        {
            filter.gameObject.SetActive(false);
        }
        finger.gameObject.SetActive(false);
    }

    private UIWidget GetFirstSkillBtn()
    {
        Panel_Fighting p = Panel_Fighting.Instance;

        // Returns null when the panel or skill list is missing or empty, so step 0 then shows
        // nothing.
        if (p != null && p.skillList != null && p.skillList.Count > 0)
        {
            ElvesSkillNode n = p.skillList[0];
            if (n != null)
            {
                return n.GetComponent<UIWidget>();
            }
        }
        return null;
    }

    private UIWidget GetHpBar()
    {
        return hpBar;
    }

    private UIWidget GetCaptureBtn()
    {
        return Panel_Fighting.Instance.selNodes[0].transform.Find("NoChoice")
                                                    .GetComponent<UIWidget>();
    }

    private UIWidget GetPokemonBallBtn()
    {
        return Panel_Fighting.Instance.catchList[0].GetComponent<UIWidget>();
    }

    void Awake()
    {
        // Container clicks forward to the stored callback only when one has been set.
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
        // Clears root, the singleton instance and the cached filter, callback and HP bar
        // references.
        root = null;
        _instance = null;
        filter = null;
        clickContainer = null;
        hpBar = null;
    }
}
