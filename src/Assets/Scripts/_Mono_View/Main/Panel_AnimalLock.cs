/*
 * Runs a four-block lock puzzle in which each block cycles through four sprites on click. The
 * confirm button opens the box only when the blocks read lion, rabbit, duck, dog in order.
 * passwardData holds each block's value, and canclick locks input while a sprite swap or the
 * opening sequence runs. Success reports true through End after the box animation and a one-second
 * wait; a wrong answer closes the panel at once and reports false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Panel_AnimalLock : MonoBehaviour 
{
    [SerializeField]
    private GameObject QuickPassBtn;
    [SerializeField]
    private GameObject TipsObj;
    [SerializeField]
    private GameObject ConfirmBtn;
    [SerializeField]
    private List<GameObject>LockBlock;
    [SerializeField]
    private List<GameObject> BlockSprite1;
    [SerializeField]
    private List<GameObject> BlockSprite2;
    [SerializeField]
    private List<GameObject> BlockSprite3;
    [SerializeField]
    private List<GameObject> BlockSprite4;
    [SerializeField]
    private GameObject boxClose;
    [SerializeField]
    private GameObject boxOpen;
    [SerializeField]    
    private ParticleSystem boxOpenEffect;

    /// <summary>
    /// These are the target values for block positions 0 to 3, checked in JudgeResult. A value n
    /// shows entry n of that block's sprite list.
    /// </summary>
    private const int Lion = 0;
    private const int Rabbit = 1;
    private const int Duck = 2;
    private const int Dog = 3;


    List<int> passwardData = new List<int>();

    /// <summary>
    /// This is the value shown before the latest click, which BeginChange hides. One shared field
    /// is enough because canclick allows only one swap at a time.
    /// </summary>
    private int logindex;

    public System.Action<bool> End;

    /// <summary>
    /// Cleared by a block click until its 0.4 s swap ends, and cleared for good once the correct
    /// answer is confirmed.
    /// </summary>
    bool canclick = true;

    void Start () 
    {
        UIEventListener.Get(ConfirmBtn).onClick = ConfirmBtnClick;
        UIEventListener.Get(QuickPassBtn).onClick = QuickPassClick;

        for (int i = 0, imax = LockBlock.Count; i < imax; i++)
        {
            UIEventListener.Get(LockBlock[i]).onClick = LockBlockClick;
        }
        InitData();

        OpenUIHandler();
    }

    void QuickPassClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
       

        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k600080"), Localization.Get("k8008"), Localization.Get("k8007"), ()=> 
        {           
            // The 10 diamonds are deducted only after the balance check passes. The paid flag is
            // set before saving, and the save callback hides the tip and greys the button.
            if (DataManager.I.currData.GetDiamond() >= 10)
            {
                DataManager.I.currData.ChangeDiamond(-10);

                Action fi = () =>
                {
                    GameUIControl.Instance.ShowTips(false, string.Empty);
                    OpenUIHandler();
                };
                DataManager.I.currData.AnimalLockPaid = true;

                GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
                DataManager.I.TrySaveGameData(fi);

            }
            else
            {
                // The shop prompt reuses the same UIConfirmationBox singleton. It is shown from a
                // coroutine after 0.1 s rather than inside this callback.
                StartCoroutine(OpenShop());
            }
                
        }, 
        null);
    }

    private void OpenUIHandler()
    {
        // Start also calls this, so a lock already paid for opens with the tip visible and the
        // button greyed with its collider off.
        if (DataManager.I.currData.AnimalLockPaid)
        {
            TipsObj.SetActive(true);
            QuickPassBtn.GetComponent<UISprite>().spriteName = "button_hui";
            QuickPassBtn.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private IEnumerator OpenShop()
    {
        yield return new WaitForSeconds(0.1f);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8009"), Localization.Get("k8010"), Localization.Get("k8007"), ()=> 
        {           
            GameUIControl.Instance.AllowControl();
            Panel_Money.Instance.Show(true, 0f);
            // This path removes the panel without calling End.
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, gu =>
             {
                 GameUIControl.Instance.DeletePanel(this.gameObject);
                 Panel_Mall.Instance.Show(Mall.GroupType.DiamondRecharge, true);

             });
        }, 
        null);
    }

    void ConfirmBtnClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        if (!canclick)
        {
            return;
        }

        if (JudgeResult())
        {
            canclick = false;

            boxClose.SetActive(true);
            Play(new Action(() => 
            {
                boxClose.SetActive(false);
                boxOpen.SetActive(true);
            }));
        }
        else
        {
            GameUIControl.Instance.DeletePanel(this.gameObject);
            if (End != null)
            {
                End(false);
            }
        }        
    }

    void LockBlockClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        if (!canclick)
        {
            return;
        }

        canclick = false;
        // LockBlock order must match passwardData and the BlockSprite1 to 4 lists chosen in
        // SetBlockSprite, because this one index selects from all three.
        var indexItem = LockBlock.IndexOf(go);
        logindex = passwardData[indexItem];
        // Values wrap from 0 to 3. For example, a block at 3 records 3 in logindex, becomes 4 and
        // is reset to 0, so BeginChange fades sprite 3 out and sprite 0 in.
        passwardData[indexItem]++;
        if (passwardData[indexItem] == 4)
        {
            passwardData[indexItem] = 0;
        }
        SetBlockSprite(indexItem, passwardData[indexItem]);
    }

    void InitData()
    {
        // Range with int arguments excludes the upper bound, giving 0 to 3. Every block starts on
        // the same value, so the start can never already be the answer, which needs four different
        // values.
        var aimIndex = UnityEngine.Random.Range(0, 4);
        for (int i = 0; i < 4; i++)
        {
            passwardData.Add(aimIndex);
        }
        BlockSprite1[aimIndex].SetActive(true);
        BlockSprite2[aimIndex].SetActive(true);
        BlockSprite3[aimIndex].SetActive(true);
        BlockSprite4[aimIndex].SetActive(true);

        logindex = aimIndex;
    }
    void SetBlockSprite(int blockindex, int num)
    {
        switch (blockindex)
        {
            case 0:
                StartCoroutine(BeginChange(logindex,num, BlockSprite1));
                break;
            case 1:
                StartCoroutine(BeginChange(logindex,num, BlockSprite2));
                break;
            case 2:
                StartCoroutine(BeginChange(logindex,num, BlockSprite3));
                break;
            case 3:
                StartCoroutine(BeginChange(logindex,num, BlockSprite4));                
                break;
        }
    }

    bool JudgeResult()
    {
        if (passwardData[0] == Lion && passwardData[1] == Rabbit && passwardData[2] == Duck && passwardData[3] == Dog)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    IEnumerator BeginChange(int firstblock, int nextblock, List<GameObject> blocksprite)
    {
        // The old sprite is hidden at once and the new one appears 0.2 s later and fades in.
        // Clicks unlock 0.2 s after that.
        TweenAlpha.Begin(blocksprite[firstblock], 0.2f, 0);
        blocksprite[firstblock].SetActive(false);
        yield return new WaitForSeconds(0.2f);
        blocksprite[nextblock].SetActive(true);
        TweenAlpha.Begin(blocksprite[nextblock], 0.2f, 1);       

        yield return new WaitForSeconds(0.2f);
        canclick = true;
    }


    private void Play(Action fi)
    {
        // With no effect, or one already running, the callback never runs and the panel stays
        // open.
        if (boxOpenEffect == null || boxOpenEffect.isPlaying)
        {
            return;
        }
        UnifiedChange.ResetShader(boxOpenEffect.transform);
        boxOpenEffect.Play();
        StartCoroutine(Finish(fi));
    }

    IEnumerator Finish(Action fi)
    {
        // Polls once per frame until the particle system stops, then swaps the box and starts the
        // one-second wait before closing.
        while (boxOpenEffect.isPlaying)
        {
            yield return null;
        }
        fi();
        StartCoroutine(DeletePanel());
    }

    IEnumerator DeletePanel()
    {
        yield return new WaitForSeconds(1f);
        GameUIControl.Instance.DeletePanel(this.gameObject); 
        if (End != null)
        {
            End(true);
        } 
    }
}
