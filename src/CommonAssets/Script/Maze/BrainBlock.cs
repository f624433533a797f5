/*
 * Shows exactly one of three child visuals for the block's direction: Right uses tex[0], None uses
 * tex[1] and Left uses tex[2]. Any other direction leaves all of them hidden, and tex needs at
 * least three entries.
 */
using UnityEngine;
public class BrainBlock : MonoBehaviour
{
    public GameObject[] tex;
    public DirType dirtype = DirType.None;

    public void UpdateBlockTexture()
    {
        int len = tex.Length;
        for (int i = 0; i < len;i++ )
        {
            tex[i].SetActive(false);
        }
        switch (dirtype)
        {
            case DirType.Right:
                tex[0].SetActive(true);
                break;
            case DirType.Left:
                tex[2].SetActive(true);
                break;
            case DirType.None:
                tex[1].SetActive(true);
                break;
        }
    }
}
