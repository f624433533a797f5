using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// Shared helpers: shaders of loaded bundles, area lists written as text, one-off save changes.
public static class UnifiedChange
{
    /// <summary>Points the materials under t at the shaders of this build (bundle shaders come in unresolved).</summary>
    public static void ResetShader(Transform t)
    {
        foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material m in r.sharedMaterials)
            {
                if (m != null && m.shader != null)
                {
                    m.shader = Shader.Find(m.shader.name);
                }
            }
        }
    }

    /// <summary>The areas named in a text ("FI_T1, FI_T2 ...").</summary>
    public static List<GameAreaType> GetGameAreas(string areasDes)
    {
        List<GameAreaType> list = new List<GameAreaType>();
        if (string.IsNullOrEmpty(areasDes))
        {
            return list;
        }
        foreach (string s in Regex.Split(areasDes, "[^A-Za-z0-9_]+"))
        {
            if (s.Length > 0)
            {
                list.Add((GameAreaType)Enum.Parse(typeof(GameAreaType), s));
            }
        }
        return list;
    }

    /// <summary>Save change of version 2.3, chapter 2: the Pasai island steps that 2.3 put in (M_58_1..M_64_1) are done
    /// (M_64_1 calls it), so the story goes on as it did before them: Dr. Halen (k10071) carries M_65_1 (2145).</summary>
    public static void To_V_2_3_C2()
    {
        NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10071");
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = 2145;
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.AcceptM;
    }
}
