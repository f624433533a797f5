/*
 * Runs a one-time guided tutorial through the main panel and the mall. Check skips it when the
 * saved flag is set; otherwise it loads this panel and waits until Awake has set Instance. It then
 * waits until no battle is running and the main panel is visible before PlayTutorial starts. Four
 * steps chain through ClickPanel handlers and waits: each retargets the shared mask, finger and
 * tip text, and on click triggers the real button before waiting for the next screen state. Only
 * Close invokes the callback that sets the flag, so a run that never reaches Close is offered
 * again on the next Check.
 */
using UnityEngine;
public class Panel_tutorial_Learner : MonoBehaviour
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

    public static Panel_tutorial_Learner Instance
    {
        get; private set;
    }
    void Awake()
    {
        // Check's findUI wait depends on this assignment; everything starts hidden, and findUIEnd
        // re-enables root.
        Instance = this;
        this.gameObject.SetActive(false);
        bg.SetActive(false);
        root.SetActive(false);
    }

    public static void Check()
    {
        if (DataManager.I.currData.IsFirstPlayTutorial_Learner == true)
            return;

        //一条由委任连接的播放教学步骤
        System.Action tutorialEnd = () => {
            DataManager.I.currData.IsFirstPlayTutorial_Learner = true;
        };
        //播放教学
        System.Action playTutorial = () => {
            Instance.PlayTutorial(tutorialEnd);
        };

        // The tutorial must not start over a battle or a hidden main panel, so both conditions are
        // polled until they hold together.
        System.Func<bool> battleEnd = () => {
            return !MonoSingleton<BattleMgr>.Instance.battling && Panel_Main.Instance != null && !Panel_Main.Instance.IsHide();
        };


        System.Action findUIEnd = () => {
            Instance.root.SetActive(true);
            //“等待战斗结束”执行“播放教学”
            LogicHelper.WaitUntil(battleEnd, playTutorial);
        };
        //查找UI条件
        System.Func<bool> findUI = () => {
            return Instance != null;
        };
        //打开界面
        System.Action<UnityEngine.GameObject> a = (go) => {
            //等待查找UI，执行“查找UI结束后要执行的方法”
            LogicHelper.WaitUntil(findUI, findUIEnd);
        };

        // The load callback only starts the wait chain; nothing is shown until Instance exists and
        // battleEnd is true.
        GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_tutorial_Learner, a);
    }
    /// <summary>
    /// Created once in FirstStep from the ui_filter prefab under root, and reused by every later
    /// step, which only toggles it and retargets it with UpdatePanel.
    /// </summary>
    UIFilter uifileter;
    private void PlayTutorial(System.Action CallBack = null)
    {
        root.SetActive(true);
        this.gameObject.SetActive(true);
        this.CallBack = CallBack;
        //展开主界面按钮
        Panel_Main.Instance.TryFolding(true);
        FirstStep();
    }

    private void FirstStep()
    {
        // A later step called before this one would hit a null mask, so the step order is fixed.
        uifileter = NGUITools.AddChild(root, ui_filter).GetComponent<UIFilter>();
        uifileter.gameObject.SetActive(true);
        sp_teachers_head.transform.localPosition = new Vector3(sp_teachers_head.transform.localPosition.x, 86, sp_teachers_head.transform.localPosition.z);

        ClickPanel.SetActive(true);
        uifileter.UpdatePanel(Panel_Main.Instance.btnShow.GetComponent<UIWidget>());
        sp_teachers_head.SetActive(true);
        labTips.text = Localization.Get("k8361");
        sp_finger.transform.localPosition = new Vector3(470, 198);
        // The handler clears itself so a second click cannot replay the step. The wait for the
        // folding animation to finish lets SecondStep mask the button at its settled position.
        UIEventListener.Get(ClickPanel).onClick = delegate (GameObject go) {
            Panel_Main.Instance.OnClickBtnShow();
            uifileter.gameObject.SetActive(false);
            sp_teachers_head.SetActive(false);
            bg.SetActive(true);
            UIEventListener.Get(ClickPanel).onClick = null;
            ClickPanel.SetActive(false);

            LogicHelper.WaitUntil(
                () => { return !Panel_Main.Instance.PlayingFoldingAnim(); },
                SecondStep);
        };        
    }
    /// <summary>
    /// 关于商店的步听
    /// </summary>
    private void SecondStep()
    {
        ClickPanel.SetActive(true);
        bg.SetActive(false);
        uifileter.gameObject.SetActive(true);
        sp_teachers_head.SetActive(true);
        labTips.text = Localization.Get("k8362");
        sp_finger.transform.localPosition = new Vector3(370, sp_finger.transform.localPosition.y, sp_finger.transform.localPosition.z);
        // Assumes verList has at least one entry.
        uifileter.UpdatePanel(Panel_Main.Instance.verList[0].GetComponent<UIWidget>());
        UIEventListener.Get(ClickPanel).onClick = delegate (GameObject go) {
            UIEventListener.Get(ClickPanel).onClick = null;
            uifileter.gameObject.SetActive(false);
            sp_finger.SetActive(false);
            bg.SetActive(true);
            sp_teachers_head.SetActive(false);
            ClickPanel.SetActive(false);
            Panel_Main.Instance.OnClickBtnMall();

            // ThirdStep reads Panel_Mall.Instance directly, so it runs only once the mall has set
            // it.
            LogicHelper.WaitUntil(
                ()=> { return Panel_Mall.Instance != null; },
                ThirdStep );
        };
    }
    /// <summary>
    /// Scrolls sv so target lands at the clip center minus offset. The center is the midpoint of
    /// opposite corners 0 and 2, and both points are taken into panel-local space. Axes the view
    /// cannot scroll along are zeroed, as is z. Moving the panel by minus the offset and clipOffset
    /// by plus it keeps the clip window fixed while the content shifts. Example: target 200 above
    /// center, vertical only, offset (0,-125): localOffset.y = 75, so the target ends 125 above
    /// center.
    /// </summary>
    void AlignTarget(Transform target,UIScrollView sv, Vector3 offset)
    {
        Vector3[] corners = sv.panel.worldCorners;
        var v = (corners[2] + corners[0]) * 0.5f;

        var t = sv.panel.cachedTransform;
        var panelCenterLocal = t.InverseTransformPoint(target.position);
        var objectCenterLocal = t.InverseTransformPoint(v);
        var localOffset = panelCenterLocal - objectCenterLocal;
        if (!sv.canMoveHorizontally) localOffset.x = 0f;
        if (!sv.canMoveVertically) localOffset.y = 0f;
        localOffset.z = 0f;
        localOffset += offset;

        t.localPosition = t.localPosition - localOffset;
        var co = sv.panel.clipOffset;
        co.x += localOffset.x;
        co.y += localOffset.y;
        sv.panel.clipOffset = co;
    }
    void ThirdStep()
    {
        sp_finger.SetActive(true);
        sp_finger.transform.localPosition = new Vector3(178, 81);
        ClickPanel.SetActive(true);
        sp_teachers_head.SetActive(true);
        sp_teachers_head.transform.localPosition = new Vector3(sp_teachers_head.transform.localPosition.x, -205, sp_teachers_head.transform.localPosition.z);
        labTips.text = Localization.Get("k8363");
        // The mask targets the mall button returned by ShowMainPageWhenClose.
        var fox = Panel_Mall.Instance.ShowMainPageWhenClose().btn_SelectedExquisiteGoods;
        uifileter.UpdatePanel(fox.GetComponent<UIWidget>());
        bg.SetActive(false);
        uifileter.gameObject.SetActive(true);
        UIEventListener.Get(ClickPanel).onClick = delegate (GameObject go) {
            Panel_Mall.Instance.OnClickBtnSelectedExquisiteGoods();
            uifileter.gameObject.SetActive(false);
            sp_finger.SetActive(false);
            bg.SetActive(true);
            ClickPanel.SetActive(false);
            sp_teachers_head.SetActive(false);
            UIEventListener.Get(ClickPanel).onClick = null;
            // A fixed 0.3 second delay, not a condition, gives the mall time to switch pages
            // before FourthStep looks up the item.
            LogicHelper.WaitForSeconds(FourthStep, 0.3f);
        };

    }
    void FourthStep()
    {
        uifileter.gameObject.SetActive(true);
        sp_finger.SetActive(true);
        bg.SetActive(false);
        sp_teachers_head.SetActive(true);
        labTips.text = Localization.Get("k8364");
        sp_finger.transform.localPosition = new Vector3(-405, -28);
        // A null result falls through to Close, which still runs the callback, so the flag is set
        // even though the last step is skipped.
        var mitem =Panel_Mall.Instance.GetMallItem(3033, Mall.GroupType.Boutique);
        if (mitem != null)
        {
            // The item is scrolled into view before masking, so UpdatePanel sees its shifted
            // position.
            AlignTarget(mitem.transform, Panel_Mall.Instance.scrollView, new Vector3(0, -125, 0));

            uifileter.UpdatePanel(mitem.GetComponent<UIWidget>());
            var aa = uifileter.transform.localPosition;
            uifileter.transform.localPosition = aa;

            ClickPanel.SetActive(true);
            // Either the click panel or the tips background ends the tutorial; each clears its own
            // handler.
            UIEventListener.Get(ClickPanel).onClick = delegate (GameObject go) {
                UIEventListener.Get(ClickPanel).onClick = null;
                Close();
            };
            UIEventListener.Get(sp_tipsBG).onClick =
                (go) =>
                {
                    UIEventListener.Get(sp_tipsBG).onClick = null;
                    Close();
                };
        }
        else
        {
            Debug.LogWarning("找不到正确的ITem");
            Close();
        }
       
    }




    void Close()
    {
        // Clearing Instance keeps the static accessor from pointing at the deleted panel; the
        // callback runs after deletion.
        Instance = null;
        GameUIControl.Instance.DeletePanel(this.gameObject);
        if(CallBack!=null)
            CallBack();
    }

}
