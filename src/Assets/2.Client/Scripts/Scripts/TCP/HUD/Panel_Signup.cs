/*
 * Account sign-up panel with email, password and confirm-password fields. Each field is checked
 * when it loses focus, and the check sets a flag and may show a warning. ClickSingUp sends a
 * sign-up message over TCP only when all three flags are true. The Back button loads the login
 * panel and deletes this panel once loading is done; the notice buttons show and hide a notice
 * object.
 */
using System.Collections.Generic;
using UnityEngine;


public class Panel_Signup : UISingleton<Panel_Signup>
{
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject btnSingUp;

    [SerializeField]
    private GameObject inputEmail;
    [SerializeField]
    private GameObject InputPsw1;
    [SerializeField]
    private GameObject InputPsw2;

    [SerializeField]
    private GameObject warn_email;
    [SerializeField]
    private GameObject warm_psw1;
    [SerializeField]
    private GameObject warm_psw2;

    [SerializeField]
    private GameObject btnNotice;
    [SerializeField]
    private GameObject ObjNotice;

    [SerializeField]
    private GameObject btnBack2;



    /// <summary>
    /// These flags change only in the focus handlers, so a field that was never focused and then
    /// left stays false.
    /// </summary>
    bool check_email = false;
    bool check_psw1 = false;
    bool check_psw2 = false;

    string email_value = null;
    string psw1_value = null;

    void Start()
    {
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnSingUp).onClick = ClickSingUp;
        UIEventListener.Get(inputEmail).onSelect = process_email_status1;
        UIEventListener.Get(InputPsw1).onSelect = process_psw_status1;
        UIEventListener.Get(InputPsw2).onSelect = process_psw_status2;
        UIEventListener.Get(btnNotice).onClick = ClickNotice;
        UIEventListener.Get(btnBack2).onClick = ClickBtnBack2;
    }

    //注册按钮
    void ClickSingUp(GameObject go)
    {
        if (check_email && check_psw1 && check_psw2)
        {
            // If IsLimit reports true for the sign-up operation, the click does nothing.
            if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.Sign))
            {
                return;
            }

            // init runs before device_key is read.
            GlobeKEY.GetInstance.init();
            var device_Id = GlobeKEY.GetInstance.device_key;
            var device_name = SystemInfo.deviceModel;
            var system_Type = SystemInfo.operatingSystem;


            MsgFormart mms = new MsgFormart();
            mms.SetUUID(initClient.GetInstance().GetUUID());
            mms.SetType(1);     //是谁的消息
            mms.SetArea(2);     //哪个区

            // The message body is an ordered list: password, email, device key, device model,
            // operating system, then client language. Changing the order changes the message
            // layout.
            List<string> list = new List<string>();
            list.Add(psw1_value);
            list.Add(email_value);
            list.Add(device_Id);
            list.Add(device_name);
            list.Add(system_Type);
            list.Add(initClient.GetInstance().GetClientLanguage());

            mms.SetMessage(list);


            // A waiting tip is shown before the message is sent; hiding it is not handled in this
            // class.
            GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
            TCPHandler.GetInstance.SendMessage(mms);
        }
        else
        {
            Debug.Log("请正确填写信息");
        }
    }

    //確認輸入的email
    void process_email_status1(GameObject raw_obj, bool status)
    {
        // A status of true means the field gained focus, so its warning is hidden. False means it
        // lost focus, so its current text is checked.
        if (status)
        {
            warn_email.SetActive(false);
        }
        else
        {
            UIInput _i = inputEmail.GetComponent<UIInput>();
            email_value = _i.value;

            bool ec = Utils.EmailCheck(email_value);
            if (ec == false)
            {
                Debug.Log("您输入的邮箱地址不合法");
                warn_email.SetActive(true);
                check_email = false;
            }
            else
            {
                check_email = true;
            }
        }
    }

    void process_psw_status1(GameObject raw_obj, bool status)
    {
        if (status)
        {
            warm_psw1.SetActive(false);
        }
        else
        {
            UIInput _i = InputPsw1.GetComponent<UIInput>();
            psw1_value = _i.value;

            // isNumAndEnch decides validity here; the value is also kept in psw1_value for the
            // confirm check and for the message.
            if (Utils.isNumAndEnch(psw1_value))
            {
                Debug.Log("符合");
                check_psw1 = true;
            }
            else
            {
                Debug.Log("密码长度6位到16位数并且必须是数字和字母组合");
                warm_psw1.SetActive(true);
                check_psw1 = false;
            }
        }
    }

    void process_psw_status2(GameObject raw_obj, bool status)
    {
        if (status)
        {
            warm_psw2.SetActive(false);
        }
        else
        {
            UIInput _i = InputPsw2.GetComponent<UIInput>();
            string value = _i.value;

            // The comparison uses psw1_value as it was when the first field last lost focus.
            // Editing the first password later does not update check_psw2.
            if (psw1_value != value)
            {
                Debug.Log("您输入的两次密码不匹配");
                warm_psw2.SetActive(true);
                check_psw2 = false;
            }
            else
            {
                check_psw2 = true;
            }
        }
    }

    //返回
    void ClickBtnBack(GameObject go)
    {
        // The login panel is loaded first. This panel is deleted only in the load callback.
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, (gu) =>
        {
            GameUIControl.Instance.DeletePanel(gameObject);
        });
    }

    void ClickNotice(GameObject go)
    {
        ObjNotice.SetActive(true);
    }

    void ClickBtnBack2(GameObject go)
    {
        ObjNotice.SetActive(false);
    }

}
