using UnityEngine;

// A picture on the map sized to its texture: the width follows the texture's aspect, the shade too.
public class ScaleAdjustX : MonoBehaviour
{
    [SerializeField] Renderer render;

    public void UpdateTex(Texture tex, Transform shade)
    {
        render.material.mainTexture = tex;
        Vector3 s = transform.localScale;
        s.x = s.y * tex.width / tex.height;
        transform.localScale = s;
        if (shade != null)
        {
            Vector3 ss = shade.localScale;
            ss.x = s.x;
            shade.localScale = ss;
        }
    }
}
