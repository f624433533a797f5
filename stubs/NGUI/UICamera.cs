// Stand-in for NGUI's UICamera, the event system: no raycasts; the host names the object an event goes to.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    /// <summary>World position of the last touch; set by whoever delivers a press (the host).</summary>
    public static Vector3 lastWorldPosition;

    public static UICamera first { get { return list.Count > 0 ? list[0] : null; } }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Sends an NGUI event message ("OnClick", "OnPress" with a bool, "OnSelect", "OnDrag" with a Vector2)
    /// to an active object, which fires its UIEventListener handlers and a UIButton's onClick list. A disabled UIButton
    /// turns its collider off in NGUI, so it receives nothing.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && !button.isEnabled) return;
        // NGUI's Notify also copies each message to UICamera.genericEventHandler; this stub has no
        // such handler.
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
