/*
 * Fills one fruit row with its picture, name and count, and clears the picture on request.
 */
using UnityEngine;

public class FeedFruitItem : MonoBehaviour
{
    [SerializeField] //果子贴图
    public UITexture texture;
    [SerializeField] //果子名字
    public UILabel fruitName;
    [SerializeField] //果子数量
    public UILabel fruitNum;
    [SerializeField] //投食按钮
    public GameObject feedBtn;

    public void SetFruitData(string ftexname, string fname, string num,int groupid)
    {
        // The texture arrives through the callback, possibly after this method returns. The name
        // and count are set immediately.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(ftexname, groupid, (Texture tex) =>
        {
            texture.mainTexture = tex;
        });
        fruitName.text = fname;//设置果子名字
        fruitNum.text = string.Format("{0}", num); //设置果子数量
   }
    //卸载图片
    public void Release()
    {
        // Clears only the widget's reference to the texture.
        if (texture.mainTexture != null)
        {
            texture.mainTexture = null;
        }
    }

    void OnDestory()
    {

        if (texture.mainTexture != null)
        {
            texture.mainTexture = null;
        }
    }

   
}
