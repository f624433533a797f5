using UnityEngine;

/// <summary>
/// One lottery reward cell showing a texture and a name. Both SetInfo overloads resize the texture
/// so its aspect ratio is kept while its height is set to a chosen size. They store the name in
/// hideName so ShowIn can later reveal the cell with the same text.
/// </summary>
public class LotteryItem : MonoBehaviour
{
    [SerializeField]
    private UITexture tex;
    [SerializeField]
    private UILabel lab_name;

    private string hideName;

    /// <summary>
    /// For isItem true the height is fixed at 100 and w is ignored; otherwise the native height
    /// picks 170, 200, or w.
    /// </summary>
    public void SetInfo(Texture t, string name, int w, bool isShow = false, bool isItem = true)
    {
        tex.mainTexture = t;
        // Resets the widget to the texture's native size, so the height checks and the ratio below
        // use the source dimensions.
        tex.MakePixelPerfect();
        lab_name.text = string.Empty;
        hideName = name;

        if (!isItem)
        {
            // Example: a native 200×100 texture gives a ratio of 0.5; 100 is at most 256, so the
            // height is 170 and the width is ceil(170/0.5)=340.
            float h_w = tex.height * 1.0f / tex.width;
            int current_w = w;
            if (tex.height <= 256)
            {
                current_w = 170;
            }
            else if (tex.height <= 512)
            {
                current_w = 200;
            }
            int tex_w = Mathf.CeilToInt(current_w / h_w);
            tex.width = tex_w;
            tex.height = current_w;
        }
        else
        {
            float h_w = tex.height * 1.0f / tex.width;
            int current_w = 100;
            int tex_w = Mathf.CeilToInt(current_w / h_w);
            tex.width = tex_w;
            tex.height = current_w;
        }



        lab_name.text = hideName;
        tex.gameObject.SetActive(isShow);
        lab_name.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Toggles both widgets together and restores the label from hideName.
    /// </summary>
    public void ShowIn(bool isShow)
    {
        tex.gameObject.SetActive(isShow);
        lab_name.gameObject.SetActive(isShow);
        lab_name.text = hideName;

    }

    /// <summary>
    /// Unlike the other overload, only exact native heights of 512 and 256 map to 350 and 250; any
    /// other height uses w.
    /// </summary>
    public void SetInfo(Texture t, int w, string name, bool isShow = false)
    {
        tex.mainTexture = t;
        tex.MakePixelPerfect();
        lab_name.text = string.Empty;
        float h_w = tex.height * 1.0f / tex.width;
        int current_w = w;
        if (tex.height == 512)
        {
            current_w = 350;
        }
        else if (tex.height == 256)
        {
            current_w = 250;
        }
        int tex_w = Mathf.CeilToInt(current_w / h_w);
        tex.width = tex_w;
        tex.height = current_w;
        hideName = name;
        lab_name.text = hideName;
        tex.gameObject.SetActive(isShow);
        lab_name.gameObject.SetActive(isShow);
    }
}
