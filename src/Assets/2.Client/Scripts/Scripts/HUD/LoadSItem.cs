/*
 * Shows one save slot's date, area and hero name. Clicks on its load and delete buttons go to the
 * Panel_SaveOrLoad singleton, which receives this slot itself.
 */
using UnityEngine;

// One save slot in Panel_SaveOrLoad's list: date, area, hero name; load and delete buttons.
public class LoadSItem : MonoBehaviour
{
    [SerializeField] UILabel labTime;
    [SerializeField] UILabel labArea;
    [SerializeField] UILabel labName;
    [SerializeField] GameObject btnLoad;
    [SerializeField] GameObject btnDelete;

    /// <summary>
    /// Set only by UpdatePanel; until then it is 0, so a click before UpdatePanel hands over a slot
    /// whose index is 0.
    /// </summary>
    public int index { get; private set; }

    void Awake()
    {
        UIEventListener.Get(btnLoad).onClick = go => UISingleton<Panel_SaveOrLoad>.Instance.ClickBtnLoadData(this);
        UIEventListener.Get(btnDelete).onClick = go => UISingleton<Panel_SaveOrLoad>.Instance.ClickBtnDeleteData(this);
    }

    public void UpdatePanel(string time, string area, string name, int index)
    {
        labTime.text = time;
        labArea.text = area;
        labName.text = name;
        this.index = index;
    }
}
