/*
 * Fills a feeding tip label from a localized format picked by index and destroys the tip when its
 * tween finishes.
 */
using UnityEngine;

public class FeedTips : MonoBehaviour {
    [SerializeField] //传说关爱果子使用显示说明
    UILabel lab_tips;
    [SerializeField] //tipsdotween
    TweenPosition tp;
    public bool isPlay;
    public bool isSet;//是否没有添加预设的数据
    public void SetInformation(int index, PokemonData pkdata, string fruitname)
    {
        // Cases 1–5 map to keys 0–4.
        string key = PokemonFeedMgr.GetKey(index - 1);
        string info = null;
        // The argument order differs by case. Cases 1, 2 and 5 pass the creature name and then the
        // fruit name, case 4 reverses them, and case 3 takes no arguments. Any other index leaves
        // info null, so the label gets null text.
        switch (index)
        {
            case 1:
                info = string.Format(Localization.Get(key), pkdata.GetDatabase().GetName(), fruitname);
                break;
            case 2:
                info = string.Format(Localization.Get(key), pkdata.GetDatabase().GetName(), fruitname);                
                break;
            case 3:
                info = string.Format(Localization.Get(key));
                break;
            case 4:
                info = string.Format(Localization.Get(key), fruitname, pkdata.GetDatabase().GetName());
                break;
            case 5:
                info = string.Format(Localization.Get(key), pkdata.GetDatabase().GetName(), fruitname);
                break;
        }
        lab_tips.text = info;
        isSet = true;
        // Registers the tip's self-destruction for when tp finishes playing.
        tp.SetOnFinished(new EventDelegate(()=>Destroy(this.gameObject)));
    }
}
