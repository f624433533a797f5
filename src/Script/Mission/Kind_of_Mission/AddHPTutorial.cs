using System;

// The heal tutorial of mission M_3_2: while open, tapping the healing machine heals the party, closes the tip and goes on.
public class AddHPTutorial : MonoSingleton<AddHPTutorial>
{
    public bool isOpen;
    public Action callback;

    public void ClickOne()
    {
        isOpen = false;
        DataManager.I.currData.ResetAllHpAndPP();
        if (UISingleton<UIAddHPTutorial>.Instance != null)
        {
            Destroy(UISingleton<UIAddHPTutorial>.Instance.gameObject);
        }
        if (callback != null)
        {
            callback();
        }
    }
}
