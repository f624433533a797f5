/*
 * Rebuilds the mission list from MissionManager each time UpdatePanel runs: earlier rows are
 * destroyed, one label copied from the hidden template is added per top-level mission in progress,
 * and the grid is repositioned. The close button also hides the money panel when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

// The mission list (pnl_mission): a row (title, step) for each mission under way, the main line first.
public class UIMissionMenu : UISingleton<UIMissionMenu>
{
    public GameObject closeBtn;
    public UIGrid grid;
    public UILabel itemPre;

    readonly List<GameObject> rows = new List<GameObject>();

    void Start()
    {
        UIEventListener.Get(closeBtn).onClick = (go) =>
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
            if (UISingleton<Panel_Money>.Instance != null)
            {
                UISingleton<Panel_Money>.Instance.Show(false);
            }
            GameUIControl.Instance.DeletePanel(gameObject);
        };
    }

    public void UpdatePanel()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        itemPre.gameObject.SetActive(false);
        // Only missions with no parent and a state from UnFinished up to, but not including,
        // Awarded are listed.
        List<Mission> list = MonoSingleton<MissionManager>.Instance.GetMissions<Mission>().FindAll(m =>
            m.parent == null && m.state >= (int)MissionState.UnFinished && m.state < (int)MissionState.Awarded);
        // Sorting by mainType and then hashId keeps the order the same between refreshes.
        list.Sort((a, b) => a.mainType != b.mainType ? a.mainType.CompareTo(b.mainType) : a.hashId.CompareTo(b.hashId));
        foreach (Mission m in list)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, itemPre.gameObject);
            row.SetActive(true);
            row.GetComponent<UILabel>().text = string.Format("{0} ({1}/{2})", Localization.Get(m.titleKey), m.GetCurentStep(), m.GetMaxStep());
            rows.Add(row);
        }
        grid.Reposition();
    }
}
