/*
 * Shows one achievement row and lets its award be claimed once. SetData refreshes the current
 * count from AchievementTool before drawing, and the claim button shows only while the award is
 * unclaimed and the count has reached the total.
 */
using UnityEngine;

// A row of the achievement panel: name, text, progress, icon; the claim button pays the awards once reached.
public class AchievementItem : MonoBehaviour
{
    [SerializeField] UILabel labName;
    [SerializeField] UILabel labContent;
    [SerializeField] UILabel labProgress;
    [SerializeField] UITexture icon;
    [SerializeField] GameObject btnGet;

    public Achievement achievement { get; private set; }

    void Awake()
    {
        UIEventListener.Get(btnGet).onClick = ClickGet;
    }

    public void SetData(Achievement data)
    {
        achievement = data;
        data.curNum = MonoSingleton<AchievementTool>.Instance.ChooseAchievementType(data);
        labName.text = Localization.Get(data.awardName);
        labContent.text = Localization.Get(data.content);
        // The shown count is capped at the total: 12 of 10 reads as 10/10.
        labProgress.text = Mathf.Min(data.curNum, data.totalNum) + "/" + data.totalNum;
        btnGet.SetActive(!data.isGet && data.curNum >= data.totalNum);
    }

    public void SetIconTexture(Texture tex)
    {
        icon.mainTexture = tex;
    }

    void ClickGet(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // isGet is set before AddAchiData, so it receives the achievement already marked claimed;
        // hiding the button then stops a second claim from this row.
        achievement.isGet = true;
        MonoSingleton<AchievementTool>.Instance.AddAchiData(achievement);
        MonoSingleton<UIAchievement>.Instance.AddAchiPoint(achievement.awardIDList, achievement.amountList);
        btnGet.SetActive(false);
    }
}
