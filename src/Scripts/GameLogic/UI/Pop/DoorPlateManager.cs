/*
 * Shows an area name plate: Setlab records the text and restarts a coroutine that waits until the
 * transition panel and loading panel are gone, then replays the existing plate panel's tweens or,
 * if none exists, loads one. ShowLab holds the text while a plate is showing. The lookup methods
 * forward to the DoorPlateDataMgr asset loaded in Init, so Init must run first.
 */
using System.Collections;
using UnityEngine;

public class DoorPlateManager : MonoSingleton<DoorPlateManager>
{
    private DoorPlateDataMgr dataMgr;
    private string lab = string.Empty;
    private GameObject Quad;
    public static  string currAreaStr=string.Empty;

    public DoorPlateItem doorItem { get; private set; }
    public string ShowLab { get; private set; }
    public void Init()
    {
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<DoorPlateDataMgr>("DoorPlateDataMgr");
        }
        ShowLab = string.Empty;
    }

    void Start()
    {
        Quad = AreaTransition.Instance.panel.gameObject;
    }

    public void Setlab(string lab)
    {
        // Stopping and starting by name pair up, so a new label cancels a pending one and only the
        // latest text is shown.
        StopCoroutine("SetLab2");
        this.lab = lab;
        StartCoroutine("SetLab2");
    }

    IEnumerator SetLab2()
    {
        // Polls every 0.1 seconds; Quad is set in Start, so this relies on Start having run.
        while (Quad.activeSelf || GameUIControl.Instance.ldPanel.bUse)
        {
            yield return new WaitForSeconds(0.1f);
        }
        ShowLab = lab;
        //若一代ui未被摧毁
        if (UISingleton<Panel_DoorPlateShow>.Instance != null)
        {
            var pd = UISingleton<Panel_DoorPlateShow>.Instance;

            // Hidden and rewound first, so a plate already showing restarts from the beginning.
            pd.root.SetActive(false);

            pd.Reset();

            if (TransferManager.Instance.currMapArea == MapAreaType.TM_Machinery)
            {
                pd.root_sp.color = Color.black;
            }
            else
            {
                pd.root_sp.color = Color.white;
            }

            pd.ta.SetOnFinished(CallBack);

            // When the alpha tween finishes, its handlers are cleared, the plate is hidden and
            // ShowLab is emptied.
            pd.SetLab(lab, () =>
            {
                pd.ta.onFinished.Clear();

                pd.root.SetActive(false);

                ShowLab = string.Empty;
            });

            pd.root.SetActive(true);

            pd.tp.PlayForward();
            pd.ta.PlayForward();
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_DoorPlateTips, (go) =>
            {
                Panel_DoorPlateShow pd = go.GetComponent<Panel_DoorPlateShow>();

                pd.SetLab(lab, () =>
                {
                    pd.root.SetActive(false);
                });
            });
        }

    }

    public DoorPlateItem GetDoorPlateById(int doorId)
    {
        return dataMgr.GetDoorPlateById(doorId);
    }

    public DoorPlateItem GetDoorPlateByAreaAndEventId(GameAreaType type, int eventId)
    {
        return dataMgr.GetDoorPlateByAreaAndEventId(type, eventId);
    }

    public DoorPlateItem GetDoorPlateByType(GameAreaType type)
    {
        return dataMgr.GetDoorPlateByType(type);
    }

    public void CallBack()
    {
        
    }


}
