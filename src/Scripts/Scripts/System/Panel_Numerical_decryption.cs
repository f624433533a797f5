/*
 * Runs a digit-entry puzzle: ShowUI sets a target digit string and an optional callback, and the
 * keypad buttons fill a row of labels one digit at a time. Confirm joins the labels, compares them
 * with the target, passes the result to the callback and closes the panel. On success a particle
 * effect plays and the panel is deleted when it stops; on failure it is deleted at once. A paid
 * guide feature charges diamonds, clears the input and moves a highlight mask onto the button for
 * each next expected digit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
public class Panel_Numerical_decryption : MonoBehaviour
{
    public ParticleSystem ps;
    public GameObject root2;
    [SerializeField]
    GameObject root;
    [SerializeField]
    Transform numsParent;
    [SerializeField]
    List<GameObject> btns;
    [SerializeField]
    List<UILabel> showLab;
    [SerializeField]
    GameObject btn_confrim;
    [SerializeField]
    GameObject mask;

    /// <summary>
    /// Position of the next label to fill; it also selects which target digit the guide highlights.
    /// </summary>
    int lab_Index;

    string destination_Num;

    Action<bool> callBack;

    AudioManager am;
    //指导
    [SerializeField] private GameObject btnGuide;
    [SerializeField] private UIFilter guideMasker;
    
    
    /// <summary>
    /// Target digits parsed one per character by ShowUI, so "407" becomes 4, 0, 7.
    /// </summary>
    private List<int> indexs = new List<int>();
    public static Panel_Numerical_decryption Instance { get; private set; }
    private void Awake()
    {
        // The panel stays hidden until ShowUI is called.
        root.SetActive(false);
        am = AudioManager.Instance;
        Instance = this;
        lab_Index = 0;
        UIEventListener.Get(btn_confrim).onClick = Click_Confirm;

        for (int i = 0; i < showLab.Count; i++)
        {
            showLab[i].text = string.Empty;
            showLab[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < btns.Count; i++)
        {
            UIEventListener.Get(btns[i]).onClick = Click_Btns;
        }
        UnifiedChange.ResetShader(ps.transform);
        //指导
        UIEventListener.Get(this.btnGuide).onClick = this.Click_Guide;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// 点击指导
    /// </summary>
    /// <param name="go"></param>
    private void Click_Guide(GameObject go)
    {
        if (this.lab_Index >= this.showLab.Count)
        {
            return;
        }

        // The 10-diamond check happens before the confirmation box, and the same amount is
        // deducted only after the player confirms.
        if (DataManager.I.currData.GetDiamond() >= 10)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6080"), () =>
            {
                DataManager.I.currData.ChangeDiamond(-10);    //扣钻石
                GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
                // The input is cleared and the guide mask shown only after the save completes, so
                // the guide always starts from the first digit.
                DataManager.I.TrySaveGameData(() =>
                {
                    GameUIControl.Instance.ShowTips(false);
                    this.ResetAll();
                    this.guideMasker.gameObject.SetActive(true);
                    this.UpdateUIFilter();
                });
            });
        }
        else
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4006"));
        }
    }

    private void UpdateUIFilter()
    {
        // Button i enters digit i+1 in Click_Btns, so digit d maps to btns[d-1]; for a next digit
        // of 3 the mask targets btns[2].
        GameObject returnBtn = this.btns[this.indexs[this.lab_Index] - 1];
        if (this.guideMasker != null)
        {
            this.guideMasker.UpdatePanel(returnBtn.GetComponent<UIWidget>());
        }
    }
    private void Click_Confirm(GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        string currText = string.Empty;

        // Empty labels add nothing, so a partial entry matches a target of the same length: "12"
        // typed into any number of labels equals "12".
        for (int i = 0; i < showLab.Count; i++)
        {
            currText += showLab[i].text;
        }

        bool isFinish = currText == destination_Num;

        // The callback sees the result before CloseUI clears the panel's references.
        if (callBack != null)
        {
            callBack(isFinish);
        }

        CloseUI(isFinish);
    }

    private void Click_Btns(GameObject go)
    {
        //1-9
        int num = btns.IndexOf(go) + 1;


        // The digit comes from the button's list position plus one, so the button order in btns
        // defines the keypad values.
        ShowLabNum(num);
        am.ClickPlay(SoundType.Click);
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    /// <param name="strNum">数字的字符串格式</param>
    /// <param name="callBack"></param>
    public void ShowUI(string strNum, Action<bool> callBack = null)
    {
        this.indexs.Clear();
        // Each character must be a digit, because Convert.ToInt32 throws a FormatException for
        // anything else.
        for (int i = 0, iMax = strNum.Length; i < iMax; i++)
        {
            this.indexs.Add(Convert.ToInt32(strNum.Substring(i, 1)));
        }
        destination_Num = strNum;
        this.callBack = callBack;
        root.SetActive(true);
        // Stops the success effect so it only plays after a correct confirm.
        ps.Stop();
    }

    private void ResetAll()
    {
        lab_Index = 0;
        for (int i = 0, count = showLab.Count; i < count; i++)
        {
            showLab[i].text = string.Empty;
            showLab[i].gameObject.SetActive(false);
        }
    }

    private void ShowLabNum(int num)
    {
        // Input is ignored once every label holds a digit.
        if (showLab.Count > lab_Index)
        {
            showLab[lab_Index].text = num.ToString();

            showLab[lab_Index].gameObject.SetActive(true);
            TweenScale ts = showLab[lab_Index].GetComponent<TweenScale>();
            // Rewinding first restarts the pop-in scale animation from the beginning for each new
            // digit.
            ts.ResetToBeginning();
            ts.PlayForward();

            lab_Index++;

            //指导
            if (this.lab_Index == this.showLab.Count)
            {
                // After the last label is filled there is no next digit, so the mask is hidden
                // instead of being moved.
                this.guideMasker.gameObject.SetActive(false);
            }
            else
            {
                this.UpdateUIFilter();
            }
        }
    }

    private void CloseUI(bool isFinish = false)
    {
        root2.SetActive(false);
        mask.SetActive(false);
        root = null;
        btns = null;
        showLab = null;
        numsParent = null;
        btn_confrim = null;
        am = null;
        if (isFinish)
        {
            // On success, deletion is left to PsPlay, which waits for the particles to finish.
            ParticlePlay();
        }
        else
        {
            GameUIControl.Instance.DeletePanel(gameObject);
        }
    }

    private void ParticlePlay()
    {
        ps.Play();
        StartCoroutine(PsPlay());
    }

    IEnumerator PsPlay()
    {
        // Polls once per fixed update until the particle system stops, then removes the panel.
        while (ps.isPlaying)
        {
            yield return new WaitForFixedUpdate();
        }

        GameUIControl.Instance.DeletePanel(gameObject);
    }

    /// <summary>
    /// Editor-only helper that rebuilds the display row from the first child of numsParent and
    /// replaces showLab with the 12 new labels.
    /// </summary>
    [ContextMenu("CreateNode")]
    public void CreateNodeNum()
    {
        int min_loc = 0;
        int d_loc = 81;
        int childCount = numsParent.childCount;

        List<Transform> nodes = new List<Transform>();
        for (int i = 0; i < childCount; i++)
        {
            nodes.Add(numsParent.GetChild(i));
        }
        // Starts at 1 so the first child survives and can serve as the template for the copies.
        for (int i = 1; i < childCount; i++)
        {
            DestroyImmediate(nodes[i].gameObject);
        }

        nodes[0].localPosition = new Vector3(-447, 237, 0);
        min_loc = -447;

        showLab = new List<UILabel>();
        showLab.Add(nodes[0].GetComponentInChildren<UILabel>());
        // Adds 11 copies spaced 81 apart, placing 12 labels at x = -447, -366 … 444 on a line at y
        // = 237.
        for (int i = 0; i < 11; i++)
        {
            min_loc += d_loc;
            GameObject o = NGUITools.AddChild(numsParent.gameObject, nodes[0].gameObject);
            o.transform.localPosition = new Vector3(min_loc, 237, 0);
            o.name = nodes[0].name;
            showLab.Add(o.GetComponentInChildren<UILabel>());
        }
    }
}
