/*
 * Shows an update prompt whose body text is set by ShowReleaseNote. Start wires the two buttons:
 * update opens a fixed external address and leaves the prompt open. Continue deletes the prompt
 * and loads the update notice panel. When the notice is accepted, it shows the start panel's game
 * button and deletes the notice.
 */
using UnityEngine;

public class Panel_UpdateTips : UISingleton<Panel_UpdateTips>
{
    [SerializeField] private GameObject btnUpdate;
    [SerializeField] private GameObject btnContinue;

    [SerializeField] private UILabel lab_body;


    private void Start()
    {
        UIEventListener.Get(btnUpdate).onClick = ClickBtnUpdate;
        UIEventListener.Get(btnContinue).onClick = ClickBtnContinue;

    }


    public void ShowReleaseNote(string txt)
    {
        lab_body.text = txt;
    }

    private void ClickBtnUpdate(GameObject go)
    {
        string url = @"https://play.google.com/store/apps/details?id=com.example.game";
        Application.OpenURL(url);
    }

    private void ClickBtnContinue(GameObject dd)
    {

        // This panel is deleted first, and the lambdas below use no field of it, so the rest of
        // the flow needs nothing this panel owns.
        GameUIControl.Instance.DeletePanel(GameUIType.Panel_UpdateTips);
        System.Action clickAccept = () =>
        {
            UISingleton<Panel_Start>.Instance.ShowGameBtn();
            GameUIControl.Instance.DeletePanel(GameUIType.pnl_update_notice);
        };

        System.Action<GameObject> eea = go =>
        {
            UIUpdateNotice com = go.GetComponent<UIUpdateNotice>();
            // Open receives clickAccept, so accepting the notice shows the game button and then
            // removes the notice panel itself.
            com.Open(clickAccept);
        };
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_update_notice, eea);

    }

}
