/*
 * Title screen panel. Awake wires the start, continue and about buttons and a four-page tab strip.
 * Start shows the background and, once any scene load finishes, runs a file check; its progress
 * appears in showText, and its completion starts the version check and music. The game buttons
 * stay hidden until ShowGameBtn or the about dialog's accept shows them. OnDestroy clears the
 * singleton and unloads the texture group the background was loaded into. GetTabBtns is an editor
 * menu action that rebuilds the tab buttons.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Panel_Start : UISingleton<Panel_Start>
{
    [SerializeField]
    private GameObject btnStart;
    [SerializeField]
    private GameObject btnContinue;
    [SerializeField]
    private GameObject btnAbout;
    [SerializeField]
    private UILabel lab_start;

    [SerializeField]
    private GameObject btnPanel;

    [SerializeField]
    private UILabel showText;


    [SerializeField]
    private UITable tabBtnTable;

    [SerializeField]
    private GameObject aboutPanel;
    [SerializeField]
    private GameObject btnCloseA;
    [SerializeField]
    private List<GameObject> tabBtns;
    [SerializeField]
    private List<GameObject> panels;

    [SerializeField]
    private Color norColor;
    [SerializeField]
    private Color pasColor;

    [SerializeField]
    private UILabel labVers;

    [SerializeField]
    private UITexture texLoginBg;


    private GameObject currBtnA;
    private int currPageA;
    private GameObject currPanelA;

    public Panel_SaveOrLoad dataPanel { get; set; }
    /// <summary>
    /// Texture group for the background; OnDestroy unloads the same group.
    /// </summary>
    public const int TexGroupId = 222;

    /// <summary>
    /// Background texture name, chosen by InstanceHolder.IsVersion2().
    /// </summary>
    public static string bgName
    {
        get
        {
            if (InstanceHolder.IsVersion2())
            {
                return "login_bg2";
            }
            return "login_bg";
        }
    }
    void OnDestroy()
    {
        dataPanel = null;
        // Clears the static singleton reference held in _instance.
        UISingleton<Panel_Start>._instance = null;
        texLoginBg.mainTexture = null;

        // Unloads only when the texture manager instance still exists.
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
        }
    }
    void Awake()
    {
        UIEventListener.Get(btnStart).onClick = StartBtnCB;
        UIEventListener.Get(btnContinue).onClick = ContinueBtnCB;
        UIEventListener.Get(btnAbout).onClick = ClickBtnAbout;
        // The start label's text depends on whether DataManager.I.Size() is above 0.
        lab_start.text = DataManager.I.Size() > 0 ? Localization.Get("k900054") : Localization.Get("k900053");

        aboutPanel.SetActive(false);
        labVers.text = string.Format(Localization.Get("k5040"), "2.2.2");
        UIEventListener.Get(btnCloseA).onClick = (go) =>
        {
            aboutPanel.SetActive(false);
        };

        foreach (var item in tabBtns)
        {
            UIEventListener.Get(item).onClick = OnBtnTabClick;
        }

        // Tab 0 starts selected, with the "about6" sprite and pasColor text; the other tabs keep
        // their prefab look.
        currBtnA = tabBtns[0];
        currPageA = 0;
        currBtnA.GetComponent<UISprite>().spriteName = "about6";
        currBtnA.transform.GetChild(0).GetComponent<UILabel>().color = pasColor;


        // Only the first page is visible at start; panels and tabBtns share the same indices.
        foreach (var item in panels)
        {
            item.SetActive(false);
        }
        currPanelA = panels[0];
        currPanelA.SetActive(true);
    }

    void Start()
    {
        // The game buttons stay hidden until ShowGameBtn or the about dialog's accept shows them.
        btnPanel.SetActive(false);
        texLoginBg.mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(bgName, TexGroupId);
        StartCoroutine(WaitCheckFile());
    }


    IEnumerator WaitCheckFile()
    {
        // Polls once per frame until HandleLoadScene.bLoading clears, then starts the file check.
        while (HandleLoadScene.bLoading)
        {
            yield return null;
        }
       
        ProjFileManager.Instance.CheckFile(FinishCheckFile, ShowHDMsg);
    }

    void OnBtnTabClick(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // Tab GameObject names must be their index ("0" to "3", as GetTabBtns sets them); a
        // non-numeric name makes Convert.ToInt32 throw. Clicking the selected tab returns after
        // the click sound.
        int clickId = System.Convert.ToInt32(go.name);
        if (currPageA == clickId)
        {
            return;
        }

        // Deselects the old tab, selects the new one, then swaps in the page at the same index.
        currBtnA.GetComponent<UISprite>().spriteName = "about2";
        currBtnA.transform.GetChild(0).GetComponent<UILabel>().color = norColor;
        currPageA = clickId;
        currBtnA = tabBtns[currPageA];
        currBtnA.GetComponent<UISprite>().spriteName = "about6";
        currBtnA.transform.GetChild(0).GetComponent<UILabel>().color = pasColor;

        currPanelA.SetActive(false);
        currPanelA = panels[currPageA];
        currPanelA.SetActive(true);

    }

    public void ShowGameBtn()
    {
        btnPanel.SetActive(true);
    }
    void FinishCheckFile()
    {
        showText.text = string.Empty;
        UISingleton<CheckVersion>.Instance.VersionsCheck();
        ResourceMgr<AudioClip, AudioManager>.Instance.BGMAudioPlay(GameAreaType.WO_T2_H3_L1);
    }

    public void Init(Panel_SaveOrLoad dataUI)
    {
        dataPanel = dataUI;
    }

    void StartBtnCB(GameObject go)
    {
        btnPanel.SetActive(false);
        // The scene load is delayed one frame.
        LogicHelper.WaitOneFrame(() => { LoadSceneManager.Instance.LoadSceneByName("CreateRole"); });
    }

    void ContinueBtnCB(GameObject go)
    {
        // If the save panel is not loaded, the confirmation panel loads first, then the save
        // panel, and UpdatePanel runs in the inner callback; otherwise the existing panel is
        // refreshed.
        if (UISingleton<Panel_SaveOrLoad>.Instance == null)
        {
            GameUIControl.Instance.LoadUINP(GameUIType.pnl_confirmation, (h) =>
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_SaveOrLoad, (gu) =>
                {
                    UISingleton<Panel_SaveOrLoad>.Instance.UpdatePanel();
                });
            });
        }
        else
        {
            UISingleton<Panel_SaveOrLoad>.Instance.UpdatePanel();
        }
    }

    void ClickBtnAbout(GameObject go)
    {
        // Accept shows the game buttons again and deletes the notice panel.
        System.Action clickAccept = () => {
            btnPanel.SetActive(true);
            GameUIControl.Instance.DeletePanel(GameUIType.pnl_update_notice);
        };
        System.Action<GameObject> aboutCallBack =(goui)=> {
            UIUpdateNotice un = goui.GetComponent<UIUpdateNotice>();
            un.Open(clickAccept);
        };
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_update_notice, aboutCallBack);
    }


    void ShowHDMsg(int curr, int max, bool isFirst)
    {
        // isFirst picks the message key; the counts follow in full-width brackets, for example
        // "（3/10）".
        if (isFirst)
        {
            showText.text = Localization.Get("k113000") + "（" + curr + "/" + max + "）";
        }
        else
        {
            showText.text = Localization.Get("k113001") + "（" + curr + "/" + max + "）";
        }
    }




    [ContextMenu("GetTabBtns")]
    public void GetTabBtns()
    {
        // Keeps child 0 as the template; with no children, nothing changes.
        int btnCount = tabBtnTable.transform.childCount;
        if (btnCount <= 0)
        {
            return;
        }
        tabBtns = new List<GameObject>();
        // Children are collected first and then destroyed, so removal does not shift the indices
        // still being read.
        List<GameObject> gameObjectList = new List<GameObject>();
        for (int i = 1; i < btnCount; i++)
        {
            gameObjectList.Add(tabBtnTable.transform.GetChild(i).gameObject);
        }
        foreach (var item2 in gameObjectList)
        {
            DestroyImmediate(item2);
        }

        Transform child2 = tabBtnTable.transform.GetChild(0);
        child2.name = "0";
        // The template becomes tab "0" with key k140000; three clones become "1" to "3" with keys
        // k140001 to k140003.
        int baseId = 140000;
        child2.GetChild(0).GetComponent<UILocalize>().key = "k" + baseId;
        tabBtns.Add(child2.gameObject);
        for (int j = 1; j < 4; j++)
        {
            Transform child3 = (Transform)Instantiate(child2);
            child3.parent = tabBtnTable.transform;
            child3.localScale = Vector3.one;
            child3.name = j.ToString();
            child3.GetChild(0).GetComponent<UILocalize>().key = "k" + (baseId + j);
            tabBtns.Add(child3.gameObject);
        }
        // Reposition lays out the four tabs again.
        tabBtnTable.Reposition();
    }
}
