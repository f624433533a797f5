using System;

// The mission list (pnl_mission).
public class UIMissionMenu : UISingleton<UIMissionMenu>
{
    public void UpdatePanel()
    {
        throw new NotImplementedException();
    }
}
