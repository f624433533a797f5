/*
 * Writes a battle log line to the fight panel's message box, or to the Unity warning log when no
 * panel exists, then calls the callback 0.2 seconds later in both cases.
 */
using UnityEngine;

public static class BattleMsg
{
    const string LFormat = "[6dd5d4]{0}[-]";
    const string RFormat = "[ff9b43]{0}[-]";

    public static void Log(string log,System.Action callback = null)
    {
        var instance = Panel_Fighting.Instance;
        if (instance != null)
            instance.AddMsgToMsgBox(log);
        else
            Debug.LogWarning(log);
        LogicHelper.WaitForSeconds(callback, 0.2f);
    }

    public static void Log(bool left, string log, System.Action callback = null)
    {
        string s = string.Format(left? LFormat:RFormat, log);

        Log(s, callback);
    }
}
