/*
 * Drives a login panel: it restores a saved account into the email and password inputs, validates
 * each input when it loses focus, and sends a login request over TCP only when both inputs passed.
 * Two flags, check_email and check_psw, carry the validation state. They are set by the focus
 * handlers or by OnOpen, and read by the login button. The other buttons swap this panel for
 * another one. UpdateDeviceRequest builds a separate device-info message in the same message
 * format.
 */
using UnityEngine;
using System.Collections.Generic;
using cmd;

public class Panel_Login2 : UISingleton<Panel_Login2>
{
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject btnSignup;
    [SerializeField]
    private GameObject btnResetPsw;
    [SerializeField]
    private GameObject btnActiveUser;
    [SerializeField]
    private GameObject btnLogin;

    [SerializeField]
    private GameObject inputEmail;

    [SerializeField]
    private GameObject InputPsw;

    [SerializeField]
    private GameObject warn_email;
    [SerializeField]
    private GameObject warm_psw;

    /// <summary>
    /// Both flags start false. Login stays blocked until a focus-loss check passes or OnOpen
    /// restores a saved, non-empty account.
    /// </summary>
    private bool check_email;
    private bool check_psw;


    // Use this for initialization
    void Start()
    {
        // NGUI's UIEventListener routes clicks and focus changes on these objects to the handlers
        // below.
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnSignup).onClick = ClickBtnSignup;
        UIEventListener.Get(btnResetPsw).onClick = ClickBtnResetPsw;
        UIEventListener.Get(btnActiveUser).onClick = ClickBtnActiveUser;
        UIEventListener.Get(btnLogin).onClick = ClickBtnLogin;
        UIEventListener.Get(this.inputEmail).onSelect = process_email_status1;
        UIEventListener.Get(this.InputPsw).onSelect = process_psw_status1;
    }

    public void OnOpen()
    {
        string FilePath = Paths.savePath + "Save/User/" + "UserAccount" + ".unity3d";

        UserAccount currentUserAccount;
         
        // The same zip-encrypt code is passed as both key arguments. On success the stored account
        // fills currentUserAccount.
        if (SaveOrLoad.Load2<UserAccount>(FilePath, false, out currentUserAccount, initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode()))
        {
            // A restored account skips the focus validators, so both flags are set true directly.
            if (currentUserAccount.account != string.Empty)
            {
                this.inputEmail.GetComponent<UIInput>().value = currentUserAccount.account;
                this.InputPsw.GetComponent<UIInput>().value = currentUserAccount.psw;

                check_email = true;
                check_psw = true;
            }           
		}
        else
        {
            // When the load fails, an empty account is written out so the file exists for the next
            // load.
            currentUserAccount = new UserAccount();
            SaveOrLoad.Save2(FilePath, currentUserAccount, initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode());
        }

    }

    void ClickBtnLogin(GameObject go)
    {
        // The flags hold the result of the last validation, not a fresh check of the current text.
        if(check_email && check_psw)
        {
            start_signin();
        }else
        {
            Debug.Log("請正確填寫信息");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2121"), null);
        }
    }

    private void start_signin()
    {
        // When the login operation is limited, this returns silently with no message sent and no
        // tip shown.
        if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.Login)) { return; }

        MsgFormart _msgFormat = new MsgFormart();
        _msgFormat.SetUUID(initClient.GetInstance().GetUUID());
        _msgFormat.SetType((int)MsgFormart.MainType.User);
        _msgFormat.SetArea((int)L_MainCmdID.CS_USER_LOGIN);

        // The payload is positional: index 0 is the email and index 1 is the password, read from
        // the inputs at send time.
        List<string> msg = new List<string>();
        msg.Add(this.inputEmail.GetComponent<UIInput>().value);
        msg.Add(this.InputPsw.GetComponent<UIInput>().value);

        _msgFormat.SetMessage(msg);

        // The waiting tip is shown before sending. This method never hides it.
        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage(_msgFormat);
    }

    public void UpdateDeviceRequest()
    {
        string cid = SystemInfo.deviceUniqueIdentifier;
        string deviceName = SystemInfo.deviceModel;
        string systemName = SystemInfo.operatingSystem;

        MsgFormart _msgFormat = new MsgFormart();
        _msgFormat.SetUUID(initClient.GetInstance().GetUUID());
        _msgFormat.SetType((int)MsgFormart.MainType.User);
        _msgFormat.SetArea((int)L_MainCmdID.CS_USER_UPDATE_DEVICE);

        // The payload order is device identifier, model, operating system, then the current
        // UserDispatch.UserID.
        List<string> msg = new List<string>();
        msg.Add(cid);
        msg.Add(deviceName);
        msg.Add(systemName);
        msg.Add(UserDispatch.UserID);


        _msgFormat.SetMessage(msg);

        GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
        TCPHandler.GetInstance.SendMessage(_msgFormat);
    }

    void process_email_status1(GameObject raw_obj, bool status)
    {
        // NGUI passes status true when the input gains focus: the warning is hidden while editing.
        // On focus loss the current text is validated.
        if (status)
        {
            this.warn_email.SetActive(false);
        }
        else
        {
            var input = this.inputEmail.GetComponent<UIInput>();
            string strInput = input.value;
            var ret = Utils.EmailCheck(strInput);
            if (!ret)
            {
                Debug.Log("您输入的邮箱地址不合法");
                this.warn_email.SetActive(true);
                // A failed check also clears any earlier pass, so an edit can revoke permission to
                // log in.
                check_email = false;
            }else
            {
                check_email = true;
            }
        }
    }

    void process_psw_status1(GameObject raw_obj, bool status)
    {
        if (status)
        {
            this.warm_psw.SetActive(false);
        }
        else
        {
            var input = this.InputPsw.GetComponent<UIInput>();
            string strInput = input.value;
            // Only Utils.isNumAndEnch decides validity here. A rejection shows the warning and
            // blocks login.
            if (Utils.isNumAndEnch(strInput))
            {
                Debug.Log("符合");
                check_psw = true;
            }
            else
            {
                Debug.Log("密码长度6位到16位数并且必须是数字和字母组合");
                this.warm_psw.SetActive(true);
                check_psw = false;
            }

        }
    }

    void ClickBtnBack(GameObject go)
    {
        GameUIControl.Instance.DeletePanel(this.gameObject);
    }

    void ClickBtnSignup(GameObject go)
    {
        // This panel is deleted only in the load callback, so it stays on screen until the target
        // panel has loaded.
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Signup, (GameObject gu) =>
        {
            GameUIControl.Instance.DeletePanel(this.gameObject);
        });

    }

    void ClickBtnResetPsw(GameObject go)
    {
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_ResetPsw, (GameObject gu) =>
        {
            GameUIControl.Instance.DeletePanel(this.gameObject);
        });
    }

    void ClickBtnActiveUser(GameObject go)
    {
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_ActiveUser, (GameObject gu) =>
        {
            GameUIControl.Instance.DeletePanel(this.gameObject);
        });
    }
}
