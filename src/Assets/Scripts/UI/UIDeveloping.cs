/*
 * Removes this panel through GameUIControl when its close button is clicked.
 */
using UnityEngine;

public class UIDeveloping : MonoBehaviour
{
    [SerializeField] GameObject btnClose;

	void Awake ()
    {
        UIEventListener.Get(btnClose).onClick = (go) =>
        {
            GameUIControl.Instance.DeletePanel(gameObject);
        };
	}
}
