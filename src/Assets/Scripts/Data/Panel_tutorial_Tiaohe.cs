/*
 * Runs a two-step guide that ends by opening the backpack. A caller starts it with PlayTutorial
 * and an optional callback. FirstStep masks the main panel's show button, and a click opens it;
 * after a 0.7 second coroutine, SecondStep masks entry 6 of verList. That click loads the backpack
 * with OpenBPrec set, shows the money panel once the backpack has loaded, and closes. Without a
 * main panel, the guide closes at once and the callback still runs.
 */
using UnityEngine;
using System.Collections;
public class Panel_tutorial_Tiaohe : MonoBehaviour
{
    //主根节点
    [SerializeField] private GameObject root;
    //遮罩预设
    [SerializeField] private GameObject ui_filter;
    [SerializeField] private GameObject ClickPanel;
    [SerializeField] private GameObject sp_finger;
    [SerializeField] private GameObject bg;
    [SerializeField] private GameObject sp_teachers_head;
    [SerializeField] private UILabel labTips;
    [SerializeField] private GameObject sp_tipsBG;
    [SerializeField] private System.Action CallBack;

    public static Panel_tutorial_Tiaohe Instance
    {
        get; private set;
    }
    void Awake()
    {
        // Only bg and this object are hidden here; root keeps whatever state the prefab gives it.
        Instance = this;
        bg.SetActive(false);
        this.gameObject.SetActive(false);
    }
    public void PlayTutorial(System.Action CallBack = null)
    {
        this.CallBack = CallBack;
        this.gameObject.SetActive(true);
        FirstStep();
    }
    UIFilter uifileter;
    private void FirstStep()
    {
        if(Panel_Main.Instance != null)
        {
            // The mask is created once here and reused by SecondStep, which only toggles it and
            // retargets it.
            uifileter = ((GameObject)NGUITools.AddChild(root,ui_filter)).GetComponent<UIFilter>();
            uifileter.UpdatePanel(Panel_Main.Instance.btnShow.GetComponent<UIWidget>());
            sp_finger.SetActive(true);
            sp_finger.transform.localPosition = new Vector3(470,198);
            ClickPanel.SetActive(true);
            sp_teachers_head.transform.localPosition = new Vector3(sp_teachers_head.transform.localPosition.x,86,sp_teachers_head.transform.localPosition.z);
            sp_teachers_head.SetActive(true);
            labTips.text = Localization.Get("k1814");
            UIEventListener.Get(ClickPanel).onClick = delegate(GameObject go){
                UIEventListener.Get(ClickPanel).onClick = null;
                uifileter.gameObject.SetActive(false);
                bg.SetActive(true);
                sp_teachers_head.SetActive(false);
                sp_finger.SetActive(false);
                Panel_Main.Instance.OnClickBtnShow();
                // The coroutine runs on this component, so SecondStep only fires if the GameObject
                // stays active for the full 0.7 seconds.
                StartCoroutine(SetMethodPause(0.7f, SecondStep));
            };        
        }
        else
        {
            Debug.LogWarning("主界面UI并不存在");
            this.Close();
        }
    }
    private void SecondStep()
    {
        sp_finger.SetActive(true);
        sp_finger.transform.localPosition = new Vector3(-370,198);
        // Assumes verList has at least seven entries.
        uifileter.UpdatePanel(Panel_Main.Instance.verList[6].GetComponent<UIWidget>());
        bg.SetActive(false);
        uifileter.gameObject.SetActive(true);
        sp_teachers_head.SetActive(true);
        labTips.text = Localization.Get("k1815");
        ClickPanel.SetActive(true);

        //点击后 完成教程
        UIEventListener.Get(ClickPanel).onClick = delegate (GameObject go) {
            UIEventListener.Get(ClickPanel).onClick = null;
            bg.SetActive(true);
            uifileter.gameObject.SetActive(false);
            sp_teachers_head.SetActive(false);
            sp_finger.SetActive(false);
            // The flag is set before the load is requested, so it is already in place when the
            // backpack loads.
            Panel_Backpack.OpenBPrec = true;
            GameUIControl.Instance.LoadUINP(GameUIType.Panel_Backpack, gg =>
            {
                UISingleton<Panel_Money>.Instance.Show(true);
            });
            // Close does not wait for the load callback, so the caller's callback can run before
            // the backpack or money panel appears.
            Close();
        };
    }
    /// <summary>
    /// Delays method by t seconds of scaled time.
    /// </summary>
    IEnumerator SetMethodPause(float t,System.Action method)
    {
        yield return new WaitForSeconds(t);
        method();
    }

    void Close()
    {
        // Clears the static accessor, deletes this panel, then runs the optional callback.
        Instance = null;
        GameUIControl.Instance.DeletePanel(this.gameObject);
        if (CallBack != null)
            CallBack();
    }

}
