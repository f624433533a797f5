/*
 * Shows a speech bubble above a role's head and pages through queued text lines, one per click of
 * the next button. When the queue is empty it hides the bubble, gives control back to the game and
 * runs the callback. Whether the button's collider is enabled is the only record that a dialog is
 * still open.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBubbing : MonoBehaviour
{
    [SerializeField] UILabel lab;
    [SerializeField] GameObject btnNext;
    [SerializeField] Transform pivot;
    [SerializeField] GameObject root;

    Camera tk2dCam;
    Camera nguiCam;

    List<string> words;
    System.Action onFinished;
    RoleBase target;
    void Awake()
    {
        UIEventListener.Get(btnNext).onClick = ClickBtnNext;
    }

    void ClickBtnNext(GameObject btn)
    {
        if (words.Count > 0)
        {
            lab.text = words[0];
            words.RemoveAt(0);
        }
        else {
            root.SetActive(false);
            btnNext.GetComponent<Collider>().enabled = false;
            GameUIControl.Instance.AllowControl();
            if (onFinished != null) {
                onFinished();
            }
        }
    }

    public void Open(RoleBase role, List<string> texts, System.Action callback) {
        // An enabled collider means the previous dialog has not finished, so this call returns
        // without queueing anything.
        if (btnNext.GetComponent<Collider>().enabled == true) {
            Debug.LogWarning("[Error] Too fast to invoke UIBubbing.Open()");
            return;
        }
        
        GameUIControl.Instance.NotAllowControl();
        root.SetActive(true);
        if (words == null)
            words = new List<string>();
        if (texts != null)
            words.AddRange(texts);
        onFinished = callback;
        target = role;

        nguiCam = UICamera.first.GetComponent<Camera>();
        tk2dCam = tk2dCamera.Instance.GetComponent<Camera>();

        // The head position goes through the tk2d camera's viewport and then the NGUI camera's
        // world space, so the bubble sits where the head appears on screen; z is zeroed.
        Vector3 screenPosition = tk2dCam.WorldToViewportPoint(target.GetHeadPos());
        Vector3 worldPosition = nguiCam.ViewportToWorldPoint(screenPosition);
        pivot.position = new Vector3(worldPosition.x, worldPosition.y, 0);
        btnNext.GetComponent<Collider>().enabled = true;
        // Calling the handler directly shows the first line; with null or empty texts the dialog
        // closes at once and the callback runs.
        ClickBtnNext(btnNext);
    }
}
