/*
 * Runs the cloud save panel: it asks the server about the player's save and purchase records,
 * shows the results, and moves the local save folder up to or down from a web server as a zip.
 * Button handlers and UI update methods share state through the HaveCloudData and isUpload fields
 * and through the static flags in ItemPurchaseDispatcher and GameDataDispatch. Both transfers go
 * through the same device check: ClickUpload and ClickDownload set isUpload, send
 * SelectDiscardDevice, and are then continued by the public UploadGoOn or DownloadGoOn. Server
 * requests are fire-and-forget TCP messages, each built as a MsgFormart with a type, an area and
 * an ordered string list.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class Panel_DataOpt : UISingleton<Panel_DataOpt>
{
    [HideInInspector]public bool isUpload;//通过上传或下载游戏数据方式重启游戏
    /// <summary>
    /// Read once when the panel is constructed. ClickUpload replaces it with the subname-prefixed
    /// value and DownloadGoOn with the bare user name, so the upload and download file names can
    /// differ.
    /// </summary>
    private string zipname = UserDispatch.UserName;//压缩文件名称--存档服务器

    [SerializeField]
    private GameObject btnBack,btnBack2,btnUpload,btnDownload,btnNotice,ObjNotice,
    lab_datetime, lab_purchase;//记录游戏最后上传的时间,是否购买游戏数据云存储功能,是否有云端记录存在

    /// <summary>
    /// Starts false and is set only by UpdateUIStatus. ClickDownload refuses to download until it
    /// is true.
    /// </summary>
    private bool HaveCloudData = false;//根据是否有正式版购买记录和最后上传时间来判断是否有云端存档
    // Use this for initialization

    void Start()
    {
		// btnDownload is not bound here. UpdateUIStatus binds it, so downloading is only reachable
		// once cloud data has been reported.
		UIEventListener.Get (btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnUpload).onClick = ClickUpload;
        UIEventListener.Get(btnNotice).onClick = ClickNotice;
        UIEventListener.Get(btnBack2).onClick = ClickBtnBack2;
    }

    public void OnOpen()
    {
        // Each time the panel opens it queries the server again, so the labels reflect the latest
        // server state rather than values cached on the panel.
        SelectGameData();
    }

	private void SelectGameData(){
		MsgFormart msg = new MsgFormart (); 
		msg.SetUUID (initClient.GetInstance ().GetUUID ());
		msg.SetType (8);
		msg.SetArea (2);
		// This request carries the user name. Select2GameData sends the game ID and device key
		// instead.
		List<string> list = new List<string>();  
		list.Add(UserDispatch.UserName);
		msg.SetMessage (list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage (msg);
	}

    /// <summary>
    /// 不绑定游戏时使用
    /// </summary>
    public void Select2GameData()
    {
		MsgFormart msg = new MsgFormart (); 
		msg.SetUUID (initClient.GetInstance ().GetUUID ());
		msg.SetType (8);
        msg.SetArea(8);
		List<string> list = new List<string>(); 
		list.Add(initClient.GetInstance().GetGameID());
        list.Add(GlobeKEY.GetInstance.device_key);
        Debug.Log("xxx=" + GlobeKEY.GetInstance.device_key);
		msg.SetMessage (list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage (msg);
	}

	/// <summary>
	/// 判斷客戶端浮標更換次數是否超出限制
	/// </summary>
	private void SelectDiscardDevice()
    {
        MsgFormart msg = new MsgFormart (); 
        msg.SetUUID (initClient.GetInstance ().GetUUID ());
		msg.SetType (9);
		msg.SetArea (2);
		List<string> list = new List<string>();  
		list.Add(GlobeKEY.GetInstance.device_key);
        // The device key comes before the game ID here, which is the reverse of the order used in
        // Select2GameData.
        list.Add(initClient.GetInstance().GetGameID()); //device_id--device_id+game_id
        msg.SetMessage (list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage (msg);
	}

	/// <summary>
	/// 查询该游戏账户是否有购买过应用内容
	/// </summary>
	public void SelectItemPurchase()
    {
        MsgFormart msg = new MsgFormart (); 
        msg.SetUUID (initClient.GetInstance ().GetUUID ());
		msg.SetType (5);
		msg.SetArea (2);
		List<string> list = new List<string>();  
		list.Add(UserDispatch.UserName);
        msg.SetMessage (list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage (msg);
	}

	/// <summary>
	/// 增加购买游戏数据记录
	/// </summary>
	public void AddItemPurchase()
	{
		MsgFormart msg = new MsgFormart (); 
		msg.SetUUID (initClient.GetInstance ().GetUUID ());
		msg.SetType (5);
		msg.SetArea (0);
		List<string> list = new List<string>();  
		list.Add(UserDispatch.UserName);
		list.Add(GlobeKEY.GetInstance.device_key);
		list.Add(initClient.GetInstance ().GetClientPlatform().ToString());
		// A fixed string sent in fourth position, between the platform and the game ID.
		list.Add("2.2.2");
		list.Add(initClient.GetInstance().GetGameID());
		msg.SetMessage (list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage (msg);
	}

    /// <summary>
    /// 首次上传游戏数据添加一条记录
    /// </summary>
    private void AddGameData()
    {
        MsgFormart msg = new MsgFormart(); 
        msg.SetUUID(initClient.GetInstance().GetUUID());
        msg.SetType(8);
        msg.SetArea(0);
        List<string> list = new List<string>(); 
        list.Add(UserDispatch.UserName);
        list.Add(initClient.GetInstance().GetGameID());
        list.Add(GlobeKEY.GetInstance.device_key);
        msg.SetMessage(list);
        // This request and UpdateGameData show no tips, because they are sent from myUpload after
        // a successful transfer.
        TCPHandler.GetInstance.SendMessage(msg);
    }

    /// <summary>
    /// 再次上传游戏数据更新最后上传时间
    /// </summary>
    private void UpdateGameData()
    {
        MsgFormart msg = new MsgFormart(); 
        msg.SetUUID(initClient.GetInstance().GetUUID());
        msg.SetType(8);
        msg.SetArea(4);
        List<string> list = new List<string>(); 
        list.Add(UserDispatch.UserName);
        msg.SetMessage(list);
        TCPHandler.GetInstance.SendMessage(msg);
    }

    /// <summary>
    /// Sends two ";#"-joined records. The first holds the device key, the incremented change count
    /// and the user name. The second holds the user name, the old device ID, the game ID, and the
    /// old device ID and game ID run together with no separator.
    /// </summary>
    private void GameDataUpdateByTransactionRequest(string old_device_id)
    {
        MsgFormart msg = new MsgFormart();
        msg.SetUUID(initClient.GetInstance().GetUUID());
        msg.SetType(8);
        msg.SetArea(10);
        List<string> list = new List<string>();//db update:dev_id,exchange_amount+1
        // The parentheses make the count be added before string concatenation. With
        // gd_change_limit = 1 it yields "2"; without them it would yield "11".
        list.Add(GlobeKEY.GetInstance.device_key + ";#" + (GameDataDispatch.gd_change_limit + 1) + ";#" + UserDispatch.UserName);
        list.Add(UserDispatch.UserName + ";#" + old_device_id + ";#" + initClient.GetInstance().GetGameID()+ ";#" + old_device_id + initClient.GetInstance().GetGameID());
        msg.SetMessage(list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage(msg);
    }

    private void UpdateGameDataDeviceAndLimit()
    {
        MsgFormart msg = new MsgFormart(); 
        msg.SetUUID(initClient.GetInstance().GetUUID());
        msg.SetType(8);
        msg.SetArea(6);
        List<string> list = new List<string>(); 
        list.Add(UserDispatch.UserName);
        list.Add(GlobeKEY.GetInstance.device_key);
        // Evaluated left to right, so the integer addition happens first. With gd_change_limit = 1
        // this gives 1 + 1 = 2, then "2".
        list.Add(GameDataDispatch.gd_change_limit + 1 + "");//+1
        msg.SetMessage(list);
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage(msg);
    }

	/// <summary>
	/// 更新游戏数据UI显示
	/// </summary>
	public void UpdateUIStatus(string datetime){
		// An empty timestamp means an upload has just finished, so the local clock is shown in the
		// same yyyy-MM-dd HH:mm:ss layout instead.
		if (datetime == string.Empty) {
			System.DateTime current = System.DateTime.Now;
			string time = current.ToString ("yyyy-MM-dd HH:mm:ss");
			lab_datetime.GetComponent<UILabel>().text = time; 
		} else {
			lab_datetime.GetComponent<UILabel>().text = datetime; 
		}
        // Any call here, whatever the timestamp, marks cloud data as present and enables the
        // download button.
        HaveCloudData = true;
        //设置下载使用的名称
        btnDownload.GetComponent<UISprite>().spriteName = "bp- (5)";
        UIEventListener.Get(btnDownload).onClick = ClickDownload;
	}

	/// <summary>
	/// 更新付费版注册内容UI
	/// </summary>
	/// <param name="purchase">If set to <c>true</c> purchase.</param>
	public void UpdatePurchaseUIStatus(bool purchase){
		if (purchase) {
			lab_purchase.SetActive (true);
            lab_purchase.GetComponent<UILabel>().text = Localization.Get("k2151");//已付费购买
			// This static flag is the gate that ClickUpload checks before any upload.
			ItemPurchaseDispatcher.purchased = true;
        } else {
			lab_purchase.SetActive (true);
            lab_purchase.GetComponent<UILabel>().text = Localization.Get("k2150");//免费版
			// Only the free-version label becomes clickable. It leads to ClickPurchase.
			UIEventListener.Get(lab_purchase).onClick = ClickPurchase;
			ItemPurchaseDispatcher.purchased = false;
		}
	}

	/// <summary>
	/// 增加购买的存档记录
	/// </summary>
	public void ClickPurchase(GameObject go)
    {
        // Cancelling the dialog only logs a message. Nothing is sent to the server.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2155"), () =>
        {
			Debug.Log("付費版免費激活備份功能");
			CloudPurchaseSuccess();
        }, () =>
        {
			Debug.Log("False");
        });

    }

	private void CloudPurchaseSuccess(){

		string path1 = Paths.savePath + "Save/User/CloudKey.unity3d";
		// The CloudKey file is written only if it is absent, so an existing file keeps its
		// original device ID. The purchase record is sent to the server either way.
		if(!File.Exists(path1)){
			CloudKey cloud = new CloudKey ();
			cloud.deviceID = GlobeKEY.GetInstance.device_key;
			// The same zip encryption code is passed for both key arguments of Save2.
			SaveOrLoad.Save2 (path1, cloud, initClient.GetInstance().GetZipEncryptCode(),initClient.GetInstance().GetZipEncryptCode ());
		}
        UISingleton<Panel_DataOpt>.Instance.AddItemPurchase ();
	}

    public void ClickUpload(GameObject go)
    {
        if (!ItemPurchaseDispatcher.purchased)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2154"), null);
            return;
        }
        // Uploads are refused for three reasons: no purchase, an empty save directory, or a limit
        // reported by OpLimit. Each failed check returns before any request is sent.
        if (DataManager.I.Size() == 0)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2148"), null);//游戏存档目录为空
            return;
        }
		zipname = initClient.GetInstance().GetZipfileSubname() + UserDispatch.UserName;
        if (zipname == null)
        {
            Debug.LogWarning("返回登錄");
            return;
        }
        if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.Upload))
            return;
        // ClickUpload sets this to false and ClickDownload sets it to true. The code that handles
        // the SelectDiscardDevice reply can read it to choose between UploadGoOn and DownloadGoOn.
        isUpload = false;
        SelectDiscardDevice();//查询换设备浮标次数--通过上传/下载方式重启游戏

    }

    public void UploadGoOn()
    {
        Debug.Log("游戲存檔正在上傳到云服務器，請稍等！");
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2132"));//弹出"游戏数据正在上传到数据服务器"提示
        //压缩存档
        bool auth = SharpZip.ZipDirectory(Paths.savePath + "Save", Paths.savePath + string.Empty, zipname, true, initClient.GetInstance().GetZipEncryptCode());
        if (auth)
        {
            StartCoroutine(myUpload());
        }
    }


    public void ClickDownload(GameObject go)
    {
        Debug.Log("根據上傳時間判斷是否有存檔可以下載");
        if (HaveCloudData)
        {
            if(OpLimit.GetInstance.IsLimit(OpLimit.OpCode.Download))
                return;
            isUpload = true;
            SelectDiscardDevice();//查询换设备浮标次数--通过上传/下载方式重启游戏
        }
        else
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2138"), null);//游戏存档数据为空
            return;
        }
    }

    /// <summary>
    /// The download is named from the bare user name, while uploads use the subname-prefixed
    /// zipname set in ClickUpload.
    /// </summary>
    public void DownloadGoOn()
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2137"), () =>
        {
            zipname = UserDispatch.UserName;
            StartCoroutine(Download(initClient.GetInstance().GetDownloadURL(), zipname + ".zip"));
        }, () =>
        {
            Debug.Log("False");
        });
    }

    /// <summary>
    /// 下载游戏记录检测换设备次数是否超出限制
    /// 首次下载--生成设备浮标文件
    ///     若存在浮标文件--解析中设备浮标--检查本地设备浮标与云端设备浮标是否相同
    ///        相同--不作更改
    ///        不相同--有次数判断界面变化--允许则改设备浮标名称及次数(弹出提示框)否则退出游戏(弹出提示窗)
    ///     若不存在浮标文件--有次数判断界面变化--允许则生成浮标文件(弹出提示框)否则退出游戏(弹出提示窗)
    /// </summary>
    public bool CheckDeviceKeyFile()
    {
		//存在设备密匙解析浮标并判断是否与本地一致：一致则以加密方式判断是否与本地相同，倘若不相同改服务器记录；不一致则判断加密保存文件是否限制并修改
		if (File.Exists(Paths.savePath + "Save/User/DeviceKey.unity3d")) {
            var path = Paths.savePath + "Save/User/DeviceKey.unity3d";
            DeviceKey device;
            if (SaveOrLoad.Load2(path, false, out device, initClient.GetInstance().GetZipEncryptCode(),initClient.GetInstance().GetZipEncryptCode()) && device.verification == false)
            {
                // The test "greater than limit - 1" blocks once the count equals the limit. For
                // example, with a limit of 3, a count of 3 is blocked (3 > 2) and a count of 2 is
                // allowed.
                if (GameDataDispatch.gd_change_limit > initClient.GetInstance().GetDeviceLimit() - 1)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2144"), null);//换设备下载已达最大次数

                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2143"), () =>
                    {
                        GameDataUpdateByTransactionRequest(device.deviceID);                                                                                                                                                    
                    }, () =>
                    {
                        Debug.Log("False");
                    });
                }
                return false;
            }
        }
        else
		{
			if (GameDataDispatch.gd_change_limit > initClient.GetInstance().GetDeviceLimit() - 1) {
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2144"), null);//换设备下载已达最大次数
				return false;
			}
        }
        return true;
    }


    private void ShowQuitTips()
    {
        // Only the confirm button is given an action. Accepting it quits the application so the
        // game can restart on the unpacked save.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2136"), () =>
        {
            Application.Quit();
        });
    }

    private IEnumerator Download(string url, string filename)
    {
        // The file name is appended directly to the download URL, so the URL must already end
        // where the file name begins.
        WWW www = new WWW(url + filename);
        yield return www;
        // Only a finished request with no error is handled. On failure the coroutine ends quietly,
        // with no dialog.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            Debug.Log("下載完成");
            byte[] res = www.bytes;
            BinaryWriter bw = null;
            string path = Paths.savePath + filename;
            bw = new BinaryWriter(File.Create(path));
            bw.Write(res);
            bw.Flush();
            bw.Close();
            //解壓到指定目錄
            bool auth = SharpZip.UnZip(path, Paths.savePath + "Save", initClient.GetInstance().GetZipEncryptCode(), true);
            if (auth)
            {
                Debug.Log("解壓文件成功");
                //刪除下載的zip文件
                File.Delete(path);
                ShowQuitTips();
            }
            else
            {
                Debug.LogWarning("解壓文件失敗");
            }
        }
    }

    //该方法需要放到协程中执行
    private IEnumerator myUpload()
    {
        //从本地读取要上传的zip文件的数据
        string zipPath = Paths.savePath + zipname + ".zip";
        FileStream fs = File.OpenRead(zipPath);
        // The whole file is read into one buffer whose size is the file length cast to int.
        int len = (int)fs.Length;
        byte[] b = new byte[len];
        fs.Read(b, 0, len);

        //上传表单
        WWWForm form = new WWWForm();
        // The archive is sent in a form field named "zip", under its local file name.
        form.AddBinaryData("zip", b, zipname + ".zip", "multipart/form-data");
        WWW w = new WWW(initClient.GetInstance().GetUploadURL(), form);
        yield return w;
        if (w.error != null)
        {
            fs.Close();
            UploadResultHandler(false);
        }
        else if (w.text.Equals("OK"))
        {
            //上传成功
            fs.Close();
            fs.Dispose();
            File.Delete(zipPath);
            // A null game_date_id is taken to mean there has been no earlier upload, so a new
            // record is added. Otherwise only the last upload time is updated.
            if (GameDataDispatch.game_date_id == null)
            {
                AddGameData();
            }
            else
            {
                UpdateGameData();
            }
            UploadResultHandler(true);
        }
        else
        {
            fs.Close();
            UploadResultHandler(false);
        }
    }

    void UploadResultHandler(bool result)
    {
        // Only failure is handled here: it hides the tips and shows an error dialog. On success
        // nothing in this method changes the UI.
        if (!result)
        {
            GameUIControl.Instance.ShowTips(false, string.Empty);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2135"), null);
        }
    }

    void ClickNotice(GameObject go)
    {
        ObjNotice.SetActive(true);
    }

    void ClickBtnBack2(GameObject go)
    {
        ObjNotice.SetActive(false);
    }

    void ClickBtnBack(GameObject go)
    {
		// Back removes the panel object through GameUIControl rather than just hiding it.
		GameUIControl.Instance.DeletePanel (gameObject);
    }
}
