/*
 * Turns a task title label into a clickable entry. UpdatePanel stores the mission id and handler,
 * and the click listener added in Awake passes that id back.
 */
using UnityEngine;
using System;

public class UIDialogTask : MonoBehaviour
{
    [SerializeField]
    private UILabel labTitle;

    private int id;
    private Action<int> onClickTitle;

    public void UpdatePanel(int id, string title, Action<int> onClickTitle)
    {
        labTitle.text = title;
        BoxCollider collider = labTitle.GetComponent<BoxCollider>();
        NGUITools.UpdateWidgetCollider(collider, false);
        // Forces the collider's height to 200 while keeping its width and depth.
        collider.size = new Vector3(collider.size.x, 200, collider.size.z);

        this.id = id;
        this.onClickTitle = onClickTitle;
    }

    private void Awake()
    {
        // Stops NGUI from resizing the collider automatically.
        labTitle.autoResizeBoxCollider = false;
        UIEventListener.Get(labTitle.gameObject).onClick = (GameObject go) =>
        {
            if (onClickTitle != null)
            {
                onClickTitle(id);
            }
        };
    }

    private void OnDestory()
    {
        onClickTitle = null;
    }
}
