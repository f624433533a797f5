/*
 * Drives a full-screen image effect that passes two floats, _Scale and _Pow, to its shader every
 * frame while the component is enabled. Area-change events switch it off for the area left and on
 * for the area entered, when TransferManager says that area uses it. Show copies the values from a
 * per-area node in the current save data. Every change goes through To, which tweens the live
 * fields and stores the targets in that node.
 */
using DG.Tweening;
using UnityEngine;

public class LightMaskCtrl : CustomEffectBase {

    public float scale = 4.91f;
    public float pow = 0.21f;
    float scaleStep;
    float powStep;

    LMaskActNode hdNode;

    float maxshowScale = 1.5f;
    float maxshowPow =3f;
    float minshowScale = 4.91f;
    float minshowPow = 0.21f;

    #region 生命周期
    public static LightMaskCtrl Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        // Starts disabled, so nothing renders until Show(true, ...) is called.
        enabled = false;
        shader = Shader.Find(shader.name);

        // The 'max' scale 1.5 is below the 'min' scale 4.91, so scaleStep is negative (about
        // -0.487) while powStep is about 0.399; seven steps span the whole range.
        scaleStep = (maxshowScale - minshowScale) / 7;
        powStep = (maxshowPow - minshowPow) / 7;

        EventManager.AddEventListener("MOE_CHANGE_AREA", HandleAfterSetArea);
    }

    void OnDestroy()
    {
        Instance = null;
        EventManager.RemoveEventListener("MOE_CHANGE_AREA", HandleAfterSetArea);
    }

    void HandleAfterSetArea(object sender, InfoEventArgs info)
    {
        GameAreaType preType = (GameAreaType)info.datas[0];
        GameAreaType curType = (GameAreaType)info.datas[1];

        if (preType == curType) return;

        // Off for the old area first, then on for the new one, so if both use the mask it ends
        // enabled with the new area's values.
        if (TransferManager.Instance.CheckUseLMask(preType))
        {
            Show(false, (int)preType);
        }
        if (TransferManager.Instance.CheckUseLMask(curType))
        {
            Show(true, (int)curType);
        }
    }
    #endregion

    public void Show(bool bShow, int area)
    {
        if (bShow && isSupported)
        {
            GameData data = DataManager.I.currData;
            hdNode = data.GetLMaskActNode(area);
            if (hdNode == null)
            {
                hdNode = data.AddLMaskActNode(area, true, minshowScale, minshowPow);
            }
            this.scale = hdNode.lmScale;
            this.pow = hdNode.lmPow;
            enabled = true;
        }
        else
        {
            enabled = false;
        }
    }

    public void SetValue(ref float s,ref float p)
    {
        // Clamps scale into [1.5, 4.91] and pow into [0.21, 3]; e.g. Add from scale 1.7 gives
        // about 1.213, which is raised to 1.5.
        if (s < maxshowScale)
            s = maxshowScale;
        else if (s > minshowScale)
            s = minshowScale;

        if (p > maxshowPow)
            p = maxshowPow;

        if (p < minshowPow)
            p = minshowPow;
    }

    public void Add()
    {
        var t =  scale + scaleStep;
        var m = pow + powStep;

        SetValue(ref t, ref m);

        To(t, m, 0.8f);
    }

    public void Cut()
    {
        var t = scale - scaleStep;
        var m = pow - powStep;

        SetValue(ref t, ref m);

        To(t, m, 0.8f);
    }

    public void ToMin()
    {
        To(minshowScale, minshowPow, 0.8f);
    }

    public void ToMax()
    {
        To(maxshowScale, maxshowPow, 0.8f);
    }

    public void To(float toScale, float toPow, float duration)
    {
        DOTween.To(() => scale, x => scale = x, toScale, duration);
        DOTween.To(() => pow, x => pow = x, toPow, duration);
        // The node holds the target at once, while the fields reach it over the duration; hdNode
        // must already be set by Show(true, ...).
        hdNode.lmScale = toScale;
        hdNode.lmPow = toPow;
    }

    //若丢失当前渲染处理的数据，调用OnRenderImage（）没有意义，须用Graphics.Blit（）
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // 调用这句话前，shader必须已经赋值
        material.SetFloat("_Scale", scale);
        material.SetFloat("_Pow", pow);
        Graphics.Blit(source, destination, material);
    }
}
