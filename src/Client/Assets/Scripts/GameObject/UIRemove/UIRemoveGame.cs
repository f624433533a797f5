/*
 * UI for a block-removal puzzle limited to 4 moves. AddStep counts a move down and, at zero,
 * offers a reset; ResetGame rebuilds the board through RemoveGame and restores the count. A quick
 * pass spends 10 diamonds, saves, resets and enters tip mode. In tip mode QuickPassAI reads move
 * pairs from RemoveGameData to place a hint arrow, and JudgeMatch tests a move against that pair.
 * Dragging on the board is switched off while the reset confirmation boxes are open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRemoveGame : MonoSingleton<UIRemoveGame>
{
    [SerializeField]
    private UILabel stepLabel;
    [SerializeField]
    private GameObject exitBtn;
    [SerializeField]
    private GameObject resetBtn;
    [SerializeField]
    private GameObject quickPassBtn;
    [SerializeField]
    private GameObject TipLeft;
    [SerializeField]
    private GameObject TipRight;
    [HideInInspector]
    public Action cbExit;
    /// <summary>
    /// Moves left; shown in stepLabel and restored to 4 by ResetGame.
    /// </summary>
    private int stepNum = 4;
    /// <summary>
    /// Index of the next hint entry; each QuickPassAI call consumes two entries.
    /// </summary>
    private int curTipStep;
    /// <summary>
    /// In list1 and list2, element [0] is the row and [1] is the column of the hint's start and end
    /// cells.
    /// </summary>
    private List<int> list1;
    private List<int> list2;
    [HideInInspector]
    public bool tipMode;

    void Start()
    {
        UIEventListener.Get(exitBtn).onClick = ClickExit;
        UIEventListener.Get(resetBtn).onClick = ClickReset;
        UIEventListener.Get(quickPassBtn).onClick = ClickQuickPass;
        stepLabel.text = stepNum.ToString();
        RemoveGameData.GetCurList();
    }

    /// <summary>
    /// Decrements the remaining count; at 0 or below, a box offers only a reset.
    /// </summary>
    public void AddStep()
    {
        stepNum--;
        stepLabel.text = stepNum.ToString();
        if (stepNum <= 0)
        {
            NotStep();
        }
    }

    public void ClickExit(GameObject go =null)
    {
        // Destroy takes effect at the end of the frame, so cbExit still runs.
        GameObject.Destroy(this.gameObject);
        if (cbExit != null)
        {
            cbExit();
        }
    }

    void NotStep()
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5213"), Localization.Get("k5214"), ResetGame);
    }

    public void ClickReset(GameObject go)
    {
        // Cancel re-enables dragging; accept resets the game, which also re-enables it.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5215"), Localization.Get("k5214"), Localization.Get("k5216"), ResetGame, () => MonoSingleton<RemoveGame>._instance.canDrag = true);
        MonoSingleton<RemoveGame>._instance.canDrag = false;
    }

    void ClickQuickPass(GameObject go)
    {
        // No quick pass is offered while hints are already showing.
        if (tipMode)
        {
            return;
        }
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5217"), QuickPass, null);
    }

    void ResetGame()
    {
        MonoSingleton<RemoveGame>.Instance.DestroyAllBlock();
        MonoSingleton<RemoveGame>.Instance.InitGame();
        stepNum = 4;
        stepLabel.text = stepNum.ToString();
        MonoSingleton<RemoveGame>._instance.canDrag = true;
        curTipStep = 0;
        // Tip mode survives a reset, and the hint sequence restarts from entry 0.
        if (tipMode)
        {
            QuickPassAI();
        }
    }


    void QuickPass()
    {
        // With 10 or more diamonds, deducts 10 and, in the save callback, resets and starts hints;
        // otherwise a box shown after 0.1 seconds leads to the shop.
        if (DataManager.I.currData.GetDiamond() >= 10)
        {
            DataManager.I.currData.ChangeDiamond(-10);
            Action finishCB = ()=> {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                ResetGame();
                QuickPassAI();
            };
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
            DataManager.I.TrySaveGameData(finishCB);
        }
        else
        {
            StartCoroutine(delayShow());
        }

    }

    System.Collections.IEnumerator delayShow()
    {
        yield return new WaitForSeconds(0.1f);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5218"), Localization.Get("k5219"), Localization.Get("k5216"), GoPay, null);
    }

    void GoPay()
    {
        GameUIControl.Instance.LoadUINP(GameUIType.panel_Mall, (go) =>
        {
            UISingleton<Panel_Money>.Instance.Show(true, 0f);
        });
    }
    public void QuickPassAI()
    {
        // No hint is shown once moves are used up, and tipMode is left as it was.
        if (stepNum <= 0)
        {
            return;
        }
        tipMode = true;
        list1 = RemoveGameData.GetQuick(curTipStep);
        curTipStep++;
        list2 = RemoveGameData.GetQuick(curTipStep);
        curTipStep++;
        // The arrow side follows column order. For example, list1 {2,3} and list2 {2,4} give 3 <
        // 4, so TipLeft goes to (306, 210): the start cell's column times 102 and row times 105.
        if (list1[1] < list2[1])
        {
            TipLeft.gameObject.SetActive(true);
            TipRight.gameObject.SetActive(false);
            TipLeft.transform.localPosition = new Vector3(list1[1] * 102, list1[0] * 105, 0);
        }
        else
        {
            TipLeft.gameObject.SetActive(false);
            TipRight.gameObject.SetActive(true);
            TipRight.transform.localPosition = new Vector3(list1[1] * 102, list1[0] * 105, 0);
        }
    }

    public void HideTip()
    {
        TipLeft.gameObject.SetActive(false);
        TipRight.gameObject.SetActive(false);
    }
    /// <summary>
    /// Disables dragging; the box's accept resets the game, which turns dragging back on.
    /// </summary>
    public void ResetForTip()
    {
        MonoSingleton<RemoveGame>._instance.canDrag = false;
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5220"), ResetGame);
    }

    public bool JudgeMatch(int row1, int column1, int row2, int column2)
    {
        bool topTrue = true;
        bool ismatch = false;
        bool curmatch = false;

        // Requires QuickPassAI to have filled list1 and list2. Returns true only if the start
        // matches list1 and the end matches list2 exactly, so direction matters.
        ismatch = list1[0] == row1 && list1[1] == column1 ;
        curmatch =  list2[0] == row2 && list2[1] == column2 ;
        return ismatch && (curmatch == topTrue);
    }

}
