// Stand-in for NGUI's UIButton: keeps isEnabled and runs its onClick list when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    bool buttonEnabled = true;

    public bool isEnabled { get { return enabled && buttonEnabled; } set { buttonEnabled = value; } }

    /// <summary>The click message (UICamera.Notify(go, "OnClick", null)): runs the onClick list.</summary>
    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
