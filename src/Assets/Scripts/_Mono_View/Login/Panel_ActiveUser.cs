/*
 * Validates an email, a password and an activation code typed into three NGUI inputs, then sends
 * them to the server as one activation request. Each input's select handler stores the text and a
 * pass flag when focus leaves. The submit handler reads only these stored values. The back button
 * loads the login panel and removes this one once loading completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Panel_ActiveUser : UISingleton<Panel_ActiveUser> {
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject btnActiveUser;

    [SerializeField]
    private GameObject inputEmail;
    [SerializeField]
    private GameObject InputPsw1;
    [SerializeField]
    private GameObject InputActiveCode;

    [SerializeField]
    private GameObject warn_email;
    [SerializeField]
    private GameObject warm_psw1;
    [SerializeField]
    private GameObject warm_activecode2;

    /// <summary>
    /// Pass flags start false, so a field that was never focused and then left blocks submission
    /// even if it holds valid text.
    /// </summary>
    bool check_email = false;
    bool check_psw1 = false;
    bool check_activecode = false;

    string email_value;
    string psw1_value;
    string activecode_value;
    // Use this for initialization
    void Start () {
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnActiveUser).onClick = ClickBtnActiveUser;

        // onSelect fires with true when an input gains focus and false when it loses focus; each
        // handler hides its warning on focus and validates on blur.
        UIEventListener.Get(inputEmail).onSelect = process_email_status1;
        UIEventListener.Get(InputPsw1).onSelect = process_psw_status1;
        UIEventListener.Get(InputActiveCode).onSelect = process_activecode_status2;

    }

    private void ClickBtnActiveUser(GameObject go)
    {
        if (check_email && check_psw1 && check_activecode)
        {
            // A rate-limited attempt returns silently, with no tip shown and the form left as it
            // is.
            if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.ActiveUser))
            {
                return;
            }

            MsgFormart sendMsg = new MsgFormart();

            string uuidStr = initClient.GetInstance().GetUUID();
            sendMsg.SetUUID(uuidStr);
            sendMsg.SetType(1);
            sendMsg.SetArea(6);

            // Entries go in as password, email, activation code. Only their position tells them
            // apart in the list, so keep this order when changing the message.
            List<string> message = new List<string>();
            message.Add(psw1_value);
            message.Add(email_value);
            message.Add(activecode_value);

            sendMsg.SetMessage(message);
            GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
            TCPHandler.GetInstance.SendMessage(sendMsg);
        }
        else
        {
            Debug.Log("请正确填写信息");
        }
    }

    private void process_email_status1(GameObject raw_obj,bool status)
    {
        if (status)
        {
            warn_email.SetActive(false);
        }
        else
        {
            UIInput myInput = inputEmail.GetComponent<UIInput>();
            // The value is captured at blur time and kept for submission even when it fails the
            // check.
            email_value = myInput.value;
            bool status_check = Utils.EmailCheck(email_value);
            if (!status_check)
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
    private void process_psw_status1(GameObject raw_obj, bool status)
    {
        if (status)
        {
            warm_psw1.SetActive(false);
        }
        else
        {
            UIInput myInput = InputPsw1.GetComponent<UIInput>();
            // Each blur overwrites both the stored value and the flag, so a field that once passed
            // and later fails blocks sending again.
            psw1_value = myInput.value;
            bool result = Utils.isNumAndEnch(psw1_value);
            if(result)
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
    private void process_activecode_status2(GameObject raw_obj, bool status)
    {
        if (status)
        {
            warm_activecode2.SetActive(false);
        }
        else
        {
            UIInput myInput = InputActiveCode.GetComponent<UIInput>();
            activecode_value = myInput.value;

            
            bool result = Utils.isNum(activecode_value);
            // The length is counted after trimming, while the digit check sees the raw text, and
            // both must pass; for example "12345" fails on length.
            int len = activecode_value.Trim().Length;

            if (result && len == 6)
            {
                Debug.Log("激活碼符合");
                check_activecode = true;
            }
            else
            {
                Debug.Log("您輸入的激活碼格式不正確");
                check_activecode = false;
                warm_activecode2.SetActive(true);
            }
        }

    }

    private void ClickBtnBack(GameObject go)
    {
        // The panel is deleted only in the load callback, after the login panel is ready.
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, gu =>
        {
            GameUIControl.Instance.DeletePanel(this.gameObject);
        });
    }
    

    
}
