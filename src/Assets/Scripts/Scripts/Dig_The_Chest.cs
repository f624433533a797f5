/*
 * Runs a pay-per-dig treasure hunt on a 6 by 11 grid of clickable blocks that hides three chests.
 * InitData places the chests with RandomChestThreePos and fills DigChestData with 0 for a chest
 * cell, or else with the distance to the nearest chest, which a miss shows as a coloured number.
 * Each dig costs 20 gold and sets CanDig false, which locks further digs, the return button and
 * the shop until an effect callback reopens them. A found chest runs SetTheChestPos, PlayEffect,
 * the count update, RewardTicket and CheckResult in that order, and the third find rebuilds the
 * board.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DigTheChest : UISingleton<DigTheChest>
{
    private AudioManager audioMgr;

    [SerializeField]
    private List<GameObject> block;
    [SerializeField]
    private UILabel digChestCountlab;
    [SerializeField]
    private GameObject returnbtn;
    [SerializeField]
    private TreasureChestEF treasureChestEFPre;
    /// <summary>
    /// Chest sprites placed over dug chests, picked by the number of chests already found, so at
    /// least three entries are needed.
    /// </summary>
    [SerializeField]
    private GameObject[] TheChest;
    [SerializeField]
    private GameCenterParticleEF DigTheChestEF;
    [SerializeField]
    private GameCenterParticleEF NotDigTheChestEF;
    const int RowLen = 6;
    const int ColumnLen = 11;
    /// <summary>
    /// Cumulative percent thresholds read by RandomGameVolume.
    /// </summary>
    const int P1 = 60;
    const int P2 = 85;
    const int P3 = 95;
    /// <summary>
    /// digchestcount and DigChestData are static, so every instance shares them and they keep their
    /// values after Release until InitData rewrites them.
    /// </summary>
    static int digchestcount = 0;
    static int[,] DigChestData = new int[RowLen, ColumnLen];
    /// <summary>
    /// False while a dig's effect is running; BlockClick and ReturnBtnClick ignore input until a
    /// callback sets it back to true.
    /// </summary>
    bool CanDig = true;
    /// <summary>
    /// Grid indexes dug since the last board reset; DigedChest reads it to refuse repeat digs and
    /// ResetClickData restores those cells.
    /// </summary>
    List<int> logClickIndex = new List<int>();
    /// <summary>
    /// RowData[k] and ColumnData[k] together give the cell of chest k, for k from 0 to 2.
    /// </summary>
    List<int> RowData = new List<int>();
    List<int> ColumnData = new List<int>();
    void Start()
    {

        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        CanDig = true;

        // Every block gets the same handler, which finds the cell from the block's position in the
        // list.
        for (int i = 0, length = block.Count; i < length; i++)
        {
            UIEventListener.Get(block[i]).onClick = BlockClick;
        }
        UIEventListener.Get(returnbtn).onClick = ReturnBtnClick;
        InitData();
    }

    void BlockClick(GameObject go)
    {
        int index = block.IndexOf(go);
        if (!CanDig || DigedChest(index))
        {
            //非可挖狀態或挖過
            return;
        }
        audioMgr.PlaySound(SoundType.Click);
        // The 20 gold is taken before the cell is resolved, so a miss still costs it. Without
        // enough gold nothing is dug, and confirming the box opens the money panel, loads the mall
        // and deletes this panel once the mall is loaded.
        if (DataManager.I.currData.GetGold() >= 20)
        {
            DataManager.I.currData.ChangeGold(-20);
            CanDig = false;
            Panel_Money.Instance.SetCanGoToShop(false);
            JudgeAndAssign(go);
        }
        else
        {
            CanDig = true;
            Panel_Money.Instance.SetCanGoToShop(true);
            UIConfirmationBox.Instance.Show
            (
                 Localization.Get("k8184"),
                 Localization.Get("k8062"),
                 Localization.Get("k8007"),
                 () =>
                 {
                     Panel_Money.Instance.Show(true);
                     GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                     {
                         GameUIControl.Instance.DeletePanel(gameObject);
                         Panel_Mall.Instance.Show(Mall.GroupType.GiftPackage);
                     });
                     GameUIControl.Instance.AllowControl();
                 }
             );
        }
    }

    void ReturnBtnClick(GameObject go)
    {
        audioMgr.PlaySound(SoundType.Click);
        // Leaving is refused while CanDig is false, that is, while a dig's effect is still
        // running.
        if (!CanDig)
            return;
        Panel_Money.Instance.Show(false);
        Release();
        GameUIControl.Instance.AllowControl();
    }

    /// <summary>
    /// 取得點擊座標的列數
    /// </summary>
    int GetRowNum(int index)
    {
        // Integer division by the row width 11: index 25 gives row 2.
        int RowNum = index / ColumnLen;
        return RowNum;
    }

    /// <summary>
    /// 取得點擊座標的行數
    /// </summary>
    int GetColumnNum(int index)
    {
        // The remainder of that division: index 25 gives 25 - 2 * 11 = column 3.
        int ColumnNum = index - GetRowNum(index) * ColumnLen;
        return ColumnNum;
    }


    void ResetClickData()
    {
        for (int i = 0, length = logClickIndex.Count; i < length; i++)
        {
            // Puts the surface sprite back on each dug cell and clears its number, so the new
            // board shows no digs.
            block[logClickIndex[i]].GetComponent<UISprite>().spriteName = "DSurface";
            block[logClickIndex[i]].GetComponentInChildren<UILabel>().text = null;
        }

        logClickIndex.Clear();
    }
    /// <summary>
    /// 判斷並還原
    /// </summary>
    void JudgeAndAssign(GameObject go)
    {
        int index = block.IndexOf(go);
        // The index is logged before the cell is resolved, so it cannot be dug again whether it
        // held a chest or not.
        logClickIndex.Add(index);
        int row = GetRowNum(index);
        int column = GetColumnNum(index);
        int data = DigChestData[row, column];
        if (data == 0)
        {
            audioMgr.PlaySound(SoundType.GameRewarded);
            go.GetComponent<UISprite>().spriteName = "4x4A";
            // The count only goes up in the effect's callback, so SetTheChestPos and PlayEffect
            // both pick TheChest[digchestcount] for the same chest, which is not yet counted.
            SetTheChestPos(go, () =>
            {
                digchestcount += 1;
                digChestCountlab.text = string.Format(":{0}/3", digchestcount.ToString());
                StartCoroutine(RewardTicket(CheckResult));
            });

        }
        else
        {
            // On a miss CanDig comes back only when the miss effect ends, but the number is
            // written at once.
            NotDigTheChestEF.Play(go.transform.localPosition, () =>
            {
                CanDig = true;
                Panel_Money.Instance.SetCanGoToShop(true);
            });
            // A distance of 1 shows in red, 2 in yellow and 3 or more in green.
            if (data == 1)
            {
                UILabel label = go.GetComponentInChildren<UILabel>();
                label.color = UnityEngine.Color.red;
                label.text = data.ToString();
            }
            else if (data == 2)
            {
                UILabel label = go.GetComponentInChildren<UILabel>();
                label.color = UnityEngine.Color.yellow;
                label.text = data.ToString();
            }
            else if (data > 2)
            {
                UILabel label = go.GetComponentInChildren<UILabel>();
                label.color = UnityEngine.Color.green;
                label.text = data.ToString();
            }
        }
    }

    void CheckResult()
    {
        // CanDig is reopened right away after every chest. On the third chest FinishEffect waits
        // one frame, then builds a new board and clears the dug cells.
        if (digchestcount == 3)
        {
            StartCoroutine(FinishEffect(() =>
            {
                InitData();
                ResetClickData();
                CanDig = true;
                Panel_Money.Instance.SetCanGoToShop(true);
            }));
        }
        CanDig = true;
        Panel_Money.Instance.SetCanGoToShop(true);
       
       
    }

    void InitData()
    {
        RowData.Clear();
        ColumnData.Clear();
        digchestcount = 0;
        digChestCountlab.text = string.Format("{0}/3", digchestcount.ToString());
        // RowData and ColumnData were just cleared, so the three new positions land at indexes 0
        // to 2, which the loop below reads.
        RandomChestThreePos();
        for (int i = 0; i < RowLen; i++)
        {
            for (int j = 0; j < ColumnLen; j++)
            {
                // The three chest cells get 0. Every other cell gets its distance to the nearest
                // chest, which is at least 1 because the cell differs from each chest cell.
                if (i == RowData[0] && j == ColumnData[0])
                {
                    DigChestData[i, j] = 0;
                    continue;

                }
                else if (i == RowData[1] && j == ColumnData[1])
                {
                    DigChestData[i, j] = 0;
                    continue;
                }
                else if (i == RowData[2] && j == ColumnData[2])
                {
                    DigChestData[i, j] = 0;
                    continue;
                }
                DigChestData[i, j] = CalDistance(i, j);
            }
        }

        // All chest sprites are hidden and reset to the closed sprite at sorting order 1 for the
        // new round.
        for (int i = 0, length = TheChest.Length; i < length; i++)
        {
            TheChest[i].SetActive(false);
            TheChest[i].GetComponent<tk2dSprite>().SetSprite("Collect");
            TheChest[i].GetComponent<tk2dSprite>().SortingOrder = 1;
        }
    }

    int RandomGameVolume()
    {
        int value = 0;
        // Random.Range with int bounds excludes the maximum, so id runs from 1 to 100. That gives
        // 5 tickets for 1-60 (60%), 10 for 61-85 (25%), 15 for 86-95 (10%) and 20 for 96-100 (5%).
        int id = UnityEngine.Random.Range(1, 101);
        if (id <= P1)
        {
            value = 5;
        }
        else if (id > P1 && id <= P2)
        {
            value = 10;
        }
        else if (id > P2 && id <= P3)
        {
            value = 15;
        }
        else if (id > P3)
        {
            value = 20;
        }

        return value;
    }

    /// <summary>
    /// The smallest of the distances to the three chests.
    /// </summary>
    int CalDistance(int x, int y)
    {
        int d1 = 0;
        int d2 = 0;
        int d3 = 0;
        d1 = JudgeDistance(x, y, RowData[0], ColumnData[0]);
        d2 = JudgeDistance(x, y, RowData[1], ColumnData[1]);
        d3 = JudgeDistance(x, y, RowData[2], ColumnData[2]);
        if (d1 > d2)
        {
            d1 = d2;
        }
        if (d1 > d3)
        {
            d1 = d3;
        }
        return d1;
    }

    /// <summary>
    /// Each branch returns the larger of the row and column differences. The same row or column
    /// leaves only the other difference, a diagonal has equal differences, and otherwise the larger
    /// one is taken. Example: (0,0) to (2,5) gives 5.
    /// </summary>
    int JudgeDistance(int x, int y, int _x, int _y)
    {
        int value = 0;
        //如果x相等求y之間的距離
        if (x == _x)
        {
            return value = Math.Abs(y - _y);
        }
        //如果y相等求x之間的距離
        if (y == _y)
        {
            return value = Math.Abs(x - _x);
        }
        //如果是斜對角線的距離
        if (Math.Abs(x - _x) == Math.Abs(y - _y))
        {
            return value = Math.Abs(x - _x);
        }
        //如果都不是就是求軸長度差距
        if (Math.Abs(x - _x) != Math.Abs(y - _y))
        {
            int b = Math.Abs(x - _x) > Math.Abs(y - _y) ? Math.Abs(x - _x) : Math.Abs(y - _y);
            value = b;
            return b;
        }

        return value;

    }

    /// <summary>
    /// A partial Fisher-Yates draw: the picked slot is overwritten by the last live entry and the
    /// live count c shrinks, so the three cells always differ. Example: picking slot 4 of 66 copies
    /// entry 65 into slot 4 and leaves 65 candidates.
    /// </summary>
    void RandomChestThreePos()
    {
        List<int> temp = new List<int>();

        for (int j = 0; j < RowLen * ColumnLen; j++)
        {
            temp.Add(j);
        }

        int rowPos = 0;
        int columnPos = 0;


        int c = temp.Count;
        int tempIndex = 0;
        for (int i = 0; i < 3; i++)
        {
            tempIndex = UnityEngine.Random.Range(0, c);
            rowPos = temp[tempIndex] / ColumnLen;
            columnPos = temp[tempIndex] - rowPos * ColumnLen;
            RowData.Add(rowPos);
            ColumnData.Add(columnPos);
            temp[tempIndex] = temp[c - 1];
            c--;
        }

    }

    bool DigedChest(int index)
    {
        for (int i = 0, length = logClickIndex.Count; i < length; i++)
        {
            if (logClickIndex[i] == index)
            {
                return true;
            }
        }
        return false;
    }

    void SetTheChestPos(GameObject go, Action f1)
    {
        TheChest[digchestcount].SetActive(true);
        Vector3 pos = go.transform.localPosition;
        TheChest[digchestcount].transform.localPosition = pos;
        StartCoroutine(PlayEffect(pos, f1));
    }

    /// <summary>
    /// Lowers the found chests to sorting order 0 while the reward box is shown and raises them
    /// back to 1 once it is confirmed. Only the first digchestcount chests are touched.
    /// </summary>
    void SetTheChestActive(bool f)
    {
        for (int i = 0; i < digchestcount; i++)
        {
            if (f)
            {
                TheChest[i].GetComponent<tk2dSprite>().SortingOrder = 1;
            }
            else
            {
                TheChest[i].GetComponent<tk2dSprite>().SortingOrder = 0;
            }
        }
    }

    IEnumerator PlayEffect(Vector3 pos, Action f1)
    {
        yield return new WaitForSeconds(0.5f);

        TheChest[digchestcount].GetComponent<tk2dSprite>().SetSprite("Collect_open");
        DigTheChestEF.Play(pos, f1);
    }

    IEnumerator FinishEffect(Action f1)
    {
        yield return null;
        f1.Invoke();
    }

    /// <summary>
    /// The tickets are granted before the box appears, and CheckResult is called right after the
    /// box is shown, not when it is closed.
    /// </summary>
    IEnumerator RewardTicket(Action f1)
    {
        
        SetTheChestActive(false);
        yield return new WaitForSeconds(0.1f);
        int ticket = RandomGameVolume();
        DataManager.I.currData.ChangeGCTicket(ticket);
        UIConfirmationBox.Instance.Show(
        string.Format(Localization.Get("k6032"), ticket.ToString()),
        () =>{
            SetTheChestActive(true);
        });

        f1.Invoke();
    }

    /// <summary>
    /// Clears the inherited singleton reference, deletes the panel object through GameUIControl and
    /// forces a garbage collection.
    /// </summary>
    public void Release()
    {
        _instance = null;
        audioMgr = null;
        GameUIControl.Instance.DeletePanel(this.gameObject);
        System.GC.Collect();
    }
}
