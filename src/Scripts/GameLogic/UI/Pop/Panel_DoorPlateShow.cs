/*
 * Plate panel with a label, sprite and two tweens; SetLab sets the text and runs the callback when
 * the alpha tween finishes, and Reset rewinds both tweens.
 */
using UnityEngine;
using System;

public class Panel_DoorPlateShow : UISingleton<Panel_DoorPlateShow>
{
    [SerializeField]
    private UILabel lab;

    public UISprite root_sp;

    public TweenAlpha ta;
    public TweenPosition tp;

    public void SetLab(string content, Action callBack)
    {
        lab.text = content;
        ta.SetOnFinished(callBack.Invoke);
    }


    public void Reset()
    {
        ta.ResetToBeginning();
        tp.ResetToBeginning();
    }
   
}
