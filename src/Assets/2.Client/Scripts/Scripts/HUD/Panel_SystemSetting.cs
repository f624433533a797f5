/*
 * Settings panel for music and sound volume, their on/off switches, the control scheme and the
 * language. Start first loads saved values through InitializationSetting, then wires the buttons,
 * builds a pop-in scale tween for each check mark and shows the marks to match the loaded flags.
 * Sliders and toggles take effect at once through the audio manager or Panel_Control, but they are
 * written to PlayerPrefs only when Return is clicked. The language buttons save a new key and then
 * offer to quit the app. GetIsOldOperate reads the saved control-scheme flag without needing an
 * instance.
 */
using UnityEngine;

public class Panel_SystemSetting : MonoBehaviour
{
    [SerializeField]
    GameObject btn_Music;
    [SerializeField]
    GameObject btn_Sound;
    [SerializeField]
    GameObject btn_Operate;
    [SerializeField]
    GameObject sp_Operate;
    [SerializeField]
    GameObject sp_Confirm_M;
    [SerializeField]
    GameObject sp_Confirm_S;
    [SerializeField]
    GameObject btn_Return;
    [SerializeField]
    GameObject btn_EN;
    [SerializeField]
    GameObject btn_CH;
    [SerializeField]
    UISlider slider_Music;
    [SerializeField]
    UISlider slider_Sound;

    private TweenScale scale_M;
    private TweenScale scale_S;
    private TweenScale scale_Operate;
    /// <summary>
    /// The tweens scale a check mark from zero up to full size, which makes it pop in.
    /// </summary>
    Vector3 originV = new Vector3(0f, 0f, 0f);
    Vector3 lastV = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// These flags stay true when no saved value exists.
    /// </summary>
    bool isConfirmMusic = true;
    bool isConfirmSound = true;
    bool isOperation = true;
    public static Panel_SystemSetting Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // This must run before the SetActive calls below, so the check marks show the loaded flags
        // and not the defaults.
        InitializationSetting();

        UIEventListener.Get(btn_EN).onClick = ClickBtn_EN;
        UIEventListener.Get(btn_CH).onClick = ClickBtn_CH;
        UIEventListener.Get(btn_Music).onClick = ClickBtn_Music;
        UIEventListener.Get(btn_Sound).onClick = ClickBtn_Sound;
        UIEventListener.Get(btn_Return).onClick = ClickBtn_Return;
        UIEventListener.Get(btn_Operate).onClick = ClickBtn_Operate;

        // Begin creates the tween, and setting enabled to false stops it playing at once; the
        // click handlers replay it later.
        scale_M = UITweener.Begin<TweenScale>(sp_Confirm_M, 0.05f);
        scale_M.from = originV;
        scale_M.to = lastV;
        scale_M.enabled = false;
        scale_S = UITweener.Begin<TweenScale>(sp_Confirm_S, 0.05f);
        scale_S.from = originV;
        scale_S.to = lastV;
        scale_S.enabled = false;
        scale_Operate = UITweener.Begin<TweenScale>(sp_Operate, 0.05f);
        scale_Operate.from = originV;
        scale_Operate.to = lastV;
        scale_Operate.enabled = false;

        //初始化确认显示
        sp_Confirm_M.SetActive(isConfirmMusic);
        sp_Confirm_S.SetActive(isConfirmSound);
        sp_Operate.SetActive(isOperation);

        var language_key = PlayerPrefs.GetString("Language_Key");
        // The saved key "k8252" selects the Chinese check mark. Any other value, including no
        // saved value, selects English.
        if (language_key == "k8252")
        {   //中文
            btn_EN.transform.Find("sp_confirm").gameObject.SetActive(false);
            btn_CH.transform.Find("sp_confirm").gameObject.SetActive(true);
        }
        else
        {
            btn_EN.transform.Find("sp_confirm").gameObject.SetActive(true);
            btn_CH.transform.Find("sp_confirm").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The volume is applied at once, but it is saved only in ClickBtn_Return. If the audio manager
    /// does not exist, nothing happens.
    /// </summary>
    public void OnSliderChangeForMusic()
    {
        if (ResourceMgr<AudioClip, AudioManager>.Instance != null)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.SetMusicVolume(slider_Music.value);
        }
    }
    public void OnSliderChangForSound()
    {
        if (ResourceMgr<AudioClip, AudioManager>.Instance != null)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.SetSoundVolume(slider_Sound.value);
        }
    }

    void ClickBtn_EN(GameObject go)
    {
        // The new language key is saved as soon as the first prompt is confirmed, before the
        // second prompt asks to quit. Declining the quit still keeps the key.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8372"), () =>
        {
            PlayerPrefs.SetString("Language_Key", "k8253");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8373"), () =>
            {
                Application.Quit();
            });
        });
    }

    void ClickBtn_CH(GameObject go)
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8372"), () =>
        {
            PlayerPrefs.SetString("Language_Key", "k8252");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8373"), () =>
            {
                Application.Quit();
            });
        });
    }


    //返回按钮点击事件
    void ClickBtn_Return(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // This is the only place these settings are saved. Switches are stored as 1 for on and 0
        // for off.
        PlayerPrefs.SetFloat("BackGround_Music", slider_Music.value);
        PlayerPrefs.SetFloat("BackGround_Sound", slider_Sound.value);
        PlayerPrefs.SetInt("BackGround_Sound_Switch", (isConfirmSound ? 1 : 0));
        PlayerPrefs.SetInt("BackGround_Music_Switch", (isConfirmMusic ? 1 : 0));
        PlayerPrefs.SetInt("oldOperation", (isOperation ? 1 : 0));

        GameUIControl.Instance.DeletePanel(gameObject);
    }

    //舊版操作按下点击事件
    void ClickBtn_Operate(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // This flips the flag: true becomes false and false becomes true. The check mark and the
        // cross-key mode then follow the new value.
        isOperation = isOperation ? false : true;
        // Resetting first makes the pop animation play again from zero scale on every click.
        scale_Operate.ResetToBeginning();
        scale_Operate.PlayForward();
        sp_Operate.SetActive(isOperation);
        Panel_Control.Instance.UseCrossKey(isOperation);
    }

    //音樂按下点击事件
    void ClickBtn_Music(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // The new switch state goes to the audio manager at once and is saved only on Return.
        isConfirmMusic = isConfirmMusic ? false : true;
        scale_M.ResetToBeginning();
        scale_M.PlayForward();
        sp_Confirm_M.SetActive(isConfirmMusic);
        ResourceMgr<AudioClip, AudioManager>.Instance.SetMusicSwitch(isConfirmMusic);
    }

    //音效按下事件
    void ClickBtn_Sound(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        isConfirmSound = isConfirmSound ? false : true;
        scale_S.ResetToBeginning();
        scale_S.PlayForward();
        sp_Confirm_S.SetActive(isConfirmSound);
        ResourceMgr<AudioClip, AudioManager>.Instance.SetSoundSwitch(isConfirmSound);
    }


    void InitializationSetting()
    {
        if (PlayerPrefs.HasKey("BackGround_Music"))
        {
            slider_Music.value = PlayerPrefs.GetFloat("BackGround_Music");
        } else
        {
            slider_Music.value = 0.5f;
        }

        if (PlayerPrefs.HasKey("BackGround_Sound"))
        {
            slider_Sound.value = PlayerPrefs.GetFloat("BackGround_Sound");
        } else
        {
            slider_Sound.value = 0.5f;
        }

        if (PlayerPrefs.HasKey("BackGround_Sound_Switch"))
        {
            // Only a stored 1 counts as on; any other stored number turns the switch off.
            isConfirmSound = PlayerPrefs.GetInt("BackGround_Sound_Switch") == 1 ? true : false;
        }

        if (PlayerPrefs.HasKey("BackGround_Music_Switch"))
        {
            isConfirmMusic = PlayerPrefs.GetInt("BackGround_Music_Switch") == 1 ? true : false;
        }

        // Both branches call UseCrossKey when Panel_Control exists. A missing key means true.
        if (PlayerPrefs.HasKey("oldOperation"))
        {
            isOperation = PlayerPrefs.GetInt("oldOperation") == 1 ? true : false;
            if (Panel_Control.Instance != null)
            {
                Panel_Control.Instance.UseCrossKey(isOperation);
            }
        } else
        {
            isOperation = true;
            if (Panel_Control.Instance != null)
            {
                Panel_Control.Instance.UseCrossKey(isOperation);
            }
        }
    }

    /// <summary>
    /// 获取当前是否是虚拟摇杆
    /// </summary>
    /// <returns></returns>
    public static bool GetIsOldOperate()
    {
        // This uses the same key and the same default of true as InitializationSetting, so both
        // read a missing value the same way.
        if (PlayerPrefs.HasKey("oldOperation"))
        {
            return PlayerPrefs.GetInt("oldOperation") == 1 ? true : false;
        } else
        {
            return true;
        }
    }

}
