using UnityEngine;

// Music and sound effects: volumes and switches (PlayerPrefs, set in Panel_SystemSetting), the background music
// playing (an area's or the battle's) and the last effect played. Nothing is heard.
public class AudioManager : ResourceMgr<AudioClip, AudioManager>
{
    public float musicVolume = 0.5f;
    public float soundVolume = 0.5f;
    public bool musicSwitch = true;
    public bool soundSwitch = true;

    /// <summary>Name of the background music playing, empty when none.</summary>
    public string currentBGM = string.Empty;
    string areaBGM = string.Empty;

    /// <summary>Name of the last sound effect played.</summary>
    public string lastSound = string.Empty;

    public void Init()
    {
        if (PlayerPrefs.HasKey("BackGround_Music")) musicVolume = PlayerPrefs.GetFloat("BackGround_Music");
        if (PlayerPrefs.HasKey("BackGround_Sound")) soundVolume = PlayerPrefs.GetFloat("BackGround_Sound");
        if (PlayerPrefs.HasKey("BackGround_Music_Switch")) musicSwitch = PlayerPrefs.GetInt("BackGround_Music_Switch") == 1;
        if (PlayerPrefs.HasKey("BackGround_Sound_Switch")) soundSwitch = PlayerPrefs.GetInt("BackGround_Sound_Switch") == 1;
    }

    public void SetMusicVolume(float v) { musicVolume = v; }
    public void SetSoundVolume(float v) { soundVolume = v; }
    public void SetMusicSwitch(bool on) { musicSwitch = on; }
    public void SetSoundSwitch(bool on) { soundSwitch = on; }

    public void BGMAudioPlay(GameAreaType area)
    {
        areaBGM = area.ToString();
        currentBGM = areaBGM;
    }

    public void BattleBGMPlay(BattleSound bgm) { currentBGM = bgm.ToString(); }
    public void BattleBGMStop() { currentBGM = areaBGM; }

    public void ClickPlay(SoundType type) { Play(type.ToString()); }
    public void PlaySound(SoundType type) { Play(type.ToString()); }
    public void BicycleBellPlay(SoundType type) { Play(type.ToString()); }
    public void BattleOtherSoundPlay(BattleSound type) { Play(type.ToString()); }
    public void SkillEFPlay(BattleSound type) { Play(type.ToString()); }
    public void SkillSJPlay(BattleSound type) { Play(type.ToString()); }
    public void SkillXLPlay(BattleSound type) { Play(type.ToString()); }
    public void SkillDDPlay(BattleSound type) { Play(type.ToString()); }

    void Play(string sound)
    {
        if (soundSwitch)
        {
            lastSound = sound;
        }
    }
}
