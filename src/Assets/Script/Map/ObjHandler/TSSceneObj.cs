/*
 * Shows one scene object either as a chest sprite or as a texture loaded by name, chosen by the
 * name UpdatePanel receives. TimeSpaceMgr calls UpdatePanel to place it and ClickBoxObj when a
 * chest is picked.
 */
using UnityEngine;

public class TSSceneObj : MonoBehaviour
{
    public const int GroupId = 11122;

    [SerializeField]
    private tk2dSprite sp;
    [SerializeField]
    private ScaleAdjustX sa;

    private bool boxObj;

    public void UpdatePanel(string n)
    {
        boxObj = n == TimeSpaceMgr.BoxName;
        sp.gameObject.SetActive(boxObj);
        sa.gameObject.SetActive(!boxObj);
        if (!boxObj)
        {
            // Textures load under GroupId so TimeSpaceMgr can unload all of them with one UnLoad
            // call.
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(n, GroupId, (Texture tex) => {
                sa.UpdateTex(tex, transform.Find("box_shade"));
            });
        }
    }

    public void ClickBoxObj(System.Action callback)
    {
        GameUIControl.Instance.NotAllowControl();
        sp.SetSprite("Collect_open");
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.OpenTreasure);
        // Input stays blocked until the chest effect ends; only then is control restored and the
        // callback run.
        MapManager.Instance.GetTreasureChestEF().Play(transform.position, () => {
            GameUIControl.Instance.AllowControl();
            if (callback != null)
            {
                callback();
            }
        });
    }
}
