using System;
using UnityEngine;

// After the data install on the title screen: checks the app version, then offers the update (Panel_UpdateTips)
// or shows the title buttons.
public class CheckVersion : UISingleton<CheckVersion>
{
    /// <summary>The newest version published, with its release note (set on the panel).</summary>
    public string newestVersion;
    [TextArea]
    public string releaseNote;

    public void VersionsCheck()
    {
        if (string.IsNullOrEmpty(newestVersion) || new Version(newestVersion) <= new Version(Application.version))
        {
            UISingleton<Panel_Start>.Instance.ShowGameBtn();
            return;
        }
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_UpdateTips, go =>
        {
            UISingleton<Panel_UpdateTips>.Instance.ShowReleaseNote(releaseNote);
        });
    }
}
