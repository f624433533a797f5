/*
 * Acts as the persistent root for UI panels. It picks the language and font at startup, loads
 * panels by type name, parents them under panels, and tracks them in a normal list or a pool list.
 * Load methods first reuse an existing panel found by name, so renaming each loaded object to its
 * type string is what makes reuse work. Two counters keep nested work balanced: one for the
 * loading mask, and one for hiding the main controls between NotAllowControl and AllowControl.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameUIControl : MonoBehaviour
{
    private static GameUIControl instance;
    public static GameUIControl Instance
    {
        get { return instance; }
    }

    public Transform panels;
    public Camera mCamera;
    public GameObject loadMask;
    public bool isUseObjPool = false;

    [SerializeField]
    private GameObject pnlTips = null;
    [SerializeField]
    private UILabel labTips = null;

    public List<FunctionUISettings> functionUISettings = null;

    List<GameObject> normalPanel;
    List<GameObject> poolPanel;

    private bool loadMoney;


    void Awake()
    {
        // The singleton is set in Awake and cleared in OnDestroy, so Instance is null before this
        // object wakes and after it is destroyed.
        instance = this;

        // With no saved choice, any of the three Chinese system languages picks Chinese and
        // everything else picks English. The choice is saved as a key string, which the else
        // branch compares on later runs. Either path adds one font, so it sits at position 0 of
        // fonts for GetFont.
        if (!PlayerPrefs.HasKey("Language_Key"))
        {
            SystemLanguage language = Application.systemLanguage;
            if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
            {
                Localization.language = "Chinese";
                PlayerPrefs.SetString("Language_Key", "k8252");
                Font font = Resources.Load("simhei") as Font;
                fonts.Add(font);
            }
            else
            {
                Localization.language = "English";
                PlayerPrefs.SetString("Language_Key", "k8253");
                Font font = Resources.Load("complex") as Font;
                fonts.Add(font);
            }
        }
        else
        {
            string s = PlayerPrefs.GetString("Language_Key");
            if (s == "k8252")
            {
                Localization.language = "Chinese";
                Font font = Resources.Load("simhei") as Font;
                fonts.Add(font);
            }
            else
            {
                Localization.language = "English";
                Font font = Resources.Load("complex") as Font;
                fonts.Add(font);
            }
        }
        normalPanel = new List<GameObject>();
        poolPanel = new List<GameObject>();
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        OpLimit.GetInstance.init();
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(gameObject);
        loadMask.SetActive(false);
    }
    public void PlayMutAnim(MutAnimType type, Action fl)
    {
        NotAllowControl();

        // Controls stay hidden from here until PlayMutAnimIn finishes and calls AllowControl,
        // which balances the NotAllowControl above.
        LoadResourceManager.Instance.LoadMutAnim(type, go =>
        {
            UnifiedChange.ResetShader(go.transform);
            go.transform.parent = panels;
            go.transform.localScale = Vector3.one;
            StartCoroutine(PlayMutAnimIn(go.GetComponent<ParticleSystem>(), fl));
        });
    }
    IEnumerator PlayMutAnimIn(ParticleSystem ps, Action fl)
    {
        ps.Play();
        // Polls once per frame until the particle system stops, then destroys it and frees unused
        // assets before running fl.
        while (ps.isPlaying)
        {
            yield return null;
        }
        Destroy(ps.gameObject);
        Resources.UnloadUnusedAssets();

        AllowControl();
        if(fl != null)
        {
            fl();
        }
    }

    public FunctionUISettings GetFunctionUISettings(int id)
    {
        FunctionUISettings result = null;
        // Linear search by hashId; the first match wins, and null means there is no entry.
        for (int i = 0, length = functionUISettings.Count; i < length; i++)
        {
            result = functionUISettings[i];
            if (result.hashId == id)
                return result;
        }
        return null;
    }

    /// <summary>
    /// Load the specified UI. fl is call back when load over.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="fl"></param>
    public void LoadUI(GameUIType type, Action<GameObject> fl)
    {
        string uiName = type.ToString();
        // An existing panel is activated and handed to fl at once, with no mask and no load.
        if (CheckHavePanel(uiName, fl))
            return;

        ShowLoadMask(true);
        // LoadUI fetches by bundle name, uiName plus ".unity3d"; the NP variants below load by
        // GameUIType instead.
        LoadResourceManager.Instance.LoadObject(uiName + ".unity3d", uiName, gu =>
        {
            // Each ShowLoadMask(true) must be matched by a false like this one, or the mask
            // counter never returns to zero.
            ShowLoadMask(false);
            gu.name = uiName;
            AddPanel(gu, false);
            if (fl != null)
            {
                fl(gu);
            }
        });
    }

    public void LoadUINP(GameUIType type, Action<GameObject> fl = null)
    {
        string uiName = type.ToString();
        if (CheckHavePanel(uiName, fl))
            return;

        ShowLoadMask(true);
        LoadResourceManager.Instance.LoadGameUIType(type, gu =>
        {
            ShowLoadMask(false);
            gu.name = uiName;
            AddPanel(gu, false);
            if (fl != null)
            {
                fl(gu);
            }
        });
    }

    public void LoadUIToPoolNP(GameUIType type, Action<GameObject> fl)
    {
        string uiName = type.ToString();
        if (CheckHavePanel(uiName, fl))
            return;

        ShowLoadMask(true);

        LoadResourceManager.Instance.LoadGameUIType(type, gu =>
        {
            ShowLoadMask(false);
            gu.name = uiName;
            // Unlike the other loaders, this one adds to the pool list, so only these panels can
            // be hidden instead of destroyed by DeletePanel.
            AddPanel(gu, true);
            if (fl != null)
            {
                fl(gu);
            }
        });
    }

    public void LoadUINoMaskNP(GameUIType type, Action<GameObject> fl)
    {
        string uiName = type.ToString();
        if (CheckHavePanel(uiName, fl))
            return;

        LoadResourceManager.Instance.LoadGameUIType(type, gu =>
        {
            // AddPanel ignores null, and the name and callback are skipped as well, so fl never
            // runs when gu is null.
            AddPanel(gu, false);

            if (gu != null)
            {
                gu.name = uiName;
                if (fl != null)
                {
                    fl(gu);
                }
            }
        });
    }

    private bool CheckHavePanel(string oName, Action<GameObject> fl)
    {
        GameObject go = FindPanelByName(oName);

        if (go != null)
        {
            go.SetActive(true);

            if (fl != null)
            {
                fl(go);
            }

            return true;
        }
        return false;
    }

    private GameObject FindPanelByNameP(string name)
    {
        // Pool-only lookup that warns on null entries, which appear when a pooled panel is
        // destroyed without going through DeletePanel.
        foreach (var p in poolPanel)
        {
            if (p != null)
            {
                if (p.name == name)
                {
                    return p;
                }
            }
            else
            {
                Debug.LogWarning("UI对象池出现空引用，跳过检测，请使用GameUIControl的DeletePanel删除UI！");
            }
        }
        return null;
    }

    private GameObject FindPanelByName(string name)
    {
        // Pool panels are searched before normal ones, and null entries are skipped silently, so
        // the first live match by name wins.
        foreach (var p in poolPanel)
        {
            if (p != null)
            {
                if (p.name == name)
                {
                    return p;
                }
            }
        }

        foreach (var p in normalPanel)
        {
            if (p != null)
            {
                if (p.name == name)
                {
                    return p;
                }
            }
        }
        return null;
    }

    int maskCount = 0;
    public void ShowLoadMask(bool bShow)
    {
        // Reference count: for example, two overlapping loads take the count 0, 1, 2 and back to
        // 1, 0. The mask shows at the first load and hides only when the last one finishes.
        if (bShow)
        {
            if (maskCount < 1)
            {
                loadMask.SetActive(true);
            }
            maskCount++;
        }
        else
        {
            maskCount--;
            if (maskCount < 1)
            {
                loadMask.SetActive(false);
            }
        }
    }

    public Panel_Loading ldPanel;

    public bool IsLdPlaying
    {
        get { return ldPanel.isPlaying; }
    }

    public void SetLoadingValue(float v)
    {
        ldPanel.SetValue(v);
    }

    public void PlayLoading(float v)
    {
        ldPanel.PlayLoading(v);
    }

    public void ShowPanels(bool bShow)
    {
        panels.gameObject.SetActive(bShow);
    }

    public void ShowLoading(bool bShow)
    {
        ldPanel.Show(bShow);
    }

    public void AddPanel(GameObject panel, bool toPool)
    {
        // Returns on null, which lets LoadUINoMaskNP call this before checking its result.
        if (panel == null)
            return;

        panel.transform.parent = panels;
        panel.transform.localScale = Vector3.one;

        if (toPool)
        {

            poolPanel.Add(panel);
        }
        else
        {
            normalPanel.Add(panel);
        }
    }

    private void ResetRenderQueue()
    {
        // Gathers the direct children of panels that carry a RenderQCtrl not flagged ignore, and
        // sorts them by ascending depth. Render queues are then given out from 3000 upward, each
        // Arrange advancing baseRQ by reference so later panels draw on top.
        List<RenderQCtrl> lstRenders = new List<RenderQCtrl>();

        for (int i = 0, iLength = panels.transform.childCount; i < iLength; i++)
        {
            RenderQCtrl rq = panels.GetChild(i).GetComponent<RenderQCtrl>();

            if (rq != null && !rq.ignore)
            {
                lstRenders.Add(rq);
            }
        }

        lstRenders.Sort(DepthCompare);

        int baseRQ = 3000;
        foreach (RenderQCtrl rq in lstRenders)
        {
            rq.Arrange(ref baseRQ);
        }
    }

    private int DepthCompare(RenderQCtrl rq1, RenderQCtrl rq2)
    {

        if (rq1.depth > rq2.depth)
        {
            return 1;
        }
        else if (rq1.depth < rq2.depth)
        {
            return -1;
        }
        return 0;

    }

    public void DeletePanel(GameUIType type)
    {
        GameObject panel = FindPanelByName(type.ToString());
        if (panel != null)
        {
            DeletePanel(panel);
        }
    }

    public void DeletePanel(GameObject panel)
    {
        // With pooling on, a pooled panel is only deactivated so that CheckHavePanel can
        // reactivate it. Otherwise the panel leaves both lists, is destroyed, and unused assets
        // are unloaded.
        if (isUseObjPool && poolPanel.Contains(panel))
        {
            panel.SetActive(false);
        }
        else
        {
            poolPanel.Remove(panel);
            normalPanel.Remove(panel);
            GameObject.Destroy(panel);
            Resources.UnloadUnusedAssets();
        }
    }

    public void ClearPanelPool()
    {
        // Destroys pooled panels regardless of isUseObjPool; normal panels are left untouched.
        foreach (var go in poolPanel)
        {
            Destroy(go);
        }
        poolPanel.Clear();
        Resources.UnloadUnusedAssets();
    }

    public void DeleteAll()
    {
        foreach (var go in normalPanel)
        {
            Destroy(go);
        }
        normalPanel.Clear();

        foreach (var go in poolPanel)
        {
            Destroy(go);
        }
        poolPanel.Clear();

        Resources.UnloadUnusedAssets();
    }

    int ctrlHideCount = 0;
    public void NotAllowControl()
    {
        // Counted like the load mask. Only the first call hides the main and control UI and
        // switches the player to automation, and only the AllowControl that brings the count below
        // one restores them, so calls must come in pairs.
        if (ctrlHideCount < 1)
        {
            if (Panel_Main.Instance != null)
            {
                Panel_Main.Instance.ShowUI(false);
            }
            if (Panel_Control.Instance != null)
            {
                Panel_Control.Instance.ShowUI(false);
            }
            if (PlayerControl.Instance != null)
            {
                PlayerControl.Instance.bAutomation = true;
            }
        }
        ctrlHideCount++;
    }

    public void AllowControl()
    {
        ctrlHideCount--;

        if (ctrlHideCount < 1)
        {
            if (Panel_Main.Instance != null)
            {
                Panel_Main.Instance.ShowUI(true);
            }
            if (Panel_Control.Instance != null)
            {
                Panel_Control.Instance.ShowUI(true);
            }
            if (PlayerControl.Instance != null)
            {
                PlayerControl.Instance.bAutomation = false;
            }
        }
    }

    List<Font> fonts = new List<Font>();

    public Font GetFont(FontType type)
    {
        // Indexes fonts by the enum's integer value, matching the order in which fonts were added.
        return fonts[(int)type];
    }

    public void ShowTips(bool state, string text = "")
    {
        labTips.text = text;
        pnlTips.SetActive(state);
        // Hiding also clears the label, so the passed text only lasts while the tip is shown.
        if (!state)
        {
            labTips.text = string.Empty;
        }
    }
}
