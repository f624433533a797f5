using System;
using UnityEngine;

public class UIConfirmationBox : UISingleton<UIConfirmationBox>
{
    [SerializeField]
    GameObject  btnAccept;
    [SerializeField]
    GameObject  btnCancel;
    [SerializeField]
    UILabel     labBody;
    [SerializeField]
    UILabel     labAccept;
    [SerializeField]
    UILabel     labCancel;
    Action      _onAccept;
    Action      _onCancel;

    /// <summary>
    /// These are localization keys for the default accept and cancel labels.
    /// </summary>
    const string ATips = "k8008";
    const string CTips = "k8007";

    Vector3 left;
    Vector3 right;

    public GameObject BtnAccept
    {
        get
        {
            return btnAccept;
        }
    }

    /// <summary>
    /// This is false once root is destroyed or hidden.
    /// </summary>
    public bool opening
    {
        get { return root != null && root.activeSelf; }
    }

    void Awake()
    {
        UIEventListener.Get(btnAccept).onClick = ClickBtnAccept;
        UIEventListener.Get(btnCancel).onClick = ClickBtnCancel;

        // The box starts hidden until a Show overload runs.
        root.SetActive(false);

        // With two buttons, each sits 100 units to one side of centre.
        left = Vector3.left * 100f;
        right = Vector3.right * 100f;
    }

    private void ReleaseAndClose()
    {
        _onAccept = null;
        _onCancel = null;
        if (root != null)
        {
            root.SetActive(false);
        }
    }

    /// <summary>
    /// 显示确认框。
    /// </summary>
    /// <param name="body">提示正文</param>
    /// <param name="onAccept">确定回调</param>
    public void Show(string body, Action onAccept = null)
    {
        // Only the accept callback is replaced, and cancel stays hidden.
        _onAccept = onAccept;
        labBody.text = body;
        labCancel.text = Localization.Get(CTips);
        labAccept.text = Localization.Get(ATips);

        btnCancel.SetActive(false);
        btnAccept.SetActive(true);
        // A lone accept button is centred.
        btnAccept.transform.localPosition = Vector3.zero;

        root.SetActive(true);
    }

    /// <summary>
    /// 显示确取消认框。
    /// </summary>
    /// <param name="body">提示正文</param>
    /// <param name="onAccept">确定回调</param>
    /// <param name="onCancel">取消回调</param>
    public void Show(string body, Action onAccept, Action onCancel)
    {
        // Calling Show while open replaces the pending callbacks, and the old ones are never
        // invoked.
        _onCancel = onCancel;
        _onAccept = onAccept;
        labBody.text = body;
        labCancel.text = Localization.Get(CTips);
        labAccept.text = Localization.Get(ATips);

        btnCancel.SetActive(true);
        btnAccept.SetActive(true);

        btnCancel.transform.localPosition = left;
        btnAccept.transform.localPosition = right;

        root.SetActive(true);
    }

    /// <summary>
    /// 显示确取消认框。
    /// </summary>
    /// <param name="body">提示正文</param>
    /// <param name="accept">确定文字</param>
    /// <param name="cancel">取消文字</param>
    /// <param name="onAccept">确定回调</param>
    /// <param name="onCancel">取消回调</param>
    public void Show(string body, string accept, string cancel,
                     Action onAccept, Action onCancel = null)
    {
        _onCancel = onCancel;
        _onAccept = onAccept;
        labBody.text = body;
        labCancel.text = cancel;
        labAccept.text = accept;

        btnCancel.SetActive(true);
        btnAccept.SetActive(true);

        btnCancel.transform.localPosition = left;
        btnAccept.transform.localPosition = right;

        root.SetActive(true);
    }

    /// <summary>
    /// 显示确取消认框。
    /// <para>按钮只有确定。</para>
    /// </summary>
    /// <param name="body">提示正文</param>
    /// <param name="accept">确定文字</param>
    /// <param name="onAccept">确定回调</param>
    public void Show(string body, string accept, Action onAccept)
    {
        // labCancel is left unchanged because the cancel button is hidden.
        _onAccept = onAccept;
        labBody.text = body;
        labAccept.text = accept;

        btnCancel.SetActive(false);
        btnAccept.SetActive(true);
        btnAccept.transform.localPosition = Vector3.zero;

        root.SetActive(true);
    }

    void ClickBtnAccept(GameObject go)
    {
        // The callback is copied before ReleaseAndClose clears it. That lets the callback call
        // Show again without the new box being closed or its callbacks cleared afterwards.
        Action accept = _onAccept;
        ReleaseAndClose();
        if (accept != null)
        {
            accept();
        }
    }

    void ClickBtnCancel(GameObject go)
    {
        // The callback is copied before clearing for the same reason as accept.
        Action cancel = _onCancel;
        ReleaseAndClose();
        if (cancel != null)
        {
            cancel();
        }
    }

    void OnDestroy()
    {
        btnAccept = null;
        btnCancel = null;
        labBody = null;
        _onCancel = null;
        _onAccept = null;
        _instance = null;
    }
}
