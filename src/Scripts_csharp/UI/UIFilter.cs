/*
 * Places and sizes a highlight widget over a target UIWidget for tutorial steps, copying the
 * target's world position and its size scaled by the parent.
 */
using UnityEngine;

/// <summary>
/// <para>为UI控件提供<引导>特效。</para>
/// </summary>
public class UIFilter : MonoBehaviour
{
    [SerializeField]
    UIWidget center;

    public void UpdatePanel(UIWidget pivot)
    {
		// 副本首领引导第二步点击左上按钮会打开另一个界面，需要修改坐标
		if (Panel_tutorial_Copyboss.Instance != null)
		{
			if (Panel_tutorial_Copyboss.Instance.isVerList_7_2) 
			{
				center.transform.localPosition = new Vector3(-420, 305, 0);
				// The flag is consumed here, so only the next UpdatePanel after it is set uses the
				// fixed position.
				Panel_tutorial_Copyboss.Instance.isVerList_7_2 = false;
			}
			else
			{
				center.transform.position = pivot.transform.position;
			}
		}
		else
		{
            center.transform.position = pivot.transform.position;
        }

        Transform itsParent = pivot.transform.parent;
        if (itsParent != null)
        {
            if (itsParent.GetComponent<UIRoot>() == null)
            {
                Vector3 scale = itsParent.localScale;
                // Example: a 100x40 pivot under a parent scaled (0.5, 0.5, 1) gives a 50x20
                // center; a UIRoot parent or a unit scale copies the size unchanged.
                if (scale != Vector3.one)
                {
                    center.width = Mathf.RoundToInt(pivot.width * scale.x);
                    center.height = Mathf.RoundToInt(pivot.height * scale.y);
                    return;
                }
            }
        }
        center.width = pivot.width;
        center.height = pivot.height;
    }
}
