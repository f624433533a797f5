using UnityEngine;

// A tip line of Panel_GetAwards: hidden until its turn, shows its text while its tween plays, then goes.
public class UITips_panel : MonoBehaviour
{
    public UILabel lab_Content;
    public UITweener tween;

    private EventDelegate onClose;

    public void SetContent(string text, EventDelegate onClose)
    {
        lab_Content.text = text;
        this.onClose = onClose;
        tween.SetOnFinished(Close);
        gameObject.SetActive(false);
    }

    void Close()
    {
        onClose.Execute();
        Destroy(gameObject);
    }
}
