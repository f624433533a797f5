/*
 * Runs a three-reel slot machine that costs gold and pays tickets. A play button click stores its
 * position in the static index, which picks both the price and the probability row. CheckCanPay
 * takes the gold, RandomNum fixes all three symbols before any reel moves, and three coroutines
 * spin to them, with the third one calling Result. isRolling locks the panel from the click until
 * the outcome is settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 老虎机
/// </summary>
public class SlotMachine : UISingleton<SlotMachine>
{
    [SerializeField]
    private GameObject playgame = null;
    [SerializeField]
    private GameObject reward = null;
    [SerializeField]
    private List<GameObject> playbutton = null;
    [SerializeField]
    private GameObject returnbtn = null;
    [SerializeField]
    private GameObject closebtn = null;
    [SerializeField]
    private GameObject rewardbtn = null;

    [SerializeField]
    private GameObject rulebtn = null;
    [SerializeField]
    private GameObject rulePanel = null;
    [SerializeField]
    private GameObject rulePanelCloseBtn = null;

    [SerializeField]
    private List<Transform> tran1 = null;
    [SerializeField]
    private List<Transform> tran2 = null;
    [SerializeField]
    private List<Transform> tran3 = null;

    [SerializeField]
    private UICenterOnChild centeronchild1 = null;
    [SerializeField]
    private UICenterOnChild centeronchild2 = null;
    [SerializeField]
    private UICenterOnChild centeronchild3 = null;

    [SerializeField]
    GameCenterParticleEF SlotMachineExplosionEF = null;

    /// <summary>
    /// Cumulative bounds on a 1 to 100 roll, one row per button and one column per symbol 1 to 7.
    /// Row 1 traced: 1 to 15 gives symbol 1, 16 to 25 gives symbol 2, and so on up to 40 for symbol
    /// 7, while 41 to 100 gives a losing set, for a 40% win chance.
    /// </summary>
    private int[,] probability = new int[,] { { 10, 16, 20, 23, 25, 0, 25 }, { 15, 25, 30, 34, 37, 39, 40 }, { 20, 35, 45, 53, 59, 63, 65 } };

    /// <summary>
    /// These fields are static, so they survive Release.
    /// </summary>
    private static int index = -1; //玩的哪个门
    private static int num1 = 0; //1
    private static int num2 = 0; //2
    private static int num3 = 0; //3

    [SerializeField]
    private List<GameObject> SpeedLineEF = null;
    [SerializeField]
    private List<ParticleSystem> pSL = null;

    /// <summary>
    /// True from a paid click until the spin is settled; on a win it stays set until the reward box
    /// is closed.
    /// </summary>
    private bool isRolling = false;
    private AudioManager audioMgr;

    void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        //初始化3种可以进入老虎机的按钮
        for (int i = 0, length = playbutton.Count; i < length; i++)
        {
            // Every play button shares one handler, which tells them apart by their position in
            // playbutton.
            UIEventListener.Get(playbutton[i]).onClick = new UIEventListener.VoidDelegate(PlayButtonClick);
        }

        UIEventListener.Get(returnbtn).onClick = ReturnBtnClick;
        UIEventListener.Get(rewardbtn).onClick = (GameObject go) =>
        {
            if (isRolling) return;
            audioMgr.PlaySound(SoundType.Click);
            playgame.SetActive(false);
            reward.SetActive(true);
        };
        UIEventListener.Get(closebtn).onClick = (GameObject go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            reward.SetActive(false);
            playgame.SetActive(true);
        };

        UIEventListener.Get(rulebtn).onClick = (GameObject go) =>
        {
            rulePanel.SetActive(true);
        };

        UIEventListener.Get(rulePanelCloseBtn).onClick = (GameObject go) =>
        {
            rulePanel.SetActive(false);
        };
    }



    private void PlayButtonClick(GameObject go)
    {
        if (isRolling == true)
        {
            // A click on another button while the reels spin only turns off the light next to that
            // button and does nothing else.
            go.transform.parent.Find("light").gameObject.SetActive(false);
            return;
        }
        audioMgr.PlaySound(SoundType.Click);
        // Set before the gold check so a second click cannot start another spin; CheckCanPay
        // clears it again when gold is short.
        isRolling = true;

        go.transform.parent.Find("light").gameObject.SetActive(true);
        Panel_Money.Instance.SetCanGoToShop(false);
        // The button's position becomes the static index used by GetCost and RandomNum, so
        // playbutton must hold at most three buttons, as index 3 has no probability row.
        index = playbutton.IndexOf(go);
        CheckCanPay();
    }
    private void CheckCanPay()
    {
        // GetCost reads index, so for example the second button costs 100 gold. With less gold the
        // spin is cancelled and a box offers to open the mall.
        if (DataManager.I.currData.GetGold() >= GetCost())
        {
            DataManager.I.currData.ChangeGold(-GetCost());
            PlayGame();
        }
        else
        {
            isRolling = false;
            Panel_Money.Instance.SetCanGoToShop(true);
            UIConfirmationBox.Instance.Show(Localization.Get("k8184"), Localization.Get("k8062"), Localization.Get("k8007"), () =>
            {
                Panel_Money.Instance.Show(true);

                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, go2 =>
                {
                    GameUIControl.Instance.DeletePanel(this.gameObject);
                    Panel_Mall.Instance.Show(Mall.GroupType.GiftPackage, true);
                });
                GameUIControl.Instance.AllowControl();
            });
        }
    }

    //离开返回按钮
    private void ReturnBtnClick(GameObject go)
    {
        audioMgr.PlaySound(SoundType.Click);

        if (isRolling == true) return;

        Panel_Money.Instance.Show(false);
        Release();
        GameUIControl.Instance.AllowControl();
    }

    #region SlotMachineGame

    //Play the game
    private void PlayGame()
    {
        RandomNum();

        StartCoroutine(Rolling01(num1));
        StartCoroutine(Rolling02(num2));
        StartCoroutine(Rolling03(num3, Result));
    }

    #region 按概率随机出数字

    //table 10-16-20-23-25 level 1
    //table 15-25-30-34-37 level 2
    //balls 20-35-45-53-59 level 3
    //概率计算方式2
    private void RandomNum()
    {
        int rv = UnityEngine.Random.Range(1, 101);

        if (rv <= probability[index, 0])
        {
            num3 = num2 = num1 = 1;
        }
        else if (rv > probability[index, 0] && rv <= probability[index, 1])
        {
            num3 = num2 = num1 = 2;
        }
        else if (rv > probability[index, 1] && rv <= probability[index, 2])
        {
            num3 = num2 = num1 = 3;
        }
        else if (rv > probability[index, 2] && rv <= probability[index, 3])
        {
            num3 = num2 = num1 = 4;
        }
        else if (rv > probability[index, 3] && rv <= probability[index, 4])
        {
            num3 = num2 = num1 = 5;
        }
        else if (rv > probability[index, 4] && rv <= probability[index, 5])
        {
            num3 = num2 = num1 = 6;
        }
        else if (rv > probability[index, 5] && rv <= probability[index, 6])
        {
            if (probability[index, 5] == 0)
            {
                GenerateUnequalNum();
            }
            else
            {
                num3 = num2 = num1 = 7;
            }
        }
        else if (rv > probability[index, 6])
        {
            GenerateUnequalNum();
        }

    }
    /// <summary>
    /// Static version with its own copy of the table, writing through the ref arguments and
    /// returning the prize. With index 1, a roll of 30 gives three 3s and 15 tickets; a losing set
    /// returns 0.
    /// </summary>
    public static int RandomNum2(ref int n1, ref int n2,ref int n3,int index)
    {
                int[,] probability = new int[,] { { 10, 16, 20, 23, 25, 0, 25 }, { 15, 25, 30, 34, 37, 39, 40 }, { 20, 35, 45, 53, 59, 63, 65 } };
        int rv = UnityEngine.Random.Range(1, 101);

        if (rv <= probability[index, 0])
        {
            n1 = n2 = n3 = 1;
        }
        else if (rv > probability[index, 0] && rv <= probability[index, 1])
        {
            n1 = n2 = n3 = 2;
        }
        else if (rv > probability[index, 1] && rv <= probability[index, 2])
        {
            n1 = n2 = n3 = 3;
        }
        else if (rv > probability[index, 2] && rv <= probability[index, 3])
        {
            n1 = n2 = n3 = 4;
        }
        else if (rv > probability[index, 3] && rv <= probability[index, 4])
        {
            n1 = n2 = n3 = 5;
        }
        else if (rv > probability[index, 4] && rv <= probability[index, 5])
        {
            n1 = n2 = n3 = 6;
        }
        else if (rv > probability[index, 5] && rv <= probability[index, 6])
        {
            if (probability[index, 5] == 0)
            {
                GenerateUnequalNum2(ref n1,ref n2, ref n3);
            }
            else
            {
                n1 = n2 = n3 = 7;
            }
        }
        else if (rv > probability[index, 6])
        {
            GenerateUnequalNum2(ref n1, ref n2, ref n3);
        }
        if (n1 == n2 && n1 == n3)
            return CalGameVolume(n1);
        return 0;

    }
    /// <summary>
    /// Draws each reel from 0 to 6 and retries recursively while all three agree, so two reels may
    /// match but never three. A triple comes up 7 times in 343, so retries are rare.
    /// </summary>
    static private void GenerateUnequalNum2(ref int n1, ref int n2, ref int n3)
    {
        n1 = UnityEngine.Random.Range(0, 7);
        n2 = UnityEngine.Random.Range(0, 7);
        n3 = UnityEngine.Random.Range(0, 7);
        
        if (n1 == n2 && n1 == n3)
        {
            GenerateUnequalNum2(ref n1, ref n2, ref n3);
        }
    }
    /// <summary>
    /// Same draw, writing num1 to num3 so that Result sees a loss.
    /// </summary>
    private void GenerateUnequalNum()
    {
        num1 = UnityEngine.Random.Range(0, 7);
        num2 = UnityEngine.Random.Range(0, 7);
        num3 = UnityEngine.Random.Range(0, 7);
        if (num1 == num2 && num1 == num3)
        {
            GenerateUnequalNum();
        }
    }

    #endregion

    /// <summary>
    /// 计算赢电的value值
    /// </summary>
    /// <param name="imgindex"></param>
    static private int CalGameVolume(int imgindex)
    {
        // Maps a symbol to its ticket prize, from 5 for symbol 1 up to 50 for symbol 7. Any other
        // value, such as 0 from a losing draw, pays nothing.
        int tickets = 0;

        switch (imgindex)
        {
            case 1:
                tickets = 5; break;
            case 2:
                tickets = 10; break;
            case 3:
                tickets = 15; break;
            case 4:
                tickets = 20; break;
            case 5:
                tickets = 30; break;
            case 6:
                tickets = 40; break;
            case 7:
                tickets = 50; break;
            default:
                break;
        }
        return tickets;
    }

    /// <summary>
    /// 启动老虎机的花费
    /// </summary>
    /// <returns></returns>
    private int GetCost()
    {
        // Price by button position: 50, 100 or 200 gold for index 0, 1 or 2. Any other index,
        // including the initial -1, costs 0.
        int cost = 0;
        if (index == 0)
        {
            cost = 50;
        }
        else if (index == 1)
        {
            cost = 100;
        }
        else if (index == 2)
        {
            cost = 200;
        }
        return cost;
    }

    #endregion

    #region Result

    private void Result()
    {
        if ((num1 == num2) && (num1 == num3))
        {
            //Show winning particles and animations  
            SlotMachineExplosionEF.Play(new Vector3(0, 99, 0), () =>
            {
                // The prize is paid only after the explosion effect ends, and isRolling stays set
                // until the reward box closes.
                RewardTicket(num1);
            });
        }
        else
        {
            Debug.Log("no reward");
            // On a loss the machine unlocks at once, and the reels keep the losing symbols until
            // the next spin.
            isRolling = false;
            Panel_Money.Instance.SetCanGoToShop(true);
        }
    }
    #endregion

    #region Reset the game

    private void ResetGame()
    {
        centeronchild1.CenterOn(tran1[0]);
        centeronchild2.CenterOn(tran2[0]);
        centeronchild3.CenterOn(tran3[0]);
    }

    private IEnumerator StartResetGame()
    {
        yield return new WaitForSeconds(.1f);
        ResetGame();
    }
    #endregion

    #region Rolling

    /// <summary>
    /// The index parameter is this reel's target symbol, and inside this coroutine it hides the
    /// static play-button index.
    /// </summary>
    private IEnumerator Rolling01(int index)
    {
        SpeedLineEF[0].SetActive(true);
        UnifiedChange.ResetShader(pSL[0].transform);
        pSL[0].Play();

        bool scroll1 = true;
        int count1 = 0; //滚动次数
        // Starts from the symbol that is currently centered. A reel resting on child 0 starts at
        // 8, so the first decrement lands on 7; this assumes eight symbols per reel, indices 0 to
        // 7.
        int centerindex = (tran1.IndexOf(centeronchild1.centeredObject.transform)) == 0 ? 8 : tran1.IndexOf(centeronchild1.centeredObject.transform);

        int minindex = 0;
        // Steps down one symbol every 0.1 seconds and wraps to 7 when the position drops below
        // minindex. After the second wrap, minindex becomes the target, so the third wrap comes
        // just past it and ends the loop; the CenterOn after the loop then settles on the target.
        // The other reels end after five and seven wraps, so the reels stop left to right.
        while (scroll1)
        {
            centerindex--;
            yield return new WaitForSeconds(.1f);
            if (centerindex < minindex)
            {
                centerindex = 7;
                count1++;
                if (count1 > 2)
                {
                    scroll1 = false;
                }
                else if (count1 == 2)
                {
                    minindex = index;
                }
            }
            centeronchild1.CenterOn(tran1[centerindex]);
        }

        centeronchild1.CenterOn(tran1[index]);
        pSL[0].Stop();
        SpeedLineEF[0].SetActive(false);
    }

    private IEnumerator Rolling02(int index)
    {
        SpeedLineEF[1].SetActive(true);
        UnifiedChange.ResetShader(pSL[1].transform);
        pSL[1].Play();

        bool scroll2 = true;
        int count2 = 0;
        int centerindex = tran2.IndexOf(centeronchild2.centeredObject.transform) == 0 ? 8 : tran2.IndexOf(centeronchild2.centeredObject.transform);

        int minindex = 0;

        while (scroll2)
        {
            centerindex--;
            yield return new WaitForSeconds(.1f);
            if (centerindex < minindex)
            {
                centerindex = 7;
                count2++;
                if (count2 > 4)
                {
                    scroll2 = false;
                }
                else if (count2 == 4)
                {
                    minindex = index;
                }
            }
            centeronchild2.CenterOn(tran2[centerindex]);
        }

        centeronchild2.CenterOn(tran2[index]);
        pSL[1].Stop();
        SpeedLineEF[1].SetActive(false);
    }

    private IEnumerator Rolling03(int index, Action callback)
    {
        SpeedLineEF[2].SetActive(true);
        UnifiedChange.ResetShader(pSL[2].transform);
        pSL[2].Play();

        bool scroll3 = true;
        int count3 = 0;
        int centerindex = tran3.IndexOf(centeronchild3.centeredObject.transform) == 0 ? 8 : tran3.IndexOf(centeronchild3.centeredObject.transform);
        int minindex = 0;
        while (scroll3)
        {
            centerindex--;
            yield return new WaitForSeconds(.1f);
            if (centerindex < minindex)
            {
                centerindex = 7;
                count3++;
                if (count3 > 6)
                {
                    scroll3 = false;
                }
                else if (count3 == 6)
                {
                    minindex = index;
                }
            }
            centeronchild3.CenterOn(tran3[centerindex]);
        }


        centeronchild3.CenterOn(tran3[index]);
        pSL[2].Stop();
        SpeedLineEF[2].SetActive(false);
        // Only this third reel, the last to stop, reports back, so Result runs once all reels have
        // landed.
        callback();
    }

    #endregion

    private void RewardTicket(int n)
    {
        audioMgr.PlaySound(SoundType.GameRewarded);

        int reward = CalGameVolume(n);
        // Tickets are credited before the box appears; closing the box unlocks the machine and
        // resets the reels after a 0.1 second wait.
        DataManager.I.currData.ChangeGCTicket(reward);
        UIConfirmationBox.Instance.Show(string.Format(Localization.Get("k6032"), reward.ToString()), () =>
        {
            isRolling = false;
            Panel_Money.Instance.SetCanGoToShop(true);
            StartCoroutine(StartResetGame());
        });
    }

    public void Release()
    {
        // Clears the singleton reference and the audio manager before deleting the panel; the
        // static index and symbols are not reset here.
        _instance = null;
        audioMgr = null;
        GameUIControl.Instance.DeletePanel(this.gameObject);
        GC.Collect();
    }
}
