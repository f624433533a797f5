/*
 * Runs the save and load slot panel. Awake wires the buttons and shows the cloud button only in
 * the Start scene. ClickSave either confirms overwriting the current slot or, while there is room,
 * opens the input panel; Click_BtnInput then runs the pending save. Load and delete go through a
 * confirmation box and then spread their work over frames with LogicHelper.WaitOneFrame, so the
 * progress tip comes up before DataManager does the work. UpdatePanel rebuilds the slot list from
 * DataManager, and Close hides the root and removes the panel.
 */
using DG.Tweening;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Panel_SaveOrLoad : UISingleton<Panel_SaveOrLoad>
{
    /// <summary>
    /// Caps the number of save slots: once DataManager.Size() reaches 1, a new save is refused with
    /// k8284. It is also the denominator of the counter label.
    /// </summary>
    const int MaxSize = 1;

    [SerializeField]
    private GameObject btn_Save;               //建立存档按钮
    [SerializeField]
    private GameObject btn_Back;               //返回按钮
    [SerializeField]
    private GameObject btn_Cloud;               //这是云服务   
    [SerializeField]
    private GameObject pnlInput;               //输入面板
    [SerializeField]
    private GameObject btn_InptuConfirm;       //输入确认按钮
    [SerializeField]
    private UILabel lab_Input;                 //输入框
    [SerializeField]
    private LoadSItem load_Item;               //档案UI
    [SerializeField]
    private UITable load_table;                //UITable
    [SerializeField]
    private UILabel lab_count;
    [SerializeField]
    private UIScrollView sv;

    public Action loadOk;
    /// <summary>
    /// UpdatePanel fills {0} with the slot count and {1} with MaxSize.
    /// </summary>
    private static string CounterTipsFormat { get { return Localization.Get("k5029"); } } // {0}/{1}


    /// <summary>
    /// Holds the save action until the player confirms the input panel. It is cleared after one
    /// run, so a second confirm does nothing.
    /// </summary>
    private Action SaveCallback;
    /// <summary>
    /// Set only in Click_BtnInput. SaveCurrentData uses it as the file name for a new,
    /// non-replacing save.
    /// </summary>
    private string str_Input;                          //目录输入
    [HideInInspector]
    public static bool isOpenCloud = false;              //是否打开了云服务

    private void Awake()
    {
        UIEventListener.Get(btn_InptuConfirm).onClick = Click_BtnInput;
        UIEventListener.Get(btn_Save).onClick = ClickSave;
        UIEventListener.Get(btn_Back).onClick = ClickClose;

        // Cloud saves are offered only from the Start scene. In other scenes the button stays
        // hidden and gets no handler.
        if (SceneManager.GetActiveScene().name == "Start")
        {
            btn_Cloud.SetActive(true);
            UIEventListener.Get(btn_Cloud).onClick = ClickCloud;
        } else
        {
            btn_Cloud.SetActive(false);
        }
    }

    private void OnDestory()
    {
        _instance = null;
        SaveCallback = null;
        loadOk = null;
    }

    /// <summary>
    /// 点击保存按钮
    /// </summary>
    void ClickSave(GameObject go)
    {
        var confirmBox = UISingleton<UIConfirmationBox>.Instance;
        var dMgr = DataManager.I;
        var sceneName = SceneManager.GetActiveScene().name;
        // No game is running in these scenes, so saving is refused with a message.
        if (sceneName == "Start" || sceneName == "Logo" || sceneName == "Loading")
        {
            //初始界面不能存档
            confirmBox.Show(Localization.Get("k8283"), null);
            return;
        }

        // True when DataManager has a current slot. doSave captures the variable rather than its
        // value, so it reads replace at the moment it runs.
        bool replace = dMgr.currIndex >= 0;
        var doSave = new Action(() =>
                                {
                                    SaveCurrentData(replace);
                                });
        Action showInput = () =>
                           {
                               lab_Input.text = string.Empty;
                               SaveCallback = doSave;
                               replace = false;
                               pnlInput.SetActive(true);
                           };
        // Example: with currIndex -1 and Size() 0, the k8294 prompt appears, then the input panel.
        // With currIndex 0, the player is asked to overwrite. With currIndex -1 and Size() 1, the
        // save is refused.
        if (replace)
        {
            confirmBox.Show(Localization.Get("k8280"), doSave);
        } else
        {
            if (dMgr.Size() >= MaxSize)
            {
                confirmBox.Show(Localization.Get("k8284"), null);
            } else
            {
                confirmBox.Show(Localization.Get("k8294"), showInput);
            }
        }
    }

    /// <summary>
    /// 点击输入
    /// </summary>
    /// <param name="go"></param>
    void Click_BtnInput(GameObject go)
    {
        // The text is read before the label is cleared, otherwise the name would be lost.
        str_Input = lab_Input.text;
        pnlInput.SetActive(false);
        lab_Input.text = string.Empty;
        // Null when the panel was confirmed without a pending save.
        if (SaveCallback != null)
        {
            SaveCallback();
            SaveCallback = null;
        }
    }

    #region 点击存档选择界面
    /// <summary>
    /// 点击删除存档确定
    /// </summary>
    /// <param name="ui">选择档案UI</param>
    public void ClickBtnDeleteData(LoadSItem ui)
    {
        // After confirming, the tip is shown. DeleteData runs one frame later, and after one more
        // frame the tip is hidden and the list is rebuilt, so the rows are rebuilt from the
        // updated data.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8282"), () =>
        {
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5030"));
            Action upd = () =>
                         {
                             GameUIControl.Instance.ShowTips(false, string.Empty);
                             UpdatePanel();
                         };
            Action ac = () =>
                        {
                            DataManager.I.DeleteData(ui.index);
                            LogicHelper.WaitOneFrame(upd);
                        };
            LogicHelper.WaitOneFrame(ac);
        });
    }

    /// <summary>
    /// 点击读取确定
    /// </summary>
    /// <param name="ui">选择档案UI</param>
    public void ClickBtnLoadData(LoadSItem ui)
    {
        // If the device key file exists but no zip encryption code is available, loading is
        // blocked with k2149 before any confirmation.
        var s = Paths.savePath + "Save/User/DeviceKey.unity3d";
        if (File.Exists(s) && initClient.GetInstance().GetZipEncryptCode() == null)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2149"), null);
            return;
        }

        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8281"), () =>
        {
            // Both this panel and the start panel, if present, are hidden while loading.
            root.SetActive(false);
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5031"));

            var pnlStart = UISingleton<Panel_Start>.Instance;
            if (pnlStart != null)
            {
                pnlStart.root.SetActive(false);
            }

            // Sets bLoadSave before LoadSceneByName so the scene load knows it comes from a save.
            // It notifies loadOk, then closes the panel and folds the main UI.
            Action hid = () =>
                         {
                             HandleLoadScene.bLoadSave = true;
                             GameUIControl.Instance.ShowTips(false, string.Empty);
                             if (loadOk != null) loadOk();
                             LoadSceneManager.Instance.LoadSceneByName("Play");
                             Close(true);
                         };
            Action ac = () =>
                        {
                            // LoadData runs one frame after the tip, and the scene switch one
                            // frame after the data is loaded.
                            DataManager.I.LoadData(ui.index);
                            LogicHelper.WaitOneFrame(hid);
                        };
            LogicHelper.WaitOneFrame(ac);
        });
    }
    #endregion

    /// <summary>
    /// 更新Panel
    /// </summary>
    public void UpdatePanel()
    {
        root.SetActive(true);

        var tab = load_table.transform;

        // Clears every existing row before rebuilding.
        for (int i = tab.childCount - 1; i >= 0; i--)
        {
            Destroy(tab.GetChild(i).gameObject);
        }

        //插入子项
        var dMgr = DataManager.I;
        int size = dMgr.Size();

        for (int i = 0; i < size; ++i)
        {
            // One row per slot. The index i is passed so the row's load and delete clicks reach
            // the matching slot through ui.index.
            var childGo = NGUITools.AddChild(load_table.gameObject, load_Item.gameObject);
            var childItem = childGo.GetComponent<LoadSItem>();
            if (childItem != null)
            {
                childItem.UpdatePanel(dMgr.GetDataTime(i), dMgr.GetDataAre(i), dMgr.GetSave_Name(i), i);
            }
        }
        load_table.Reposition();
        // The scroll view is reset a frame later, after the table has been repositioned.
        LogicHelper.WaitOneFrame(sv.ResetPosition);

        // Example: one save with MaxSize 1 gives the counter "1/1".
        lab_count.text = string.Format(CounterTipsFormat, size, MaxSize);
    }

    /// <summary>
    /// 点击返回按钮
    /// </summary>
    void ClickClose(GameObject go)
    {
        // In the start-like scenes the panel is only hidden, not deleted, and an open cloud
        // connection is closed. Elsewhere the panel is deleted without folding the main UI.
        var sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "Start" || sceneName == "Logo" || sceneName == "Loading")
        {
            root.SetActive(false);
            if (isOpenCloud)
            {
                TCPHandler.GetInstance.CloseScoket();
                isOpenCloud = false;
            }
        } else
        {
            Close(false);
        }
    }

    /// <summary>
    /// 点击云服务
    /// </summary>
    void ClickCloud(GameObject go)
    {
        // The first click only asks to connect and calls TCPHandler init. It returns without
        // opening the data panel.
        if (!isOpenCloud)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2123"), () =>
            {
                GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
                TCPHandler.GetInstance.init();

            }, () =>
            {
                Debug.Log("False");
            });
            return;
        }
        // Once connected, Panel_DataOpt opens unless OpLimit blocks SelectData.
        if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.SelectData))
        {
            return;
        }
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_DataOpt, (gu) =>
          {
              UISingleton<Panel_DataOpt>.Instance.OnOpen();
          });
    }

    /// <summary>
    /// 关闭
    /// </summary>
    /// <param name="foldMain">是否收起主界面</param>
    void Close(bool foldMain)
    {
        // Callers pass true after a load or save so the main panel folds.
        root.SetActive(false);
        GameUIControl.Instance.DeletePanel(gameObject);
        if (foldMain && Panel_Main.Instance != null)
        {
            Panel_Main.Instance.TryFolding(true);
        }
    }

    public UIWidget GetSaveWidget()
    {
        return btn_Save.GetComponent<UIWidget>();
    }

    /// <summary>
    /// 保存当前数据
    /// </summary>
    void SaveCurrentData(bool replace)
    {
        var pControl = PlayerControl.Instance;
        var tMmgr = TransferManager.Instance;
        var dMgr = DataManager.I;
        var gd = dMgr.currData;
        // If either PlayerControl or TransferManager is missing, nothing is saved, no tip is shown
        // and the panel stays open.
        if (pControl != null && tMmgr != null)
        {
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5032"));
            root.SetActive(false);
            Action hide = () =>
                          {
                              GameUIControl.Instance.ShowTips(false, string.Empty);
                              Close(true);
                              ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.ArchiveComplete);
                              // After an overwrite, the device key file is deleted once the save
                              // and the UI cleanup have run.
                              if (replace)
                              {
                                  var path = Paths.savePath + "Save/User/DeviceKey.unity3d";
                                  if (File.Exists(path))
                                  {
                                      File.Delete(path);
                                      Debug.Log("刪除文件完畢");
                                  }
                              }
                          };
            Action save = () =>
                          {
                              // Replacing writes over the current slot. A new save first names
                              // currData with the input text, then calls SaveData.
                              if (replace)
                              {
                                  dMgr.ReplaceData();
                              } else
                              {
                                  gd.fileName = str_Input;
                                  dMgr.SaveData(string.Empty);
                              }
                              LogicHelper.WaitOneFrame(hide);
                          };
            // The save runs one frame after the tip appears, and hide runs one frame after the
            // save.
            LogicHelper.WaitOneFrame(save);
        }
    }

}
