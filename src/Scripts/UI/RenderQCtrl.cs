using UnityEngine;

// Orders the render queue of a panel's renderers (GameUIControl sorts panels by depth).
public class RenderQCtrl : MonoBehaviour
{
    public bool ignore;
    public int depth;

    public void Arrange(ref int baseRenderQueue)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.material.renderQueue = baseRenderQueue++;
        }
    }
}
