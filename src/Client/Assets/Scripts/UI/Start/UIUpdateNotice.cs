using System;
using UnityEngine;

// The notice / about window (pnl_update_notice): its accept button calls back the opener.
public class UIUpdateNotice : MonoBehaviour
{
    [SerializeField]
    protected GameObject btnAccept;

    Action onAccept;

    public virtual void Open(Action callback)
    {
        onAccept = callback;
        UIEventListener.Get(btnAccept).onClick = ClickAccept;
        gameObject.SetActive(true);
    }

    void ClickAccept(GameObject go)
    {
        if (onAccept != null)
        {
            onAccept();
        }
    }
}
