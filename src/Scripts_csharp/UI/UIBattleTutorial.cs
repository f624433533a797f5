/*
 * Highlights the first skill button of Panel_Fighting for the battle tutorial with a UIFilter, a
 * finger and a tips object. ShowTips(true) shows the highlight and ShowTips(false) hides it, and
 * the filter is created once under root and reused.
 */
using UnityEngine;

/// <summary>
/// <para>战斗引导界面。</para>
/// </summary>
public class UIBattleTutorial : UISingleton<UIBattleTutorial>
{
    [SerializeField]
    private GameObject filterPrefab;

    [SerializeField]
    private GameObject container;

    [SerializeField]
    private GameObject tips;

    [SerializeField]
    private Transform finger;

    UIFilter filter;

    public void EnableInput(bool state)
    {
        // Inverted: EnableInput(true) hides the container and EnableInput(false) shows it.
        container.SetActive(!state);
    }

    public void ShowTips(bool state)
    {
        if (state)
        {
            if (filter == null)
            {
                filter = NGUITools.AddChild(root, filterPrefab)
                                  .GetComponent<UIFilter>();
            }
            else
            {
                filter.gameObject.SetActive(true);
            }

            UIWidget btn = GetFirstSkillBtn();
            // With no skill button found, tips, finger and the filter's target are left unchanged.
            if (filter != null && btn != null)
            {
                tips.SetActive(true);
                finger.gameObject.SetActive(true);
                finger.position = btn.transform.position;
                filter.UpdatePanel(btn);
            }
        }
        else
        {
            if (filter != null)
            {
                filter.gameObject.SetActive(false);
            }

            tips.SetActive(false);
            finger.gameObject.SetActive(false);
        }
    }

    private UIWidget GetFirstSkillBtn()
    {
        Panel_Fighting fight = Panel_Fighting.Instance;

        // Returns null when the panel is missing, its skill list is null or empty, or the first
        // entry is null.
        if (fight != null && fight.skillList != null && fight.skillList.Count > 0)
        {
            ElvesSkillNode skill = fight.skillList[0];
            if (skill != null)
            {
                return skill.GetComponent<UIWidget>();
            }
        }
        return null;
    }

    void OnDestroy()
    {
        root = null;
        _instance = null;
        filter = null;
    }
}
