/*
 * Hides the gantanhao marker on each listed button whose PlayerPrefs entry, keyed by 1000 plus the
 * button's list index, holds a nonzero value.
 */
using System.Collections.Generic;
using UnityEngine;

public class btngan : MonoBehaviour
{

    [SerializeField]
    private List<GameObject> btnss = new List<GameObject>();
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < btnss.Count; i++)
        {
            btnGantanhao(btnss[i], 1000 + i);
        }
    }

    private void btnGantanhao(GameObject btn, int giftId)
    {
        if (PlayerPrefs.GetInt(giftId.ToString(), 0) != 0)
        {
            btn.transform.Find("gantanhao").gameObject.SetActive(false);
        }
    }
}
